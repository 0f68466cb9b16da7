// Stands in for SQL Server, which can't be installed here. Starts the stand-in by hand:
//   dotnet run --project stubs/SqlServer -- <port> [schema script]
using System;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
            string script = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "Forms2022_3921.sql");
            TdsServer server = new TdsServer(port, File.ReadAllText(script));
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port + " with " + Path.GetFileName(script));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
