using System.Linq;
using System.Xml;
using Xunit;

namespace ObviNo.Connectors45.OroCommerce.Tests
{
    public class MetadataTests
    {
        [Fact]
        public void XmlDocumentSourceDescribesTheSalesOrderImport()
        {
            var doc = new XmlDocument();
            doc.LoadXml(new Client("http://127.0.0.1:1/", "user", "secret").XmlDocumentSource());

            var order = (XmlElement)doc.SelectSingleNode("/MetaData/DataType[@name='SalesOrder']/Record[@name='SalesOrder']");
            var orderFields = order.SelectNodes("Field/@name").Cast<XmlNode>().Select(n => n.Value).ToList();
            var itemFields = order.SelectNodes("Record[@name='SalesOrderItem']/Field/@name").Cast<XmlNode>().Select(n => n.Value).ToList();

            Assert.Contains("OrderStatus", orderFields);
            Assert.Contains("BillingAddressCity", orderFields);
            Assert.Contains("ShippingAddressCountry", orderFields);
            Assert.DoesNotContain("BillingAddress", orderFields);
            Assert.DoesNotContain("LineItems", orderFields);
            Assert.DoesNotContain("internalStatus", orderFields);
            Assert.Contains("ProductSku", itemFields);
            Assert.DoesNotContain("SalesOrderID", itemFields);
            Assert.Equal("string", order.SelectSingleNode("Field[@name='OrderStatus']/@type").Value);
        }
    }
}
