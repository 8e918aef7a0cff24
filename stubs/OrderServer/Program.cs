// Stand-in for the order server: console entry of the OrderServer stub (see Server.cs).
// Usage: OrderServer <port> [database file]
// Serves http://127.0.0.1:<port>/ishop/ until Enter is pressed or the process is killed.
using System;
using System.IO;
using System.Threading;

namespace OrderServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: OrderServer <port> [database file]");
                return 2;
            }
            string db = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "orderserver.db");
            var server = new Server(db) { Log = Console.Out };
            server.Start(port);
            Console.WriteLine("OrderServer on http://127.0.0.1:" + port + "/ishop/ with " + server.DbFile + " (Enter stops)");
            // without a console (started in the background) standard input is at its end: run until killed
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            server.Stop();
            return 0;
        }
    }
}
