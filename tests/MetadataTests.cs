/*
 * Checks the metadata the connector offers for mapping: the XML field description from
 * Client.XmlDocumentSource and the imports returned by the pull and push meta extenders. No server
 * is started here, and the client's address points at port 1 on loopback, so the tests expect this
 * metadata to be built without reaching a store. The pull side describes a SalesOrder record with
 * a nested SalesOrderItem record, while the push side describes a single record holding only the
 * fields needed to update an order's status.
 */
using System;
using System.Linq;
using System.Xml;
using Realisable.Connectors;
using Realisable.Utils.DTO;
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

            // The item record is looked up inside the order record, so the XPath also checks that
            // items are nested under their order rather than listed beside it.
            var order = (XmlElement)doc.SelectSingleNode("/MetaData/DataType[@name='SalesOrder']/Record[@name='SalesOrder']");
            var orderFields = order.SelectNodes("Field/@name").Cast<XmlNode>().Select(n => n.Value).ToList();
            var itemFields = order.SelectNodes("Record[@name='SalesOrderItem']/Field/@name").Cast<XmlNode>().Select(n => n.Value).ToList();

            Assert.Contains("OrderStatus", orderFields);
            Assert.Contains("BillingAddressCity", orderFields);
            Assert.Contains("ShippingAddressCountry", orderFields);
            // Nested objects and lists such as BillingAddress and LineItems are not offered as
            // fields; their flattened parts, such as BillingAddressCity, appear instead.
            Assert.DoesNotContain("BillingAddress", orderFields);
            Assert.DoesNotContain("LineItems", orderFields);
            Assert.DoesNotContain("internalStatus", orderFields);
            Assert.Contains("ProductSku", itemFields);
            Assert.DoesNotContain("SalesOrderID", itemFields);
            Assert.Equal("string", order.SelectSingleNode("Field[@name='OrderStatus']/@type").Value);
        }

        [Fact]
        public void PullMetaExtenderDescribesTheSalesOrderImport()
        {
            var extender = new PullMetaExtender();
            // Until valid connector settings are given, asking for PermittedImports throws rather
            // than returning an empty list.
            Assert.Throws<InvalidOperationException>(() => extender.PermittedImports);
            // A connection string without a scheme fails to parse as a URI, and the extender stays
            // unusable afterwards, as the next assertion shows.
            Assert.Throws<UriFormatException>(() => extender.ConnectorSettings = new SystemConnectorDTO { SystemId = "1", ConnectionString = "127.0.0.1:1" });
            Assert.Throws<InvalidOperationException>(() => extender.PermittedImports);

            extender.ConnectorSettings = new SystemConnectorDTO { SystemId = "1", ConnectionString = "http://127.0.0.1:1/" };
            extender.ImportType = "SalesOrder";

            SystemImport import = Assert.Single(extender.PermittedImports);
            Assert.Equal("SalesOrder", import.Id);
            // Records come parent first: the SalesOrder record, then its SalesOrderItem child.
            Assert.Equal(new[] { "SalesOrder", "SalesOrderItem" }, import.Select(r => r.Id));
            var fields = import.First().Fields;
            Assert.Contains(fields, f => f.Id == "BillingAddressPostalCode");
            // The description is the id split into words, so "OrderStatus" becomes "Order Status".
            Assert.Equal("Order Status", fields.Single(f => f.Id == "OrderStatus").Description);
        }

        [Fact]
        public void PushMetaExtenderLoadsTheOrderImport()
        {
            var extender = new PushMetaExtender();
            Assert.Throws<InvalidOperationException>(() => extender.PermittedImports);

            // The push extender needs only a SystemId here, with no connection string.
            extender.ConnectorSettings = new SystemConnectorDTO { SystemId = "1" };
            extender.ImportType = "Order";

            SystemImport import = Assert.Single(extender.PermittedImports);
            Assert.Equal("Order", import.Id);
            RecordAttributes record = Assert.Single(import);
            Assert.Equal("SalesOrder", record.Id);
            // The pushed record carries just Id and OrderStatus, in that order, which is why index
            // 1 is OrderStatus.
            Assert.Equal(new[] { "Id", "OrderStatus" }, record.Fields.Select(f => f.Id));
            Assert.Equal("Order Status", record.Fields[1].Description);
            // The bitmap is disposable, so it is read inside a using block and released
            // afterwards.
            using (var icon = extender.ConnectorBitmap)
            {
                Assert.Equal(16, icon.Width);
            }
        }
    }
}
