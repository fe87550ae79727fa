/*
 * Reads sales orders through PullDataInterop from the local store server that StoreTestBase
 * starts, with Option1 as the order status and Option2 as the order id. The tests step through
 * orders with MoveNext, enter an order's items with MoveChild and return with MoveParent, reading
 * fields by name through Values. Further tests cover the Client calls GetAllOrders and
 * XmlDocumentProducts, and the ORO_SSL environment setting.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml;
using Realisable.Data.Transform;
using Xunit;

namespace ObviNo.Connectors45.OroCommerce.Tests
{
    public class ReaderTests : StoreTestBase
    {
        [Fact]
        public void ReadsTheOrdersOfAStatusWithTheirItemsAndRelatedRecords()
        {
            // The status "Open" matches order 1, whose status reads "open", so the status filter
            // ignores case.
            using (var reader = Open("Open", null))
            {
                // RecordCount is already known before the first MoveNext.
                Assert.Equal(1, reader.RecordCount);
                Assert.True(reader.MoveNext());
                // Customer details (GISupplyCustno, PaymentTerms) and both addresses appear as
                // flat fields of the order record.
                Assert.Equal(
                    new[] { "1", "open", "GI-1001", "Net 30", "TBD", "1", "Albany", "US-NY", "2", "Troy", "US" },
                    Values(reader, "ID", "OrderStatus", "GISupplyCustno", "PaymentTerms", "Salesperson",
                        "BillingAddressId", "BillingAddressCity", "BillingAddressRegion", "ShippingAddressId", "ShippingAddressCity", "ShippingAddressCountry"));

                // After MoveChild, RecordCount and MoveNext apply to that order's items until
                // MoveParent is called.
                Assert.True(reader.MoveChild("SalesOrderItem"));
                Assert.Equal(2, reader.RecordCount);
                Assert.True(reader.MoveNext());
                Assert.Equal(new[] { "1", "MSK-100" }, Values(reader, "ID", "ProductSku"));
                Assert.True(reader.MoveNext());
                Assert.Equal(new[] { "2", "GLV-200" }, Values(reader, "ID", "ProductSku"));
                Assert.False(reader.MoveNext());
                reader.MoveParent();

                // Back at the order level the position is kept, so the next MoveNext reports that
                // no order follows the single one.
                Assert.False(reader.MoveNext());
            }
        }

        [Fact]
        public void AnOrderIdTakesPriorityOverTheStatus()
        {
            // Order 3 has the status "processing", yet it is returned despite the "open" filter,
            // so an id overrides the status.
            using (var reader = Open("open", "3"))
            {
                Assert.Equal(1, reader.RecordCount);
                reader.MoveNext();
                // A field name the record lacks yields null rather than an error.
                Assert.Equal(new[] { "3", "processing", "GI-1002", null }, Values(reader, "ID", "OrderStatus", "GISupplyCustno", "NoSuchField"));
            }
            // An id that matches no order gives zero records rather than throwing.
            using (var reader = Open("open", "99"))
            {
                Assert.Equal(0, reader.RecordCount);
            }
        }

        [Fact]
        public void WithoutOptionsOpenOrdersAreRead()
        {
            // With both options null, the reader falls back to the "open" status.
            using (var reader = Open(null, null))
            {
                Assert.Equal(1, reader.RecordCount);
                reader.MoveNext();
                Assert.Equal(new[] { "1", "open" }, Values(reader, "ID", "OrderStatus"));
            }
        }

        [Fact]
        public void AnOrderWithoutCustomerOrShippingAddressLeavesThemOut()
        {
            using (var reader = Open(null, "4"))
            {
                reader.MoveNext();
                // A missing customer leaves its fields empty (""), while a missing shipping
                // address leaves its fields null.
                Assert.Equal(new[] { "", "", null, "Albany" }, Values(reader, "GISupplyCustno", "PaymentTerms", "ShippingAddressCity", "BillingAddressCity"));
            }
        }

        [Fact]
        public void AnOrderWithMoreThanTenItemsReadsThemAll()
        {
            using (var reader = Open(null, "4"))
            {
                reader.MoveNext();
                Assert.True(reader.MoveChild("SalesOrderItem"));
                // All eleven items are counted, one more than ten.
                Assert.Equal(11, reader.RecordCount);
            }
        }

        [Fact]
        public void AChildNameWithNoRecordsCountsNone()
        {
            using (var reader = Open("open", null))
            {
                reader.MoveNext();
                // MoveChild returns false for a child with no records, but it still moves down a
                // level, so RecordCount reads 0 and MoveParent is needed to read the order again.
                Assert.False(reader.MoveChild("SalesOrderPayment"));
                Assert.Equal(0, reader.RecordCount);
                reader.MoveParent();
                Assert.Equal(new[] { "1" }, Values(reader, "ID"));
            }
        }

        [Fact]
        public void WithTheSslSettingOnTheRelayIsNotReadOverPlainHttp()
        {
            Environment.SetEnvironmentVariable("ORO_SSL", "true");
            try
            {
                // The store stand-in speaks plain HTTP only, so it cannot answer a relay reached over TLS.
                Assert.Throws<WebException>(() => new Client(Connection).GetAllOrders());
            }
            finally
            {
                // The variable is cleared in finally so that later tests in the same process reach
                // the server over plain HTTP.
                Environment.SetEnvironmentVariable("ORO_SSL", null);
            }
        }

        [Fact]
        public void GetAllOrdersReadsEveryOrderNotUnderReview()
        {
            var orders = new Client(Connection).GetAllOrders();

            // Order 2 is left out of the result, and IDs are nullable ints.
            Assert.Equal(new int?[] { 1, 3, 4 }, orders.Select(o => o.ID));
            Assert.Equal(new[] { "open", "processing", "shipped" }, orders.Select(o => o.OrderStatus));
        }

        [Fact]
        public void XmlDocumentProductsListsTheStoresProducts()
        {
            var doc = new XmlDocument();
            doc.LoadXml(new Client(Connection).XmlDocumentProducts());

            var records = doc.SelectNodes("/Records[@name='Product']/Record").Cast<XmlElement>().ToList();
            // Each product becomes a Record whose Field elements hold the value in a value
            // attribute.
            Assert.Equal(new[] { "1", "2", "3" }, records.Select(r => r.SelectSingleNode("Field[@name='id']/@value").Value));
            Assert.Equal("GLV-200", records[1].SelectSingleNode("Field[@name='sku']/@value").Value);
        }
    }
}
