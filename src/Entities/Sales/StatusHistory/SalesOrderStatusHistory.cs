/*
 * Holds one status history entry of an order. Most fields bind to camelCase keys, while comment
 * and status bind by property name. The notification and visibility flags are held as ints, not
 * bools.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce.Entities.Sales.StatusHistory
{
    public class SalesOrderStatusHistory
    {
        public string comment { get; set; }
        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("entityId")]
        public int EntityId { get; set; }
        [JsonProperty("entityName")]
        public string EntityName { get; set; }
        /// <summary>
        /// Elements are of an empty class, so the contents of each extension attribute object are
        /// dropped.
        /// </summary>
        [JsonProperty("extensionAttributes")]
        public List<SalesOrderStatusHistoryExtensionAttribute> ExtensionAttributes { get; set; }
        /// <summary>
        /// Non-nullable int, like IsVisibleOnFront, so a missing key reads as 0.
        /// </summary>
        [JsonProperty("isCustomerNotified")]
        public int IsCustomerNotified { get; set; }
        [JsonProperty("isVisibleOnFront")]
        public int IsVisibleOnFront { get; set; }
        [JsonProperty("parentId")]
        public int ParentId { get; set; }
        public string status { get; set; }
    }

    public class SalesOrderStatusHistoryExtensionAttribute
    {
    }
}
