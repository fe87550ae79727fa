// The host's part: creates the connector's classes and drives them as the integration host does,
// printing what comes back. The connection settings come from ORO_CONNECTION_STRING, ORO_USER and
// ORO_PASSWORD.
using System;
using System.Drawing;
using System.Linq;
using System.Xml;
using Realisable.Connectors;
using Realisable.Data.Transform;
using Realisable.JobDefinition;
using Realisable.Resources;
using Realisable.Utils.DTO;

namespace ObviNo.Connectors45.OroCommerce.Example
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 when a command completes, 2 for an unknown or missing command, and 1 when any
        /// exception escapes, after printing it in full. A bare "write" fails its when guard and
        /// falls to the usage line, giving 2.
        /// </summary>
        public static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : string.Empty;
            try
            {
                switch (command)
                {
                    case "pull-meta":
                        PrintMeta(new PullMetaExtender());
                        return 0;
                    case "push-meta":
                        PrintMeta(new PushMetaExtender());
                        return 0;
                    case "read":
                        // A missing ORDER_STATUS or ORDER_ID is passed on as null, so the matching
                        // reader option holds null.
                        Read(args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : null);
                        return 0;
                    case "write" when args.Length > 1:
                        // With no third argument the error action is DISCARD. Write parses the
                        // name case-insensitively, so "cancel" works, and an unknown name throws
                        // and exits with 1.
                        Write(args[1], args.Length > 2 ? args[2] : "DISCARD");
                        return 0;
                    default:
                        Console.Error.WriteLine("usage: Example.exe pull-meta|push-meta|read [ORDER_STATUS] [ORDER_ID]|write FILE [CANCEL|DISCARD|CREATE]");
                        return 2;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"error: {ex}");
                return 1;
            }
        }

        /// <summary>
        /// Builds a fresh settings object on each call from the three environment variables; an
        /// unset variable leaves its property null.
        /// </summary>
        private static SystemConnectorDTO Settings()
        {
            return new SystemConnectorDTO
            {
                SystemId = "example",
                ConnectionString = Environment.GetEnvironmentVariable("ORO_CONNECTION_STRING"),
                UserId = Environment.GetEnvironmentVariable("ORO_USER"),
                Password = Environment.GetEnvironmentVariable("ORO_PASSWORD")
            };
        }

        /// <summary>Reads sales orders as the host does, with the field ids of the reader's metadata.</summary>
        private static void Read(string orderStatus, string orderId)
        {
            var meta = new PullMetaExtender();
            meta.ConnectorSettings = Settings();
            meta.ImportType = "SalesOrder";
            // First throws when the metadata has no SalesOrder import, or no SalesOrder or
            // SalesOrderItem record below it. Main reports that with exit code 1.
            SystemImport import = meta.PermittedImports.First(i => i.Id == "SalesOrder");
            // The field ids come from the metadata, so the values asked for below match the
            // records the reader describes. PrintRecord pairs them with the returned values by
            // position.
            string[] orderFields = import.First(r => r.Id == "SalesOrder").Fields.Select(f => f.Id).ToArray();
            string[] itemFields = import.First(r => r.Id == "SalesOrderItem").Fields.Select(f => f.Id).ToArray();

            var definition = new TransformDefinition { TransformId = "read" };
            definition.Options[GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT] = "SalesOrder";
            definition.Options["Option1"] = orderStatus;
            definition.Options["Option2"] = orderId;

            using (IReader reader = new PullDataInterop())
            {
                reader.Initialise(definition, false, Settings());
                Console.WriteLine($"{reader.RecordCount} SalesOrder record(s)");
                // For each order, MoveChild switches to its SalesOrderItem records and MoveParent
                // is called after the item loop, so the outer MoveNext runs at the order level
                // again.
                while (reader.MoveNext())
                {
                    PrintRecord("SalesOrder", orderFields, reader.GetValues(ref orderFields));
                    reader.MoveChild("SalesOrderItem");
                    while (reader.MoveNext())
                    {
                        PrintRecord("  SalesOrderItem", itemFields, reader.GetValues(ref itemFields));
                    }
                    reader.MoveParent();
                }
            }
        }

        /// <summary>Pushes the SalesOrder records of FILE (Records/Record/Field) through the writer.</summary>
        private static void Write(string file, string errorAction)
        {
            var definition = new TransformDefinition { TransformId = "write" };
            // The writer is given the transaction type Order, while Read uses SalesOrder.
            definition.Options[GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT] = "Order";
            var document = new XmlDocument();
            // The file must hold Records elements whose Record children carry Field elements with
            // name and value attributes, the shape that TransactionIterator and Transaction read.
            document.Load(file);
            var action = (eTransformErrorAction)Enum.Parse(typeof(eTransformErrorAction), errorAction, true);

            ITransformProcess writer = new PushDataInterop();
            // Runs with test mode off and the UPDATE operation; every callback the writer makes on
            // the audit controller is printed by ConsoleAuditController.
            writer.Initialise(definition, new TransactionIterator(document), false, action, eERPUpdateOperation.UPDATE, Settings(), new ConsoleAuditController());
            writer.Process();
        }

        private class ConsoleAuditController : ITransformAuditController
        {
            public void OnProcess(string transformId, Transaction transaction) => Print("process", transaction);
            public void OnUpdate(string transformId, Transaction transaction) => Print("update", transaction);
            public void OnInsert(string transformId, Transaction transaction) => Print("insert", transaction);
            public void OnError(string transformId, Transaction transaction, string message) => Print("error", transaction, message);

            private static void Print(string what, Transaction transaction, string message = "")
            {
                // A missing field gives null, which prints as empty brackets. TrimEnd drops the
                // trailing space left when there is no message, e.g. "update Orders Id=[42]
                // OrderStatus=[open]".
                Console.WriteLine($"{what} {transaction.TransactionId} Id=[{transaction.GetValue("Id")}] OrderStatus=[{transaction.GetValue("OrderStatus")}] {message}".TrimEnd());
            }
        }

        private static void PrintRecord(string record, string[] fields, string[] values)
        {
            // Pairs each field id with the value at the same index and leaves out null or empty
            // values: fields {Id, Note} with values {"5", ""} print "SalesOrder: Id=5". The values
            // array needs at least as many entries as fields.
            var set = fields.Select((f, i) => new { f, v = values[i] }).Where(p => !string.IsNullOrEmpty(p.v));
            Console.WriteLine($"{record}: {string.Join(", ", set.Select(p => $"{p.f}={p.v}"))}");
        }

        private static void PrintMeta(ICustomMetaExtender extender)
        {
            Console.WriteLine($"connector: {extender.PrettifiedConnectorName("en")}");
            // Reader options are listed only for an extender that also implements ICustomReader.
            if (extender is ICustomReader reader)
            {
                foreach (ReaderOption option in reader.GetReaderOptions("en"))
                {
                    Console.WriteLine($"option {option.Id}: {option.Name}");
                }
            }

            // Settings are assigned before PermittedImports is read, and ImportType is set to each
            // import's id before its records and fields are listed, the same order Read follows.
            extender.ConnectorSettings = Settings();
            foreach (SystemImport import in extender.PermittedImports)
            {
                extender.ImportType = import.Id;
                Console.WriteLine($"import {import.Id}");
                foreach (RecordAttributes record in import)
                {
                    Console.WriteLine($"  record {record.Id}");
                    foreach (FieldAttributes field in record.Fields)
                    {
                        Console.WriteLine($"    {field.Id}: {field.Description}");
                    }
                }
            }

            // The using block disposes the bitmap once its size is printed.
            using (Bitmap icon = extender.ConnectorBitmap)
            {
                Console.WriteLine($"icon: {icon.Width}x{icon.Height}");
            }
        }
    }
}
