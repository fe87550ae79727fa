using System.Collections.Generic;
using System.Linq;

namespace ObviNo.Connectors45.OroCommerce.Entities
{
    /// <summary>
    /// Builds search filters and turns them into query string pairs.
    /// </summary>
    public class SearchCriteria
    {
        private List<OroCommerce.FrameworkSearchFilterGroup> _filterGroups = new List<OroCommerce.FrameworkSearchFilterGroup>();

        public SearchCriteria()
        {
        }

        /// <summary>
        /// Ignores its argument and adds no filters.
        /// </summary>
        public SearchCriteria(ReaderOptions readerOptions)
        {

        }

        /// <summary>
        /// Each filter added goes into its own group.
        /// </summary>
        public SearchCriteria(OroCommerce.FrameworkFilter filter)
        {
            AddNewFilter(filter);
        }

        public void AddNewFilter(OroCommerce.FrameworkFilter filter)
        {
            _filterGroups.Add(new OroCommerce.FrameworkSearchFilterGroup(filter));
        }

        public int current_page { get; set; }
        public int page_size { get; set; }
        public FrameworkSortOrder sort_orders { get; set; }

        /// <summary>
        /// Example: one filter gives three pairs joined by "&amp;", starting with
        /// searchCriteria[filter_groups][0][filters][0][field]=name. Values are URL encoded,
        /// and paging and sort settings are left out.
        /// </summary>
        public override string ToString()
        {
            // Crappy way to add this object to the query string, but it is the least hacky.

            List<string> st = new List<string>();
            for (int i = 0; i < _filterGroups.Count; i++)
            {
                OroCommerce.FrameworkSearchFilterGroup fsfGroup = _filterGroups[i];
                for (int j = 0; j < fsfGroup.filters.Count; j++)
                {
                    OroCommerce.FrameworkFilter ff = fsfGroup.filters[j];
                    st.Add(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][field]={2}", i, j, ff.field));
                    st.Add(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][condition_type]={2}", i, j, ff.condition_type));
                    st.Add(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][value]={2}", i, j, System.Web.HttpUtility.UrlEncode(ff.value)));
                }
            }

            return string.Join("&", st);
        }
    }
}
