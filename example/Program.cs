// The host's part: creates the connector's classes and drives them as the integration host does,
// printing what comes back. The connection settings come from ORO_CONNECTION_STRING, ORO_USER and
// ORO_PASSWORD.
using System;
using System.Drawing;
using Realisable.Connectors;
using Realisable.Utils.DTO;

namespace ObviNo.Connectors45.OroCommerce.Example
{
    public static class Program
    {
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
                    default:
                        Console.Error.WriteLine("usage: Example.exe pull-meta|push-meta");
                        return 2;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"error: {ex}");
                return 1;
            }
        }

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

        private static void PrintMeta(ICustomMetaExtender extender)
        {
            Console.WriteLine($"connector: {extender.PrettifiedConnectorName("en")}");
            if (extender is ICustomReader reader)
            {
                foreach (ReaderOption option in reader.GetReaderOptions("en"))
                {
                    Console.WriteLine($"option {option.Id}: {option.Name}");
                }
            }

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

            using (Bitmap icon = extender.ConnectorBitmap)
            {
                Console.WriteLine($"icon: {icon.Width}x{icon.Height}");
            }
        }
    }
}
