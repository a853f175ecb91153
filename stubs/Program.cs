// Starts the stand-ins of this machine: the tracker's web service (WebService.cs) and SQL Server
// (SqlServer.cs). Arguments: [web port (8088)] [SQL Server port (14330)] [picture folder (snapshots)]
using System;
using System.IO;
using System.Threading;

namespace stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int webPort = args.Length > 0 ? int.Parse(args[0]) : 8088;
            int sqlPort = args.Length > 1 ? int.Parse(args[1]) : 14330;
            string pictures = args.Length > 2 ? args[2] : "snapshots";
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml");
            new WebService(webPort, dataFile, pictures).Start();
            Console.WriteLine("web service: http://127.0.0.1:" + webPort + "/index.php, pictures in " + Path.GetFullPath(pictures));
            new SqlServer(sqlPort).Start();
            Console.WriteLine("SQL Server: Data Source=127.0.0.1," + sqlPort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
