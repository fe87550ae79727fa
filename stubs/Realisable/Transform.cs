// Stand-in for the integration host's API: the reader and writer contracts, and the transactions
// that the host hands a writer, read from a Records/Record/Field document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Realisable.JobDefinition;
using Realisable.Utils;
using Realisable.Utils.DTO;

namespace Realisable.Data.Transform
{
    public enum eTransformErrorAction
    {
        CANCEL,
        DISCARD,
        CREATE
    }

    public enum eERPUpdateOperation
    {
        INSERT,
        UPDATE
    }

    public interface IReader : IDisposable
    {
        void Initialise(TransformDefinition transformDef, bool testMode, SystemConnectorDTO system);
        string[] GetValues(ref string[] fieldIds);
        bool MoveChild(string recordId);
        bool MoveNext();
        bool MoveParent();
        int RecordCount { get; }
    }

    public interface ITransformProcess
    {
        void Initialise(TransformDefinition transformDef, TransactionIterator iterator, bool testMode, eTransformErrorAction errAction, eERPUpdateOperation updateOperation, SystemConnectorDTO system, ITransformAuditController auditController);
        void Process();
    }

    public interface ITransformAuditController
    {
        void OnProcess(string transformId, Transaction transaction);
        void OnUpdate(string transformId, Transaction transaction);
        void OnInsert(string transformId, Transaction transaction);
        /// <summary>Receives what a writer logs through ImportHelper.LogError.</summary>
        void OnError(string transformId, Transaction transaction, string message);
    }

    public class ImportHelper
    {
        private readonly string _transformId;

        public ImportHelper(string transformId, ITransformAuditController auditController)
        {
            _transformId = transformId;
            AuditController = auditController;
        }

        public ITransformAuditController AuditController { get; }

        public void LogError(Transaction transaction, Exception ex, string message)
        {
            AuditController.OnError(_transformId, transaction, $"{message} {ex.Message}");
        }
    }

    /// <summary>One Record element; its id is the name of the Records element that holds it.</summary>
    public class Transaction
    {
        public Transaction(XmlElement record)
        {
            Data = record;
            TransactionId = ((XmlElement)record.ParentNode).GetAttribute("name");
        }

        public string TransactionId { get; }

        public XmlElement Data { get; }

        public bool HasField(string name) => Field(name) != null;

        /// <summary>A field is set when its value is not empty.</summary>
        public bool IsFieldSet(string name) => !string.IsNullOrEmpty(Field(name)?.GetAttribute("value"));

        public object GetValue(string name) => Field(name)?.GetAttribute("value");

        public T GetValue<T>(string name) => Converter.ConvertTo<T>(GetValue(name));

        private XmlElement Field(string name)
        {
            return Data.ChildNodes.OfType<XmlElement>().FirstOrDefault(f => f.Name == "Field" && f.GetAttribute("name") == name);
        }
    }

    /// <summary>Reads the records of a Records/Record/Field document in document order.</summary>
    public class TransactionIterator
    {
        private readonly List<XmlElement> _records;
        private int _position = -1;
        private Transaction _current;

        public TransactionIterator(XmlDocument document)
        {
            _records = document.SelectNodes("//Records/Record").Cast<XmlElement>().ToList();
        }

        public bool EOF => _position + 1 >= _records.Count;

        public bool Read()
        {
            if (EOF) return false;
            _current = new Transaction(_records[++_position]);
            return true;
        }

        public Transaction Item() => _current;

        /// <summary>Makes the record that holds the current one the current item.</summary>
        public bool MoveParent()
        {
            var parent = _current.Data.ParentNode.ParentNode as XmlElement;
            if (parent == null || parent.Name != "Record") return false;
            _current = new Transaction(parent);
            return true;
        }
    }
}
