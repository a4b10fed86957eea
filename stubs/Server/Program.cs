// Stand-in for the game's cloud servers (sign-in, configuration, logbook, packages, NOTAMs, sessions, weather) and its live server, answering on loopback.
using System;
using System.IO;
using System.Threading;

namespace InfiniteRunway.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            // The users are kept in the user's local application data, so a sign-in outlives a restart of the server.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InfiniteRunway.Server");
            Directory.CreateDirectory(folder);
            var server = new CloudServer(port, Path.Combine(folder, "Users.json"));
            server.Start();
            var live = new LiveServer(10100) { Logbook = server };
            server.Live = live;
            live.Start();
            Console.WriteLine("Listening on " + server.Address + " and the live server on UDP port " + live.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
