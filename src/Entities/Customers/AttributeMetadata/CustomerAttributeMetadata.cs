/*
 * Holds the metadata of one customer attribute as read from JSON with Newtonsoft.Json. Each
 * property is bound to a snake_case key by JsonProperty, and the validation_rules array becomes
 * CustomerValidationRule objects. ToString gives a one-line summary of the attribute.
 */
using ObviNo.Connectors45.OroCommerce.Entities.Customers.ValidationRule;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce.Entities.Customers.AttributeMetadata
{
    public class CustomerAttributeMetadata
    {
        [JsonProperty("frontend_input")]
        public string FrontendInput { get; set; }
        [JsonProperty("input_filter")]
        public string InputFilter { get; set; }
        [JsonProperty("store_label")]
        public string StoreLabel { get; set; }
        [JsonProperty("validation_rules")]
        public List<CustomerValidationRule> ValidationRules { get; set; }
        /// <summary>
        /// Not nullable, so a missing multiline_count key leaves 0.
        /// </summary>
        [JsonProperty("multiline_count")]
        public int MultilineCount { get; set; }
        [JsonProperty("visible")]
        public bool Visible { get; set; }
        [JsonProperty("required")]
        public bool Required { get; set; }
        [JsonProperty("data_model")]
        public string DataModel { get; set; }
        [JsonProperty("frontend_class")]
        public string FrontendClass { get; set; }
        [JsonProperty("user_defined")]
        public bool UserDefined { get; set; }
        [JsonProperty("sort_order")]
        public int SortOrder { get; set; }
        [JsonProperty("frontend_label")]
        public string FrontendLabel { get; set; }
        [JsonProperty("note")]
        public string Note { get; set; }
        /// <summary>
        /// Inside this class the simple name System resolves to this bool property before the
        /// System namespace, so namespace references written here would need global::.
        /// </summary>
        [JsonProperty("system")]
        public bool System { get; set; }
        [JsonProperty("backend_type")]
        public string BackendType { get; set; }
        [JsonProperty("is_used_in_grid")]
        public bool IsUsedInGrid { get; set; }
        [JsonProperty("is_visible_in_grid")]
        public bool IsVisibleInGrid { get; set; }
        [JsonProperty("is_filterable_in_grid")]
        public bool IsFilterableInGrid { get; set; }
        [JsonProperty("is_searchable_in_grid")]
        public bool IsSearchableInGrid { get; set; }
        [JsonProperty("attribute_code")]
        public string AttributeCode { get; set; }

        public override string ToString()
        {
            // For example, code "email", label "Email" and Required true give "email - Email
            // (REQUIRED)". A null code or label is formatted as an empty string, so both null
            // gives " - ".
            return string.Format("{0} - {1}{2}", AttributeCode, FrontendLabel, (Required) ? " (REQUIRED)" : "");
        }
    }
}
