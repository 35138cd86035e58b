// Stand-in for SQL Server: the console program. Listens on 127.0.0.1 for the SqlClient of Mono
// and keeps each database as a SQLite file in the data directory.
//   mono SqlServer.exe [--port 1433] [--user sa] [--password pw] [--data dir] [--seed script.sql --db name]...
// --port 0 takes a free port (the line printed when listening names it); --seed runs a GO-separated script into
// the database (created when missing) before listening. SQLSTANDIN_TRACE=1 prints each SQLite statement to stderr.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

namespace SqlServerStandIn
{
    static class Program
    {
        public static string User = "sa";
        public static string Password = "";
        public static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSTANDIN_TRACE") == "1";

        static int Main(string[] args)
        {
            int port = 1433;
            string data = "data";
            var seeds = new List<KeyValuePair<string, string>>();
            string seed = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--port": port = int.Parse(v); break;
                    case "--user": User = v; break;
                    case "--password": Password = v; break;
                    case "--data": data = v; break;
                    case "--seed": seed = v; break;
                    case "--db":
                        if (seed == null) goto default;
                        seeds.Add(new KeyValuePair<string, string>(seed, v));
                        seed = null;
                        break;
                    default:
                        Console.Error.WriteLine("usage: SqlServer.exe [--port 1433] [--user sa] [--password pw] [--data dir] [--seed script.sql --db name]...");
                        return 2;
                }
            }
            Directory.CreateDirectory(data);
            Catalog.DataDir = Path.GetFullPath(data);
            Functions.Register();
            if (Catalog.PathOf("master") == null) Catalog.Create("master");
            foreach (KeyValuePair<string, string> s in seeds)
            {
                if (Catalog.PathOf(s.Value) == null) Catalog.Create(s.Value);
                var output = new List<string>();
                bool ok = Osql.RunScript(s.Key, s.Value, User, output);
                foreach (string line in output) if (!ok) Console.Error.WriteLine(line);
                Console.WriteLine("seed " + s.Key + " -> " + s.Value + (ok ? ": ok" : ": errors"));
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var accept = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        c.NoDelay = true;
                        new Thread(new Connection(c).Run) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true };
            accept.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + ", data in " + Catalog.DataDir);
            Console.Out.Flush();
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) });
            listener.Stop();
            Console.WriteLine("SQL Server stand-in stopped");
            return 0;
        }
    }
}
