// Start program of the game's web server stand-in: serves on 127.0.0.1 until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string p = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            var server = new Server(string.IsNullOrEmpty(p) ? 8080 : int.Parse(p));
            server.Start();
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
