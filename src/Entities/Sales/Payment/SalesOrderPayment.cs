/*
 * Holds payment data of an order. PaymentTerms uses public fields instead of properties;
 * Newtonsoft binds them through JsonProperty in the same way. SalesOrderPayment has no attributes,
 * so its snake_case and camelCase keys bind by property name. Its amounts are non-nullable
 * decimals, so they read as 0 when absent and make deserialization throw on a JSON null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce.Entities.Sales.Payment
{
    public class PaymentTerms
    {
        /// <summary>
        /// ID and Label are public fields, so code can pass them by ref, which properties do not
        /// allow.
        /// </summary>
        [JsonProperty("id")]
        public int ID;
        [JsonProperty("label")]
        public string Label;
    }

    public class SalesOrderPayment
    {
        public string account_status { get; set; }
        public string additionalData { get; set; }
        public List<string> additional_information { get; set; }
        public string address_status { get; set; }
        public decimal amount_authorized { get; set; }
        public decimal amount_canceled { get; set; }
        public decimal amount_ordered { get; set; }
        public decimal amount_paid { get; set; }
        public decimal amount_refunded { get; set; }
        /// <summary>
        /// Typed as decimal, so any non-numeric value under this key fails deserialization.
        /// </summary>
        public decimal anetTransMethod { get; set; }
        public decimal base_amount_authorized { get; set; }
        public decimal base_amount_canceled { get; set; }
        public decimal base_amount_ordered { get; set; }
        public decimal base_amount_paid { get; set; }
        public decimal base_amount_paid_online { get; set; }
        public decimal base_amount_refunded { get; set; }
        public decimal base_amount_refunded_online { get; set; }
        public decimal base_shipping_amount { get; set; }
        public decimal base_shipping_captured { get; set; }
        public decimal base_shipping_refunded { get; set; }
        /// <summary>
        /// Each element is of an empty class, so extension attribute objects come back as empty
        /// instances with their contents dropped.
        /// </summary>
        public List<SalesOrderPaymentExtensionAttribute> extension_attributes { get; set; }
    }

    public class SalesOrderPaymentExtensionAttribute
    {
    }
}
