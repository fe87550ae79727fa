/*
 * Holds a sort field and its direction as plain strings.
 */
using Newtonsoft.Json;

namespace ObviNo.Connectors45.OroCommerce.Entities
{
    public class FrameworkSortOrder
    {
        public string direction { get; set; }
        public string field { get; set; }
    }
}
