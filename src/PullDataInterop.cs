/*
 * Implements IReader as a cursor over an XML document that is fetched once per run. Initialise
 * creates a Client, reads the order status and order ID options, fetches the document for the
 * import type and pushes the root Records node. A stack of ReaderPositionState tracks nesting.
 * MoveChild pushes a child Records level of the current record, MoveNext walks the records at the
 * top level, GetValues reads Field values from the current record, and MoveParent pops back out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Realisable.Data.Transform;
using Realisable.JobDefinition;
using Realisable.Utils.DTO;
using ObviNo.Connectors45.OroCommerce.Entities;

namespace ObviNo.Connectors45.OroCommerce
{
    using Realisable.Resources;
    public class PullDataInterop : IReader
    {
        /// <summary>
        /// Holds the loaded document; the nodes kept on the state stack point into it.
        /// </summary>
        private readonly XmlDocument _data = new XmlDocument();
        /// <summary>
        /// Each entry is one Records level, and the top entry is where MoveNext, GetValues and
        /// RecordCount act.
        /// </summary>
        private readonly Stack<ReaderPositionState> _readerState = new Stack<ReaderPositionState>();
        private ReaderOptions _readerOptions;


        private string _readerOptionOrderId;
        private string _readerOptionOrderStatus;
        private string _systemId;
        private bool _testMode;
        private Client _client;

        /// <summary>
        /// The order of calls matters: the client and the reader options must exist before
        /// OpenDataDocument uses them to fetch data.
        /// </summary>
        public void Initialise(TransformDefinition transformDef, bool testMode, SystemConnectorDTO system)
        {
            var importId = transformDef.Options.GetProperty(GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT);

            this.Connect(system);
            this.GetReaderOptions(transformDef);

            TraceWriter.Write($"Initialise() OrderStatus: [{this._readerOptions.OrderStatus}]");
            TraceWriter.Write($"Initialise() Order ID: [{this._readerOptions.OrderId}]");

            OpenDataDocument(importId);
        }

        /// <summary>
        /// Returns an array aligned with fieldIds, in which a field missing from the current record
        /// leaves its slot null. MoveNext must already have placed the top level on a record.
        /// </summary>
        public string[] GetValues(ref string[] fieldIds)
        {
            var recordNode = _readerState.Peek().CurrentNode;
            var values = new string[fieldIds.Length];
            for (var i = 0; i < fieldIds.Length; i++)
            {
                var fieldNode = recordNode.SelectSingleNode($"Field[@name='{fieldIds[i]}']");
                if (fieldNode != null)
                {
                    values[i] = fieldNode.Attributes["value"].Value;
                }
            }
            return values;
        }


        /// <summary>
        /// Looks for a Records child named recordId under the current record. A state is pushed
        /// even when none is found, so a later MoveParent pops it and keeps the stack balanced; the
        /// return value tells whether a child exists.
        /// </summary>
        public bool MoveChild(string recordId)
        {
            var node = _readerState.Peek().CurrentNode;
            var childs = node.SelectSingleNode($"Records[@name='{recordId}']");
            PushReaderState(childs);
            return childs != null;
        }

        /// <summary>
        /// Positions start at -1, so the first call moves to index 0. With 3 records, three calls
        /// return true and the fourth returns false, leaving the position at 2.
        /// </summary>
        public bool MoveNext()
        {
            var topState = _readerState.Peek();
            if (topState.CurrentNodes.Count > topState.CurrentPosition + 1)
            {
                topState.CurrentNode = topState.CurrentNodes[++topState.CurrentPosition];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false only when the stack is already empty.
        /// </summary>
        public bool MoveParent()
        {
            if (_readerState.Count > 0)
            {
                _readerState.Pop();
                return true;
            }
            return false;
        }

        public int RecordCount
        {
            get
            {
                var topState = _readerState.Peek();
                // An empty state pushed by MoveChild has no node list and reports 0.
                return topState.CurrentNodes != null ? topState.CurrentNodes.Count : 0;
            }
        }

        public string Source
        {
            get { return String.Empty; }
        }

        public void Dispose()
        {
        }

        private void PushReaderState(XmlNode node)
        {
            if (node != null)
            {
                // CurrentPosition -1 puts the cursor before the first Record, so callers must call
                // MoveNext before reading values. The node must have a name attribute.
                var state = new ReaderPositionState
                {
                    CurrentId = node.Attributes["name"].Value,
                    CurrentNodes = node.SelectNodes("Record"),
                    CurrentPosition = -1
                };
                _readerState.Push(state);
            }
            else
            {
                _readerState.Push(new ReaderPositionState());
            }
        }

        /// <summary>
        /// Only the sales order import type fetches a document. The loaded XML needs a root Records
        /// element, which becomes the bottom level of the stack.
        /// </summary>
        private void OpenDataDocument(string importId)
        {
            TraceWriter.Write($"PullDataInterop.OpenDataDocument({importId})");

            var document = string.Empty;

            switch (importId)
            {
                case Constants.SALES_ORDER:

                    TraceWriter.Write($"OpenDataDocument() OrderStatus: [{this._readerOptions.OrderStatus}]");
                    TraceWriter.Write($"OpenDataDocument() Order ID: [{this._readerOptions.OrderId}]");
                    
                    document = this._client.XmlDocumentOrders(this._readerOptions);
                    break;
            }
            _data.LoadXml(document);
            PushReaderState(_data.SelectSingleNode("/Records"));
        }

        private void GetReaderOptions(TransformDefinition transformDef)
        {
            this._readerOptions = new ReaderOptions();
            // These literals equal Constants.OPTION_ORDER_STATUS and OPTION_STARTING_INCREMENT_ID;
            // the Option2 value is stored as the order ID.
            this._readerOptions.OrderStatus = GetReaderOptionValue(transformDef, "Option1");
            this._readerOptions.OrderId = GetReaderOptionValue(transformDef, "Option2");

            TraceWriter.Write($"GetReaderOptions() OrderStatus: [{this._readerOptions.OrderStatus}]");
            TraceWriter.Write($"GetReaderOptions() Order ID: [{this._readerOptions.OrderId}]");
        }

        private string GetReaderOptionValue(TransformDefinition transformDef, string property)
        {
            return transformDef.Options.GetProperty(property);
        }

        private void Connect(SystemConnectorDTO system)
        {
            this._client = new Client(system);
        }
    }
}
