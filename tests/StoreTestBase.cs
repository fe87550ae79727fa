using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using OroStore;
using Realisable.Data.Transform;
using Realisable.JobDefinition;
using Realisable.Resources;
using Realisable.Utils.DTO;
using Xunit;

// The store stand-in is reached through the process-wide proxy setting, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObviNo.Connectors45.OroCommerce.Tests
{
    /// <summary>Starts a fresh store stand-in for each test and points the client's relay at it.</summary>
    public abstract class StoreTestBase : IDisposable
    {
        private readonly StoreServer _store;

        protected StoreTestBase()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _store = new StoreServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
            _store.Start(port);
            WebRequest.DefaultWebProxy = new WebProxy($"http://127.0.0.1:{port}/");
            Connection = new SystemConnectorDTO { SystemId = "test", ConnectionString = $"http://127.0.0.1:{port}/", UserId = "admin", Password = "admin123" };
        }

        protected SystemConnectorDTO Connection { get; }

        /// <summary>Initialises the reader as the host does, with Option1 and Option2.</summary>
        protected PullDataInterop Open(string orderStatus, string orderId)
        {
            var definition = new TransformDefinition { TransformId = "read" };
            definition.Options[GlobalResources.SYS_CONNECT_TRAN_TYPE_OPT] = "SalesOrder";
            definition.Options["Option1"] = orderStatus;
            definition.Options["Option2"] = orderId;
            var reader = new PullDataInterop();
            reader.Initialise(definition, false, Connection);
            return reader;
        }

        protected static string[] Values(IReader reader, params string[] fields)
        {
            return reader.GetValues(ref fields);
        }

        public void Dispose()
        {
            _store.Dispose();
        }
    }
}
