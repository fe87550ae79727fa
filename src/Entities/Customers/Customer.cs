/*
 * Holds customer records read from and written to JSON. Customer derives from OroEntityBase, and
 * JsonProperty binds it to a mix of camelCase and snake_case keys. Most of its value fields are
 * nullable, so an absent or null key stays null instead of becoming 0, false or DateTime.MinValue.
 * Related records such as parent, owner, users and salesRepresentatives are held as integer ids,
 * not as nested objects. CustomerUser has no attributes, so its keys bind by property name, and
 * its non-nullable int, bool and DateTime fields take default values when a key is absent.
 */
using Newtonsoft.Json;
using System;

namespace ObviNo.Connectors45.OroCommerce.Entities.Customers
{
    public class Customer : OroEntityBase
    {
        /// <summary>
        /// Not nullable, so a customer with no id key has ID 0.
        /// </summary>
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("availableCreditLimit")]
        public decimal? availableCreditLimit { get; set; }

        [JsonProperty("cms")]
        public string cms { get; set; }

        [JsonProperty("company_npi")]
        public string company_npi { get; set; }

        [JsonProperty("createdAt")]
        public DateTime? createdAt { get; set; }

        [JsonProperty("creditHold")]
        public bool? creditHold { get; set; }

        [JsonProperty("creditLimit")]
        public decimal? creditLimit { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("facility_type")]
        public string facility_type { get; set; }

        /// <summary>
        /// The JSON key gi_supply_account_id decides the binding, not the property name, so
        /// renaming the property keeps the mapping but changing the key does not.
        /// </summary>
        [JsonProperty("gi_supply_account_id")]
        public string GISupplyCustno { get; set; }

        [JsonProperty("gold_star")]
        public bool? gold_star { get; set; }

        [JsonProperty("gold_star_acquired_at")]
        public DateTime? gold_star_acquired_at { get; set; }

        [JsonProperty("idn")]
        public bool? idn { get; set; }

        [JsonProperty("lifetime")]
        public decimal? lifetime { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("national_account_id")]
        public string national_account_id { get; set; }

        [JsonProperty("payable_contact_email")]
        public string payable_contact_email { get; set; }

        [JsonProperty("payable_contact_phone")]
        public string payable_contact_phone { get; set; }

        [JsonProperty("updatedAt")]
        public DateTime? updatedAt { get; set; }

        /// <summary>
        /// Elements are nullable, so a null entry inside the array is kept as null and not
        /// rejected.
        /// </summary>
        [JsonProperty("children")]
        public int?[] children { get; set; }

        [JsonProperty("dataChannel")]
        public int? dataChannel { get; set; }

        [JsonProperty("group")]
        public int? group { get; set; }

        [JsonProperty("internal_rating")]
        public string internal_rating { get; set; }

        [JsonProperty("organization")]
        public int? organization { get; set; }

        [JsonProperty("owner")]
        public int? Owner { get; set; }

        [JsonProperty("parent")]
        public int? parent { get; set; }

        [JsonProperty("payable_contact")]
        public int? payable_contact { get; set; }

        [JsonProperty("paymentTerm")]
        public int? paymentTerm { get; set; }

        [JsonProperty("previous_account")]
        public int? previous_account { get; set; }

        [JsonProperty("purchasing_contact")]
        public int? purchasing_contact { get; set; }

        [JsonProperty("salesRepresentatives")]
        public int?[] salesRepresentatives { get; set; }

        [JsonProperty("users")]
        public int?[] users { get; set; }
    }

    /// <summary>
    /// Newtonsoft matches keys here exactly first and then ignoring case. A JSON null sent to one
    /// of the non-nullable DateTime or int fields makes deserialization throw instead of storing a
    /// default.
    /// </summary>
    public class CustomerUser
    {
        public int id { get; set; }
        public DateTime birthday { get; set; }
        public bool confirmed { get; set; }
        public DateTime createdAt { get; set; }
        public string email { get; set; }
        public bool enabled { get; set; }
        public string firstName { get; set; }
        public bool isGuest { get; set; }
        public string job_title { get; set; }
        public DateTime lastLogin { get; set; }
        public string lastName { get; set; }
        public int loginCount { get; set; }
        public string middleName { get; set; }
        public string namePrefix { get; set; }
        public string nameSuffix { get; set; }
        public DateTime passwordChangedAt { get; set; }
        public DateTime passwordRequestedAt { get; set; }
        public string personal_npi { get; set; }
        public DateTime updatedAt { get; set; }
        public string username { get; set; }
        public int[] addresses { get; set; }
        public int customer { get; set; }
        public int organization { get; set; }
        public int owner { get; set; }
        public int related_contact { get; set; }
        public int[] roles { get; set; }
        public int[] salesRepresentatives { get; set; }
        public int website { get; set; }
    }
}
