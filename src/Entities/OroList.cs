/*
 * A generic page of results: the items, the search criteria used, and a total count.
 */
using System.Collections.Generic;

namespace ObviNo.Connectors45.OroCommerce.Entities
{
    // T = base entity
    public class OroList<T>
    {
        public List<T> items { get; set; }
        public SearchCriteria search_criteria { get; set; }
        public int total_count { get; set; }
    }
}
