// Stand-in for the OroCommerce store: OroStore.exe PORT [DATAFILE] serves DATAFILE (data.json beside
// this program when none is given) until it is stopped.
using System;
using System.IO;
using System.Threading;

namespace OroStore
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: OroStore.exe PORT [DATAFILE]");
                return 2;
            }
            string dataPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            var server = new StoreServer(dataPath);
            server.Start(port);
            Console.WriteLine($"OroStore stand-in on port {port}, data from {dataPath}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
