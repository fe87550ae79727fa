/*
 * Holds a reader's place in an XML node list: the list, the current node, its id and its index.
 */
using System.Xml;

namespace ObviNo.Connectors45.OroCommerce
{
    class ReaderPositionState
    {
        public XmlNodeList CurrentNodes { get; set; }
        public XmlNode CurrentNode { get; set; }
        public string CurrentId { get; set; }
        public int CurrentPosition { get; set; }
    }
}
