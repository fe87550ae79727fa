/*
 * Holds one user record read from JSON. Each property is bound by its JsonProperty attribute to
 * the exact key named there, so the C# names need not match the payload keys, which mix camelCase
 * and snake_case. Every value type is nullable, so a key that is missing or null in the payload
 * leaves the property null rather than zero or false. Links to related records (avatar, owner,
 * organization, business units, groups, organizations, roles) are held as numeric ids, not as
 * nested objects. The class also inherits the base type's type, id, attributes and relationships
 * members.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace ObviNo.Connectors45.OroCommerce.Entities.Users
{
    public class User : OroEntityBase
    {
        [JsonProperty("id")]
        public int? ID { get; set; }

        [JsonProperty("birthday")]
        public DateTime? birthday { get; set; }

        [JsonProperty("confirmationToken")]
        public string confirmationToken { get; set; }

        [JsonProperty("createdAt")]
        public DateTime? createdAt { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("emails")]
        public string[] emails { get; set; }

        [JsonProperty("enabled")]
        public bool? enabled { get; set; }

        /// <summary>
        /// The key is fixed by the attribute, so renaming this property does not change the JSON
        /// name it reads or writes.
        /// </summary>
        [JsonProperty("failed_login_count")]
        public int? failed_login_count { get; set; }

        [JsonProperty("firstName")]
        public string firstName { get; set; }

        [JsonProperty("googleId")]
        public string googleId { get; set; }

        [JsonProperty("lastLogin")]
        public DateTime? lastLogin { get; set; }

        [JsonProperty("lastName")]
        public string lastName { get; set; }

        [JsonProperty("ldap_distinguished_names")]
        public string[] ldap_distinguished_names { get; set; }

        [JsonProperty("loginCount")]
        public int? loginCount { get; set; }

        [JsonProperty("middleName")]
        public string middleName { get; set; }

        [JsonProperty("namePrefix")]
        public string namePrefix { get; set; }

        [JsonProperty("nameSuffix")]
        public string nameSuffix { get; set; }

        [JsonProperty("passwordChangedAt")]
        public DateTime? passwordChangedAt { get; set; }

        [JsonProperty("passwordRequestedAt")]
        public DateTime? passwordRequestedAt { get; set; }

        [JsonProperty("password_expires_at")]
        public DateTime? password_expires_at { get; set; }

        [JsonProperty("phone")]
        public string phone { get; set; }

        [JsonProperty("title")]
        public string title { get; set; }

        [JsonProperty("updatedAt")]
        public DateTime? updatedAt { get; set; }

        [JsonProperty("username")]
        public string username { get; set; }

        [JsonProperty("auth_status")]
        public string auth_status { get; set; }

        /// <summary>
        /// A single related record, held as a nullable numeric id rather than as an embedded
        /// object.
        /// </summary>
        [JsonProperty("avatar")]
        public int? avatar { get; set; }

        /// <summary>
        /// Arrays of nullable ids, so an element can be null; the whole array stays null when the
        /// key is absent.
        /// </summary>
        [JsonProperty("businessUnits")]
        public int?[] businessUnits { get; set; }

        [JsonProperty("groups")]
        public int?[] groups { get; set; }

        [JsonProperty("organization")]
        public int? organization { get; set; }

        [JsonProperty("organizations")]
        public int?[] organizations { get; set; }

        [JsonProperty("owner")]
        public int? owner { get; set; }

        [JsonProperty("roles")]
        public int?[] roles { get; set; }



    }
}
