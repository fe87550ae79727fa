/*
 * Links one SalesShipping to the order items it covers, together with a stock identifier and
 * extension attributes.
 */
using ObviNo.Connectors45.OroCommerce.Entities.Sales.Item;
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce
{
    public class SalesShippingAssignment
    {
        public SalesShipping shipping { get; set; }
        public List<SalesOrderItem> items { get; set; }
        public int stock_id { get; set; }
        public List<SalesShippingAssignmentExtensionAttribute> extension_attributes { get; set; }
    }

    /// <summary>
    /// Has no members, so elements of extension_attributes hold no data.
    /// </summary>
    public class SalesShippingAssignmentExtensionAttribute
    {
    }
}
