// Stand-in for the integration host's API: the connector contracts and the metadata document
// (MetaData/DataType[@name] an import, each Record[@name] under it a record, its own
// Field[@name][@type] children its fields).
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Realisable.Utils.DTO;

namespace Realisable.Connectors
{
    public interface ICustomMetaExtender
    {
        Bitmap ConnectorBitmap { get; }
        SystemConnectorDTO ConnectorSettings { get; set; }
        string ImportType { get; set; }
        List<SystemImport> PermittedImports { get; }
        string PrettifiedConnectorName(string language);
    }

    public interface ICustomReader
    {
        IList<ReaderOption> GetReaderOptions(string language);
    }

    public class ReaderOption
    {
        public ReaderOption(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
    }

    public class FieldAttributes
    {
        public string Id { get; set; }
        public string Description { get; set; }
    }

    public class RecordAttributes
    {
        public string Id { get; set; }
        public List<FieldAttributes> Fields { get; } = new List<FieldAttributes>();
    }

    public class SystemImport : IEnumerable<RecordAttributes>
    {
        private readonly List<RecordAttributes> _records = new List<RecordAttributes>();

        internal SystemImport(XmlElement dataType)
        {
            Id = dataType.GetAttribute("name");
            foreach (XmlElement recordElement in dataType.SelectNodes(".//Record[@name]"))
            {
                var record = new RecordAttributes { Id = recordElement.GetAttribute("name") };
                foreach (XmlElement field in recordElement.SelectNodes("Field[@name]"))
                {
                    record.Fields.Add(new FieldAttributes { Id = field.GetAttribute("name") });
                }
                _records.Add(record);
            }
        }

        public string Id { get; }

        public IEnumerator<RecordAttributes> GetEnumerator() => _records.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MetaDataDocument : IEnumerable<SystemImport>
    {
        private readonly List<SystemImport> _imports = new List<SystemImport>();

        public MetaDataDocument(Stream stream) : this(Load(stream))
        {
        }

        internal MetaDataDocument(XmlDocument document)
        {
            foreach (XmlElement dataType in document.SelectNodes("/MetaData/DataType[@name]"))
            {
                _imports.Add(new SystemImport(dataType));
            }
        }

        public SystemImport this[string importId] => _imports.First(i => i.Id == importId);

        public IEnumerator<SystemImport> GetEnumerator() => _imports.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static XmlDocument Load(Stream stream)
        {
            var document = new XmlDocument();
            document.Load(stream);
            return document;
        }
    }

    public static class PullConnectorMetaGatherer
    {
        public static MetaDataDocument RetrieveMetaDocument(XmlDocument document)
        {
            return new MetaDataDocument(document);
        }
    }
}
