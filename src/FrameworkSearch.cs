/*
 * Plain data shapes for building search criteria and media payloads. Filters are collected into
 * FrameworkSearchFilterGroup lists, and separate types hold a sort order, generic attribute code
 * and value pairs, and image or video content records.
 */
using System.Collections.Generic;


namespace ObviNo.Connectors45.OroCommerce
{
    public class FrameworkAttribute
    {
        public string attribute_code { get; set; }
        /// <summary>
        /// Typed as object, so a value of any kind can be stored here.
        /// </summary>
        public object value{ get; set; }
    }

    public class FrameworkFilter
    {
        public string field { get; set; }

        public string value { get; set; }

        public string condition_type { get; set; }

        /// <summary>
        /// Joins field, condition and value with spaces in that order, e.g. field "status",
        /// condition_type "eq" and value "pending" give "status eq pending".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2}", field,condition_type,value);
        }
    }
    public class FrameworkImageContent
    {
        public string base64_encoded_data { get; set; }
        public string type { get; set; }
        public string name { get; set; }
    }

    public class FrameworkSearchFilterGroup
    {
        /// <summary>
        /// Both constructors create the list, so a new group never starts with a null filters list;
        /// the single-filter form builds a one-element group.
        /// </summary>
        public FrameworkSearchFilterGroup()
        {
            filters = new List<FrameworkFilter>();
        }

        public FrameworkSearchFilterGroup(FrameworkFilter filter)
        {
            filters = new List<FrameworkFilter>();
            filters.Add(filter);
        }

        public List<FrameworkFilter> filters { get; set; }
    }

    public class FrameworkSortOrder
    {
        public string field { get; set; }
        public int direction { get; set; }
    }

    public class FrameworkVideoContent
    {
        public string media_type { get; set; }
        public string video_provider { get; set; }
        public string video_url { get; set; }
        public string video_title { get; set; }
        public string video_description { get; set; }
        public string video_metadata { get; set; }
    }
}
