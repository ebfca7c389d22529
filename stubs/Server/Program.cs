// Stand-in for the program's remote services (see README): run it, then start welmetix with
// ServiceHost pointing at it. Usage: StandInServer.exe [port]   (default 5080)
using System;

namespace StandInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new Server(port))
            {
                server.Start();
                Console.WriteLine("Stand-in server listening on " + server.BaseUrl + " (Ctrl+C to stop)");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
