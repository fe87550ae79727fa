/*
 * Shared base shape with a string type and id, plus untyped attributes and relationships.
 */
using Newtonsoft;
using Newtonsoft.Json;

namespace ObviNo.Connectors45.OroCommerce.Entities
{
    public class OroEntityBase
    {
        public string type;
        public string id;

        public object attributes;
        public object relationships;
    }
}
