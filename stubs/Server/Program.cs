// Stand-in for the game's cloud servers (sign-in, configuration, logbook, packages, NOTAMs), answering on loopback.
using System;
using System.Threading;

namespace InfiniteRunway.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var server = new CloudServer(port);
            server.Start();
            Console.WriteLine("Listening on " + server.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
