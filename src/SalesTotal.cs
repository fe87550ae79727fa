/*
 * Shipping amount figures for an order. Each amount appears in two forms, one with the base_
 * prefix and one without, giving nine pairs, followed by a list of extension attributes.
 */
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce
{
    public class SalesTotal
    {
        /// <summary>
        /// All amounts are decimal, so unset fields read as 0 rather than null, and a missing
        /// figure cannot be told apart from a real zero.
        /// </summary>
        public decimal base_shipping_amount { get; set; }
        public decimal base_shipping_canceled { get; set; }
        public decimal base_shipping_discount_amount { get; set; }
        public decimal base_shipping_discount_tax_compensation_amnt { get; set; }
        public decimal base_shipping_incl_tax { get; set; }
        public decimal base_shipping_invoiced { get; set; }
        public decimal base_shipping_refunded { get; set; }
        public decimal base_shipping_tax_amount { get; set; }
        public decimal base_shipping_tax_refunded { get; set; }
        public decimal shipping_amount { get; set; }
        public decimal shipping_canceled { get; set; }
        public decimal shipping_discount_amount { get; set; }
        public decimal shipping_discount_tax_compensation_amnt { get; set; }
        public decimal shipping_incl_tax { get; set; }
        public decimal shipping_invoiced { get; set; }
        public decimal shipping_refunded { get; set; }
        public decimal shipping_tax_amount { get; set; }
        public decimal shipping_tax_refunded { get; set; }
        public List<SalesTotalExtension> extension_attributes { get; set; }
    }

    /// <summary>
    /// Declares no members, so elements of extension_attributes carry no data.
    /// </summary>
    public class SalesTotalExtension
    {
    }
}
