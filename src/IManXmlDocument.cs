/*
 * Builds the XML exchange format of nested Records, Record and Field elements, which matches the
 * shape PullDataInterop navigates. A Field carries either a type attribute, which describes a
 * schema, or a value attribute, which holds data. The Append helpers add one Field per dictionary
 * entry or property name, skip names that are in an ignore list, and can prefix the names they
 * keep.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace ObviNo.Connectors45.OroCommerce
{
    using System.Xml;

    public class IManXmlDocument : XmlDocument
    {
        /// <summary>
        /// Every instance starts with a version 1.0, utf-8 declaration, so the root element must be
        /// appended after construction.
        /// </summary>
        public IManXmlDocument()
        {
            var xmlDeclaration = this.CreateXmlDeclaration("1.0", "utf-8", null);
            this.AppendChild(xmlDeclaration);
        }

        /// <summary>
        /// Each attribute is written only when it has content. A null value, or a value whose
        /// ToString is empty, is left off entirely.
        /// </summary>
        public XmlElement NewElement(string nodeName, string nameAttribute = "", string parentId = "",
            string typeAttribute = "", object valueAttribute = null)
        {
            XmlElement element = this.CreateElement(nodeName);
            if (!String.IsNullOrEmpty(nameAttribute))
            {
                element.SetAttribute("name", nameAttribute);
            }
            if (!String.IsNullOrEmpty(parentId))
            {
                element.SetAttribute("parentId", parentId);
            }
            if (!String.IsNullOrEmpty(typeAttribute))
            {
                element.SetAttribute("type", typeAttribute);
            }
            if (valueAttribute != null && !String.IsNullOrEmpty(valueAttribute.ToString()))
            {
                element.SetAttribute("value", valueAttribute.ToString());
            }
            return element;
        }

        /// <summary>
        /// The type defaults to "string" when the caller gives none.
        /// </summary>
        public XmlElement NewFieldTypeElement(string name, string type = "string")
        {
            return this.NewElement("Field", name, String.Empty, type, null);
        }
        public XmlElement NewFieldValueElement(string name, object value)
        {
            var element = this.NewElement("Field", name, String.Empty, String.Empty, value);
            // NewElement omits empty values, so the attribute is set here explicitly.
            // PullDataInterop.GetValues reads the value attribute of any Field it finds and needs
            // that attribute to be present.
            if (value == null || String.IsNullOrEmpty(value.ToString()))
            {
                element.SetAttribute("value", String.Empty);
            }
            return element;
        }
        /// <summary>
        /// The entry's Value must not be null, because ToString is called on it.
        /// </summary>
        public XmlElement NewFieldValueElement(DictionaryEntry pair)
        {
            return this.NewFieldValueElement(pair.Key.ToString(), pair.Value.ToString());
        }
        public XmlElement NewFieldValueElement(KeyValuePair<string, string> pair)
        {
            return this.NewFieldValueElement(pair.Key, pair.Value);
        }
        public XmlElement NewRecordsElement(string name)
        {
            return this.NewElement("Records", name);
        }
        public XmlElement NewRecordElement()
        {
            return this.NewElement("Record");
        }
        public XmlElement NewRecordElement(string name)
        {
            return this.NewElement("Record", name);
        }
        /// <summary>
        /// Writes one typed Field per entry, using the key as the name and the value as the type
        /// attribute. The ignore list is checked against the unprefixed key, and the prefix is
        /// added afterwards, e.g. key "id" with prefix "item." becomes "item.id".
        /// </summary>
        public void AppendFieldTypeChildren(XmlElement parent, Dictionary<string, string> dictionary,
            IList<string> ignoreList = null, string prefix = "")
        {
            if (ignoreList == null) ignoreList = new string[] { };
            foreach (var pair in dictionary)
            {
                if (!ignoreList.Contains(pair.Key))
                {
                    parent.AppendChild(this.NewFieldTypeElement(prefix + pair.Key, pair.Value));
                }
            }
        }
        /// <summary>
        /// Works like the dictionary form, but every Field gets the default "string" type.
        /// </summary>
        public void AppendFieldTypeChildren(XmlElement parent, IEnumerable<string> fields,
            IList<string> ignoreList = null, string prefix = "")
        {
            if (ignoreList == null) ignoreList = new string[] { };
            foreach (var field in fields)
            {
                if (!ignoreList.Contains(field))
                {
                    parent.AppendChild(this.NewFieldTypeElement(prefix + field));
                }
            }
        }
        /// <summary>
        /// Reads each named property of obj through Helper.GetValue. A name with no matching
        /// property still produces a Field, with an empty value.
        /// </summary>
        public void AppendFieldValueChildren(XmlElement parent, object obj, IEnumerable<string> fields,
            IList<string> ignoreList = null, string prefix = "")
        {
            if (ignoreList == null) ignoreList = new List<string>(new string[] { });
            foreach (var field in fields)
            {
                if (!ignoreList.Contains(field))
                {
                    parent.AppendChild(this.NewFieldValueElement(prefix + field, Helper.GetValue(obj, field)));
                }
            }
        }
        /// <summary>
        /// This overload has no ignore list. Hashtable enumeration order is not defined, so the
        /// order of the Field elements may vary.
        /// </summary>
        public void AppendFieldValueChildren(XmlElement parent, Hashtable hash)
        {
            foreach (DictionaryEntry pair in hash)
            {
                parent.AppendChild(this.NewFieldValueElement(pair));
            }
        }
        /// <summary>
        /// In this overload ignoreList has no default and must not be null.
        /// </summary>
        public void AppendFieldValueChildren(XmlElement parent, Dictionary<string, string> dictionary,
            string[] ignoreList)
        {
            foreach (var pair in dictionary)
            {
                if (!ignoreList.Contains(pair.Key))
                {
                    parent.AppendChild(this.NewFieldValueElement(pair));
                }
            }
        }


    }
}
