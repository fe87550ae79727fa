/*
 * Holds one sales order line read from JSON. Most values are nullable, so absent keys stay null.
 * The item keeps the numeric product and parent product ids next to the readable SKU and unit
 * code. SalesOrder refers to its lines both by id and through an array of these objects.
 */
using Newtonsoft.Json;
using System;

namespace ObviNo.Connectors45.OroCommerce.Entities.Sales.Item
{
    public class SalesOrderItem
    {
        [JsonProperty("id")]
        public int ID { get; set; }
        [JsonProperty("comment")]
        public string Comment { get; set; }
        [JsonProperty("currency")]
        public string Currency { get; set; }
        [JsonProperty("freeFormProduct")]
        public string FreeFormProduct { get; set; }
        [JsonProperty("fromExternalSource")]
        public bool? FromExternalSource { get; set; }
        [JsonProperty("priceType")]
        public int? PriceType { get; set; }
        [JsonProperty("productSku")]
        public string ProductSku { get; set; }
        [JsonProperty("productUnitCode")]
        public string ProductUnitCode { get; set; }
        /// <summary>
        /// A binary float, so a fractional quantity such as 0.1 is stored only approximately; money
        /// values in this file use decimal.
        /// </summary>
        [JsonProperty("quantity")]
        public float? Quantity { get; set; }
        [JsonProperty("shipBy")]
        public DateTime? ShipBy { get; set; }
        [JsonProperty("value")]
        public decimal? Value { get; set; }
        /// <summary>
        /// Still carries a JsonProperty key, so JSON binding applies to it whatever IManIgnore
        /// does.
        /// </summary>
        [IManIgnore]
        [JsonProperty("SalesOrderID")]
        public int SalesOrderID { get; set; }
        [JsonProperty("parentProduct")]
        public int? ParentProduct { get; set; }
        [JsonProperty("product")]
        public int? Product { get; set; }
        /// <summary>
        /// Held as a string while Product is an int id, because a unit is identified by its code.
        /// </summary>
        [JsonProperty("productUnit")]
        public string ProductUnit { get; set; }
    }

    /// <summary>
    /// Has no members, so any JSON object read into it loses all its keys.
    /// </summary>
    public class SalesOrderItemExtensionAttribute
    {
    }
}
