/*
 * A plain pair of an option label and its value.
 */
namespace ObviNo.Connectors45.OroCommerce.Entities
{
    public class MagentoAttributeOption
    {
        public string label { get; set; }
        public string value { get; set; }
    }
}
