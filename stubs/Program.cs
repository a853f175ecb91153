// Starts the stand-ins of this machine: the tracker's web service (WebService.cs).
// Arguments: [web port (8088)] [picture folder (snapshots)]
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
            string pictures = args.Length > 1 ? args[1] : "snapshots";
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml");
            new WebService(webPort, dataFile, pictures).Start();
            Console.WriteLine("web service: http://127.0.0.1:" + webPort + "/index.php, pictures in " + Path.GetFullPath(pictures));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
