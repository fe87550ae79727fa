/*
 * Holds a sales order and its extension data read from and written to JSON. SalesOrder derives
 * from OroEntityBase, and JsonProperty binds most of its members to camelCase keys; many are
 * nullable, so absent values stay null. The order links to related records by integer id and nests
 * its billing and shipping addresses as SalesOrderAddress objects. Line items appear twice: as the
 * lineItems id array bound to the JSON key, and as LineItems, an array of SalesOrderItem objects
 * with no key attribute. PaymentTerms, OrderStatus, GISupplyCustno and Salesperson have no
 * attributes and bind by property name. SalesOrderExtensionAttribute carries gift-wrap values as
 * strings and a list of shipping assignments.
 */
using ObviNo.Connectors45.OroCommerce.Entities.Sales.Address;
using ObviNo.Connectors45.OroCommerce.Entities.Sales.Item;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce.Entities.Sales
{
    public class SalesOrder : OroEntityBase
    {
        /// <summary>
        /// Nullable, unlike Customer.ID, so a missing id reads as null and can be told apart from
        /// 0.
        /// </summary>
        [JsonProperty("id")]
        public int? ID { get; set; }
        [JsonProperty("createdAt")]
        public DateTime? CreatedAt { get; set; }
        [JsonProperty("currency")]
        public string Currency { get; set; }
        [JsonProperty("customerNotes")]
        public string CustomerNotes { get; set; }
        [JsonProperty("estimatedShippingCostAmount")]
        public decimal? EstimatedShippingCostAmount { get; set; }
        [JsonProperty("identifier")]
        public string Identifier { get; set; }
        [JsonProperty("lastContactedDate")]
        public DateTime? LastContactedDate { get; set; }
        [JsonProperty("lastContactedDateIn")]
        public DateTime? LastContactedDateIn { get; set; }
        [JsonProperty("lastContactedDateOut")]
        public DateTime? LastContactedDateOut { get; set; }
        [JsonProperty("overriddenShippingCostAmount")]
        public decimal? OverriddenShippingCostAmount { get; set; }
        [JsonProperty("poNumber")]
        public string PoNumber { get; set; }
        [JsonProperty("shipUntil")]
        public DateTime? ShipUntil { get; set; }
        [JsonProperty("shippingMethod")]
        public string ShippingMethod { get; set; }
        [JsonProperty("shippingMethodType")]
        public string ShippingMethodType { get; set; }
        [JsonProperty("sourceEntityClass")]
        public string SourceEntityClass { get; set; }
        [JsonProperty("sourceEntityId")]
        public int? SourceEntityId { get; set; }
        [JsonProperty("sourceEntityIdentifier")]
        public string SourceEntityIdentifier { get; set; }
        [JsonProperty("subtotalValue")]
        public decimal? SubtotalValue { get; set; }
        [JsonProperty("timesContacted")]
        public int? TimesContacted { get; set; }
        [JsonProperty("timesContactedIn")]
        public int? TimesContactedIn { get; set; }
        [JsonProperty("timesContactedOut")]
        public int? TimesContactedOut { get; set; }
        [JsonProperty("totalDiscountsAmount")]
        public decimal? TotalDiscountsAmount { get; set; }
        [JsonProperty("totalValue")]
        public decimal? TotalValue { get; set; }
        [JsonProperty("updatedAt")]
        public DateTime? UpdatedAt { get; set; }
        [IManIgnore]
        [JsonProperty("billingAddress")]
        public SalesOrderAddress BillingAddress { get; set; }
        [JsonProperty("customer")]
        public int? CustomerId { get; set; }
        [JsonProperty("customerUser")]
        public int? CustomerUserId { get; set; }
        /// <summary>
        /// Newtonsoft tries an exact name match before a case-insensitive one, so the key
        /// "lineItems" fills this id array and not LineItems below.
        /// </summary>
        [IManIgnore]
        [JsonProperty("lineItems")]
        public int?[] lineItems { get; set; }
        /// <summary>
        /// Has no JsonProperty and binds by its own name "LineItems"; when written out, it appears
        /// next to "lineItems" as a second key that differs only in case.
        /// </summary>
        [IManIgnore]
        public SalesOrderItem[] LineItems { get; set; }
        [JsonProperty("organization")]
        public int? Organization { get; set; }
        [JsonProperty("owner")]
        public int? Owner { get; set; }
        /// <summary>
        /// The key "paymentTerm" carries an integer id here, while the PaymentTerms string below
        /// binds by its own name.
        /// </summary>
        [IManIgnore]
        [JsonProperty("paymentTerm")]
        public int? PaymentTermId { get; set; }
        /// <summary>
        /// Not nullable, so a missing key reads as false and a JSON null throws during
        /// deserialization.
        /// </summary>
        [JsonProperty("createdByAdmin")]
        public bool CreatedByAdmin { get; set; }
        [JsonProperty("shippingAccountNumber")]
        public string ShippingAccountNumber { get; set; }
        [JsonProperty("authorizeNetAuthorizeReference")]
        public string AuthorizeNetAuthorizeReference { get; set; }
        [IManIgnore]
        [JsonProperty("shippingAddress")]
        public SalesOrderAddress ShippingAddress { get; set; }
        [JsonProperty("warehouse")]
        public int? Warehouse { get; set; }
        [JsonProperty("website")]
        public int? Website { get; set; }
        [IManIgnore]
        [JsonProperty("internalStatus")]
        public string internalStatus { get; set; }
        /// <summary>
        /// These four properties have no key attribute and bind by property name, so a JSON key
        /// that matches none of them leaves them null.
        /// </summary>
        public string PaymentTerms { get; set; }
        public string OrderStatus { get; set; }
        public string GISupplyCustno { get; set; }
        public string Salesperson { get; set; }
    }

    public class SalesOrderExtensionAttribute
    {
        /// <summary>
        /// The element type SalesShippingAssignment is declared outside the code here.
        /// </summary>
        public List<SalesShippingAssignment> shipping_assignments { get; set; }
        public bool converting_from_quote { get; set; }
        /// <summary>
        /// All gift-wrap values are kept as strings, so prices and tax amounts are not checked as
        /// numbers when read.
        /// </summary>
        public string gwId { get; set; }
        public string gwAllowGiftReceipt { get; set; }
        public string gwAddCard { get; set; }
        public string gwPrice { get; set; }
        public string gwBasePrice { get; set; }
        public string gwItemsPrice { get; set; }
        public string gwItemsBasePrice { get; set; }
        public string gwCardPrice { get; set; }
        public string gwCardBasePrice { get; set; }
        public string gwBaseTaxAmount { get; set; }
        public string gwTaxAmount { get; set; }
        public string gwItemsBaseTaxAmount { get; set; }
        public string gwItemsTaxAmount { get; set; }
        public string gwCardBaseTaxAmount { get; set; }
        public string gwCardTaxAmount { get; set; }
        public string gwPriceInclTax { get; set; }
        public string gwBasePriceInclTax { get; set; }
        public string gwCardPriceInclTax { get; set; }
        public string gwCardBasePriceInclTax { get; set; }
        public string gwItemsPriceInclTax { get; set; }
        public string gwItemsBasePriceInclTax { get; set; }
    }
}
