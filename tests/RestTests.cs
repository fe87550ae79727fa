/*
 * Exercises Client's REST calls against the local store server: listing customers as XML,
 * creating, reading and updating customers, turning a Transaction's fields into JSON pairs,
 * updating an order, and a raw Get. Each test gets a fresh server, so ids and values start from
 * the same data every time.
 */
using System;
using System.Linq;
using System.Xml;
using ObviNo.Connectors45.OroCommerce.Entities.Customers;
using Realisable.Data.Transform;
using Xunit;

namespace ObviNo.Connectors45.OroCommerce.Tests
{
    public class RestTests : StoreTestBase
    {
        /// <summary>
        /// Wraps the given Field elements in a Records/Record document and builds a Transaction
        /// from the Record element.
        /// </summary>
        private static Transaction CustomerTransaction(string fields)
        {
            var document = new XmlDocument();
            document.LoadXml($"<Records name=\"Customer\"><Record>{fields}</Record></Records>");
            return new Transaction((XmlElement)document.SelectSingleNode("/Records/Record"));
        }

        [Fact]
        public void XmlDocumentCustomersWritesARecordPerCustomerByAttributeCode()
        {
            var doc = new XmlDocument();
            doc.LoadXml(new Client(Connection).XmlDocumentCustomers());

            var records = doc.SelectNodes("/Records[@name='Customer']/Record").Cast<XmlElement>().ToList();
            Assert.Equal(2, records.Count);
            // Fields come out in this fixed order, not sorted by name.
            Assert.Equal(new[] { "ID", "Name", "email", "GISupplyCustno", "creditHold" },
                records[0].SelectNodes("Field/@name").Cast<XmlNode>().Select(n => n.Value));
            Assert.Equal("GI-1002", records[1].SelectSingleNode("Field[@name='GISupplyCustno']/@value").Value);
        }

        [Fact]
        public void ACreatedCustomerCanBeFoundAndUpdated()
        {
            var client = new Client(Connection);

            // The JSON name gi_supply_account_id is read back as the GISupplyCustno property.
            Customer created = client.CreateCustomer("{ \"customer\": { \"name\": \"Hillside Dental\", \"gi_supply_account_id\": \"GI-2001\" } }");

            // The store starts with two customers, so the new one takes id 3.
            Assert.Equal(3, created.ID);
            Customer found = client.GetCustomerById(created.ID);
            Assert.Equal("Hillside Dental", found.Name);
            Assert.Equal("GI-2001", found.GISupplyCustno);

            found.Name = "Hillside Dental Group";
            client.UpdateCustomer(found);
            Assert.Equal("Hillside Dental Group", client.GetCustomerById(created.ID).Name);
        }

        [Fact]
        public void UpdateCustomerSendsATransactionsFieldsUnderTheirJsonNames()
        {
            var client = new Client(Connection);
            Transaction transaction = CustomerTransaction(
                "<Field name=\"GISupplyCustno\" value=\"GI-9\" /><Field name=\"creditHold\" value=\"True\" />"
                + "<Field name=\"company_npi\" value=\"NPI &quot;7\\\" />"
                + "<Field name=\"email\" value=\"\" /><Field name=\"store_id\" value=\"2\" />");

            // Only set fields that the type maps produce a pair: GISupplyCustno is renamed to
            // gi_supply_account_id, creditHold becomes an unquoted true, and the quote and
            // backslash in company_npi are escaped. The empty email gives no pair, and neither do
            // store_id and Name.
            var pairs = Client.GetKeyValuePairs<Customer>(transaction, new[] { "GISupplyCustno", "creditHold", "company_npi", "email", "store_id", "Name" });
            Assert.Equal(new[] { "\"gi_supply_account_id\":\"GI-9\"", "\"creditHold\":true", "\"company_npi\":\"NPI \\\"7\\\\\"" }, pairs);

            // JsonWrap puts the pairs under a "customer" key to form the request body.
            client.UpdateCustomer(1, Client.JsonWrap(pairs, "customer"));

            Customer found = client.GetCustomerById(1);
            Assert.Equal("GI-9", found.GISupplyCustno);
            Assert.True(found.creditHold);
            Assert.Equal("NPI \"7\\", found.company_npi);
            // Name was not sent, so the update leaves it as it was.
            Assert.Equal("Northside Clinic", found.Name);
        }

        [Fact]
        public void AnUpdateTheStoreRefusesThrows()
        {
            // A refused update surfaces as a plain Exception; Assert.Throws requires that exact
            // type.
            Assert.Throws<Exception>(() => new Client(Connection).UpdateCustomer(99, "{ \"customer\": { \"name\": \"Nobody\" } }"));
        }

        [Fact]
        public void AValueThatIsNotABoolForABoolFieldIsRefused()
        {
            Transaction transaction = CustomerTransaction("<Field name=\"creditHold\" value=\"maybe\" />");

            // "maybe" cannot be read as a bool for creditHold, so building the pairs fails.
            Assert.Throws<ArgumentOutOfRangeException>(() => Client.GetKeyValuePairs<Customer>(transaction, new[] { "creditHold" }));
        }

        [Fact]
        public void AnUpdatedOrderIsReadBackByTheReader()
        {
            new Client(Connection).UpdateOrder(1, Client.JsonWrap(new[] { "\"poNumber\":\"PO-77\"" }, "order"));

            using (var reader = Open(null, "1"))
            {
                reader.MoveNext();
                // The JSON name poNumber is read back as the PoNumber field, and Identifier is
                // left unchanged.
                Assert.Equal(new[] { "PO-77", "SO-1001" }, Values(reader, "PoNumber", "Identifier"));
            }
        }

        [Fact]
        public void GetReturnsTheBodyOfARestGet()
        {
            // The path is resolved against the connection's base address, and the body is returned
            // unparsed.
            string body = new Client(Connection).Get("/rest/V1/customers/2");

            Assert.StartsWith("{\"id\":2,\"name\":\"Lakeview Pharmacy\"", body);
        }
    }
}
