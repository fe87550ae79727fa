/*
 * Holds one validation rule as a name and value pair; its keys bind by property name.
 */
using Newtonsoft.Json;

namespace ObviNo.Connectors45.OroCommerce.Entities.Customers.ValidationRule
{
    public class CustomerValidationRule
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
