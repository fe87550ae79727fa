/*
 * Data shape for an order's shipping details: the address, the method name, a SalesTotal of
 * shipping amounts and a list of extension attributes.
 */
using ObviNo.Connectors45.OroCommerce.Entities.Sales.Address;
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce
{
    public class SalesShipping
    {
        public SalesOrderAddress address { get; set; }
        public string method { get; set; }
        public SalesTotal total { get; set; }
        public List<SalesShippingExtensionAttribute> extensionAttributes { get; set; }
    }

    /// <summary>
    /// Declares no members, so list elements carry no data.
    /// </summary>
    public class SalesShippingExtensionAttribute
    {
    }
}
