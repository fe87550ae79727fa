/*
 * Plain data shapes for filters: a filter holds a field, a condition type and a value, and the
 * group's constructor wraps exactly one filter in a new list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce.Entities
{
    public class FrameworkFilter
    {
        public string condition_type{ get; set; }
        public string field { get; set; }
        public string value { get; set; }
    }

    public class FrameworkSearchFilterGroup
    {
        public FrameworkSearchFilterGroup(FrameworkFilter filter)
        {
            filters = new List<FrameworkFilter> { filter }; 
        }

        public List<FrameworkFilter> filters { get; set; }
    }
}
