/*
 * Checks helpers that need no server: WordifyString, which turns names into captions;
 * GetProperties, which lists the mappable fields of an entity; the query string that
 * SearchCriteria writes; and the Field elements built by IManXmlDocument.
 */
using System.Linq;
using System.Xml;
using ObviNo.Connectors45.OroCommerce.Entities;
using ObviNo.Connectors45.OroCommerce.Entities.Sales;
using ObviNo.Connectors45.OroCommerce.Entities.Sales.Item;
using Xunit;

namespace ObviNo.Connectors45.OroCommerce.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData("SalesOrderItem", "Sales Order Item")]
        [InlineData("OrderID", "Order ID")]
        public void WordifyStringSpacesEachLowerToUpperStep(string text, string expected)
        {
            // A space goes only where a lowercase letter is followed by an uppercase one, so
            // "OrderID" becomes "Order ID" and the capitals of "ID" stay together.
            Assert.Equal(expected, Helper.WordifyString(text));
        }

        [Fact]
        public void GetPropertiesLeavesOutIgnoredPropertiesAndSortsByName()
        {
            var fields = Helper.GetProperties<SalesOrder>();

            Assert.DoesNotContain("BillingAddress", fields);
            Assert.DoesNotContain("LineItems", fields);
            Assert.DoesNotContain("internalStatus", fields);
            Assert.Contains("GISupplyCustno", fields);
            // The list must already be in ascending name order.
            Assert.Equal(fields.OrderBy(f => f).ToList(), fields);
            // SalesOrderID is left out of the item fields.
            Assert.DoesNotContain("SalesOrderID", Helper.GetProperties<SalesOrderItem>());
        }

        [Fact]
        public void SearchCriteriaWritesEachFilterAsQueryPairs()
        {
            // Each filter gets its own filter group: the constructor's filter is group 0, and
            // AddNewFilter appends group 1, each with filter index 0.
            var criteria = new SearchCriteria(new FrameworkFilter { field = "store_id", condition_type = "gteq", value = "0" });
            criteria.AddNewFilter(new FrameworkFilter { field = "name", condition_type = "eq", value = "A&B Dental=#1 100%" });

            // The bracketed keys stay literal, while values are URL-encoded with lowercase hex:
            // "&" becomes %26, a space becomes +, "=" becomes %3d, "#" becomes %23 and "%" becomes
            // %25.
            Assert.Equal(
                "searchCriteria[filter_groups][0][filters][0][field]=store_id&searchCriteria[filter_groups][0][filters][0][condition_type]=gteq&searchCriteria[filter_groups][0][filters][0][value]=0"
                + "&searchCriteria[filter_groups][1][filters][0][field]=name&searchCriteria[filter_groups][1][filters][0][condition_type]=eq&searchCriteria[filter_groups][1][filters][0][value]=A%26B+Dental%3d%231+100%25",
                criteria.ToString());
        }

        [Fact]
        public void FieldValueElementsAlwaysCarryAValue()
        {
            var xd = new IManXmlDocument();

            // A null value still writes an empty value attribute.
            XmlElement empty = xd.NewFieldValueElement("Comment", null);
            XmlElement set = xd.NewFieldValueElement("Quantity", 2);
            XmlElement type = xd.NewFieldTypeElement("Comment");

            Assert.Equal("<Field name=\"Comment\" value=\"\" />", empty.OuterXml);
            Assert.Equal("<Field name=\"Quantity\" value=\"2\" />", set.OuterXml);
            Assert.Equal("<Field name=\"Comment\" type=\"string\" />", type.OuterXml);
        }
    }
}
