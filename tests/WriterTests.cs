/*
 * Runs PushDataInterop over Records XML to update order statuses on the local store server,
 * logging each audit callback into a list. The tests check the order of callbacks for a success,
 * which records DISCARD skips, how CANCEL stops a run, the insert after a failure under CREATE,
 * and the refusal of a file whose root record is not SalesOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Realisable.Data.Transform;
using Realisable.JobDefinition;
using Realisable.Resources;
using Xunit;

namespace ObviNo.Connectors45.OroCommerce.Tests
{
    public class WriterTests : StoreTestBase
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts with an empty log.
        /// </summary>
        private readonly List<string> _audit = new List<string>();

        /// <summary>
        /// Wraps the records in a Records root named recordsName, sets the transform type to
        /// "Order", and must call Initialise before Process.
        /// </summary>
        private void Push(eTransformErrorAction action, string records, string recordsName = "SalesOrder")
        {
            var definition = new TransformDefinition { TransformId = "write" };
            definition.Options[GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT] = "Order";
            var document = new XmlDocument();
            document.LoadXml($"<Records name=\"{recordsName}\">{records}</Records>");

            ITransformProcess writer = new PushDataInterop();
            writer.Initialise(definition, new TransactionIterator(document), false, action, eERPUpdateOperation.UPDATE, Connection, new AuditController(_audit));
            writer.Process();
        }

        private static string Record(string id, string status)
        {
            return $"<Record><Field name=\"Id\" value=\"{id}\" /><Field name=\"OrderStatus\" value=\"{status}\" /></Record>";
        }

        private string StatusOf(int orderId)
        {
            return new Client(Connection).GetOrder(orderId).OrderStatus;
        }

        [Fact]
        public void AValidUpdateChangesTheOrdersStatus()
        {
            // The status is sent as "Shipped" but read back as "shipped".
            Push(eTransformErrorAction.DISCARD, Record("3", "Shipped"));

            Assert.Equal("shipped", StatusOf(3));
            // A successful record logs process, then update, then insert.
            Assert.Equal(new[] { "process 3", "update 3", "insert 3" }, _audit);
        }

        [Fact]
        public void UnderDiscardEachFailedCheckGoesOnToTheNextRecord()
        {
            // The first four records fail in turn: Id missing, Id not an integer, unknown status
            // "lost", and empty status. Only the last one is valid.
            Push(eTransformErrorAction.DISCARD,
                "<Record><Field name=\"OrderStatus\" value=\"closed\" /></Record>"
                + Record("x1", "closed") + Record("1", "lost") + Record("1", "") + Record("3", "closed"));

            Assert.Equal("open", StatusOf(1));
            Assert.Equal("closed", StatusOf(3));
            var errors = _audit.Where(a => a.StartsWith("error")).ToList();
            Assert.Equal(4, errors.Count);
            // Only the first message is checked with the discard wording in front of the reason.
            Assert.EndsWith("The entry will be discarded. 'Id' and 'OrderStatus' must both be set.", errors[0]);
            Assert.EndsWith("Cannot parse 'Id' field to integer.", errors[1]);
            Assert.EndsWith("Invalid status specified.", errors[2]);
            Assert.EndsWith("'Id' and 'OrderStatus' must both be set.", errors[3]);
            // The four failed records log a process and an error entry each, 4 × 2 = 8 entries, so
            // the ninth entry onwards belongs to order 3.
            Assert.Equal(new[] { "process 3", "update 3", "insert 3" }, _audit.Skip(8));
        }

        [Fact]
        public void UnderCancelTheFirstErrorEndsTheRun()
        {
            // Under CANCEL the first failure throws, so order 3 is never reached and keeps
            // "processing".
            Assert.Throws<Exception>(() => Push(eTransformErrorAction.CANCEL, Record("1", "lost") + Record("3", "closed")));

            Assert.Equal("processing", StatusOf(3));
            // Only the first two words of each entry are compared, which leaves out the error
            // text.
            Assert.Equal(new[] { "process 1", "error 1" }, _audit.Select(a => string.Join(" ", a.Split(' ').Take(2))));
        }

        [Fact]
        public void AnOrderTheStoreLacksReportsTheStoresError()
        {
            // Under CREATE a failed update reports the store's 404 with a re-save notice and is
            // still followed by an insert callback.
            Push(eTransformErrorAction.CREATE, Record("99", "closed"));

            Assert.Equal("process 99", _audit[0]);
            Assert.StartsWith("error 99 Error while processing Sales Order record.  The entry will attempt to re-save. Error 404 requesting order status update for order: [99]", _audit[1]);
            Assert.Equal("insert 99", _audit[2]);
        }

        [Fact]
        public void AFileThatDoesNotStartWithASalesOrderIsRefused()
        {
            // A root named "Customer" is refused before any record is written, so order 1 stays
            // "open".
            var ex = Assert.Throws<Exception>(() => Push(eTransformErrorAction.DISCARD, Record("1", "closed"), "Customer"));

            Assert.StartsWith("Invalid Data Structure.", ex.Message);
            Assert.Equal("open", StatusOf(1));
        }

        /// <summary>
        /// Logs each callback as its verb and the record's Id, with the message added for errors.
        /// </summary>
        private class AuditController : ITransformAuditController
        {
            private readonly List<string> _audit;

            public AuditController(List<string> audit)
            {
                _audit = audit;
            }

            public void OnProcess(string transformId, Transaction transaction) => _audit.Add($"process {transaction.GetValue("Id")}");
            public void OnUpdate(string transformId, Transaction transaction) => _audit.Add($"update {transaction.GetValue("Id")}");
            public void OnInsert(string transformId, Transaction transaction) => _audit.Add($"insert {transaction.GetValue("Id")}");
            public void OnError(string transformId, Transaction transaction, string message) => _audit.Add($"error {transaction.GetValue("Id")} {message}");
        }
    }
}
