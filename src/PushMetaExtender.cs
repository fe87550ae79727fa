/*
 * Supplies push-connector metadata from an embedded XML resource, loaded once in the constructor
 * rather than from the remote system. Setting ConnectorSettings only stores the value.
 * PermittedImports requires that value to be set and returns a new list of the document's imports.
 * Each time ImportType is set, it fills the empty field descriptions of every record in that
 * import by adding a space at each lowercase-to-uppercase boundary in the field id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Realisable.Utils.DTO;
using Realisable.Utils;
using System.Drawing;
using Realisable.Connectors;

namespace ObviNo.Connectors45.OroCommerce
{
    public class PushMetaExtender : ICustomMetaExtender
    {
        SystemConnectorDTO _connectorSettings;
        MetaDataDocument _metaDocument;
        string _currentImportId;

        public PushMetaExtender()
        {
            // Loaded once per instance, so all later description edits change this in-memory
            // document.
            _metaDocument = new MetaDataDocument(ResourceHelper.GetEmbeddedResource(Constants.PUSH_META_DOCUMENT, GetType().Assembly));
        }

        public Bitmap ConnectorBitmap
        {
            get
            {
                return new Bitmap(ResourceHelper.GetEmbeddedResource(Constants.PUSH_CONNECTOR_ICON, GetType().Assembly));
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
                // Nothing is reloaded or checked; the metadata stays the embedded document
                // whatever system is set.
                _connectorSettings = value;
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
                // go update
                foreach (RecordAttributes recordAttributes in _metaDocument[_currentImportId])
                {
                    List<FieldAttributes> allFields = recordAttributes.Fields;
                    foreach (FieldAttributes field in allFields)
                    {
                        if (string.IsNullOrEmpty(field.Description))
                        {
                            // Change from bugattitude to Bugatti Tude
                            // do NOT use REGEX as it is too slow
                            StringBuilder sb = new StringBuilder();
                            // MinValue is not lowercase, so no space is ever added before the
                            // first character, and that character keeps its case.
                            char prev = char.MinValue;
                            foreach (char ch in field.Id)
                            {
                                // For example, "orderStatus" becomes "order Status" and "orderID"
                                // becomes "order ID". Only a lowercase letter followed by an
                                // uppercase one adds a space, so "ID" stays "ID" and digits never
                                // add one.
                                if (char.IsLower(prev) && char.IsUpper(ch))
                                    sb.Append(' ');
                                sb.Append(ch);
                                prev = ch;
                            }
                            field.Description = sb.ToString();
                        }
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
                // Only the settings are checked, because the document always exists from the
                // constructor onward.
                if (_connectorSettings == null)
                    throw new System.InvalidOperationException("SystemConnector has not been set.");
                return new List<SystemImport>(_metaDocument);
            }
        }


        public string PrettifiedConnectorName(string language)
        {
            return Constants.PUSH_CONNECTOR_NAME;
        }
    }
}
