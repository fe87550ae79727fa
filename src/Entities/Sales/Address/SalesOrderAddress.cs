/*
 * Holds one billing or shipping address of a sales order, with each property bound to a camelCase
 * key. Id, Organization, CustomerUserAddress, Country and Region are all kept as strings, so
 * numeric or code values are carried as text without conversion. SalesOrder uses this type for
 * both its BillingAddress and ShippingAddress.
 */
using Newtonsoft.Json;
using System;

namespace ObviNo.Connectors45.OroCommerce.Entities.Sales.Address
{
    public class SalesOrderAddress
    {
        [JsonProperty("fromExternalSource")]
        public bool FromExternalSource { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        /// <summary>
        /// Kept as a string, unlike the integer ids of the other entities, so it is never parsed as
        /// a number.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("label")]
        public string Label { get; set; }
        [JsonProperty("street")]
        public string Street { get; set; }
        [JsonProperty("street2")]
        public string Street2 { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }
        [JsonProperty("organization")]
        public string Organization { get; set; }
        [JsonProperty("namePrefix")]
        public string NamePrefix { get; set; }
        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        [JsonProperty("middleName")]
        public string MiddleName { get; set; }
        [JsonProperty("lastName")]
        public string LastName { get; set; }
        [JsonProperty("nameSuffix")]
        public string NameSuffix { get; set; }
        /// <summary>
        /// Created and Updated are not nullable: a missing key gives DateTime.MinValue, and a JSON
        /// null throws during deserialization.
        /// </summary>
        [JsonProperty("created")]
        public DateTime Created { get; set; }
        [JsonProperty("updated")]
        public DateTime Updated { get; set; }
        [JsonProperty("customerUserAddress")]
        public string CustomerUserAddress { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("region")]
        public string Region { get; set; }
    }
}
