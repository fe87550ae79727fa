/*
 * Provides pull-side connector metadata and reader options. When ConnectorSettings is given a new
 * system, it creates a Client, fetches an XML source from it, converts that into a
 * MetaDataDocument and caches the document. Setting ImportType then walks the records of that
 * import and fills blank field descriptions from the field ids. _updateFlag ensures each record of
 * each import is edited only once for each loaded system. ConnectorSettings must therefore be set
 * before ImportType or PermittedImports, because both of those read the cached document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Realisable.Connectors;
using System.Drawing;
using Realisable.Utils;
using System.Xml;
using Realisable.Log;
using Realisable.Utils.DTO;
using Realisable.JobDefinition;

namespace ObviNo.Connectors45.OroCommerce
{
    public class PullMetaExtender : ICustomMetaExtender, ICustomReader
    {
        #region ICustomConnector Members

        /// <summary>
        /// Keys are the import id, a "-" and the record id; for example, import "A" with record "B"
        /// gives "A-B". The value is true once that record's descriptions have been filled. The
        /// dictionary is replaced with an empty one whenever a new system is loaded.
        /// </summary>
        Dictionary<string, bool> _updateFlag = new Dictionary<string, bool>();
        SystemConnectorDTO _connectorSettings;
        MetaDataDocument _metaDocument;
        string _currentImportId;
        /// <summary>
        /// Set by OpenConnection and used only while the metadata XML is fetched.
        /// </summary>
        Client _client;

        public Bitmap ConnectorBitmap
        {
            get
            {
                // Builds a new Bitmap from the embedded icon resource on every get.
                return new Bitmap(ResourceHelper.GetEmbeddedResource(Constants.PULL_CONNECTOR_ICON, GetType().Assembly));
            }
        }

        public SystemConnectorDTO ConnectorSettings
        {
            get
            {
                return _connectorSettings;
            }
            set
            {
                // Metadata is reloaded only for a new SystemId, so changing other settings on the
                // same system keeps the cached document. The settings are kept only once the
                // document has loaded, so a failed load is tried again for the same system.
                if (_connectorSettings == null || (_connectorSettings.SystemId != value.SystemId))
                {
                    // reset the updateFlag for the new connection
                    _updateFlag = new Dictionary<string, bool>();

                    // This has to run first, because it creates the _client that the next line
                    // reads from.
                    OpenConnection(value);

                    string xml = _client.XmlDocumentSource();

                    CloseConnection();

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xml);

                    _metaDocument = PullConnectorMetaGatherer.RetrieveMetaDocument(doc);
                    _connectorSettings = value;
                }
            }
        }

        public List<string> CustomFieldAttributes
        {
            get { return new List<string>(); }
        }

        public List<string> CustomRecordAttributes
        {
            get { return new List<string>(); }
        }

        public string ImportType
        {
            get
            {
                return _currentImportId;
            }
            set
            {
                _currentImportId = value;
                // Indexing the cached document needs ConnectorSettings to have been set; until
                // then _metaDocument is null.
                foreach (RecordAttributes recordAttributes in _metaDocument[_currentImportId])
                {
                    string updateFlagKey = _currentImportId + "-" + recordAttributes.Id;
                    // Keys are only ever added with true, so this branch runs once per
                    // import-record pair for each loaded system.
                    if (!_updateFlag.ContainsKey(updateFlagKey) || !_updateFlag[updateFlagKey])
                    {
                        // here we can modify the meta for any attributes
                        List<FieldAttributes> allFields = recordAttributes.Fields;
                        foreach (FieldAttributes field in allFields)
                        {
                            if (string.IsNullOrEmpty(field.Description))
                            {
                                // Change from bugattitude to Bugatti Tude
                                field.Description = Helper.WordifyString(field.Id);
                            }
                        }

                        // we don't want to make changes to the same attribute more than once
                        _updateFlag.Add(updateFlagKey, true);
                    }
                    else
                    {
                        // Reached when the same import type is set again while the same system is
                        // loaded.
                        TraceWriter.Write(string.Format("Already processed [{0}]", updateFlagKey));
                    }
                }
            }
        }

        public MetaDataDocument MetaDataDocument
        {
            get
            {
                return _metaDocument;
            }
        }

        public List<SystemImport> PermittedImports
        {
            get
            {
                // The guard checks the settings, not the document. The setter assigns both
                // together, so settings that are not null imply that a document has loaded.
                if (_connectorSettings== null)
                    throw new System.InvalidOperationException("SystemConnector has not been set.");
                // Returns a new list, so adding items to it or removing them leaves the document's
                // own collection unchanged.
                return new List<SystemImport>(_metaDocument);
            }
        }

        #endregion
        #region IBaseConnector Members

        public string PrettifiedConnectorName(string language)
        {
            return Constants.PULL_CONNECTOR_NAME;
        }

        #endregion

        #region ICustomReader Members
        public IList<ReaderOption> GetReaderOptions(string language)
        {
            IList<ReaderOption> readerOptions = new List<ReaderOption>();

            // Two options are offered, keyed "Option1" and "Option2", and callers receive them in
            // this order.
            readerOptions.Add(new ReaderOption("Option1", "Order Status"));
            readerOptions.Add(new ReaderOption("Option2", "Order ID")); 

            return readerOptions;
        }

        public void ValidateSettings(TransformDefinition transformDefinition, IList<ReaderOption> options, string[] optionValues)
        {
            // Only traces the call; it checks no setting and never throws.
            TraceWriter.Write("ValidateSettings()");
        }

        #endregion


        #region methods
        private void OpenConnection(SystemConnectorDTO system)
        {
            _client = new Client(system);
        }

        /// <summary>
        /// Does nothing; the client stays in _client after the metadata has been read.
        /// </summary>
        private void CloseConnection()
        {
        }

        #endregion
    }
}
