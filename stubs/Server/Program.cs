// Entry point of the server stand-in: starts GameServer on the port from the command line, SERVER_PORT or 5000.
using System;
using System.Threading;

namespace Server
{
    /// <summary>
    /// Starts the game server stand-in and keeps the process alive until it is killed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5000;
            string text = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVER_PORT");
            if (!string.IsNullOrEmpty(text) && int.TryParse(text, out int parsed))
            {
                port = parsed;
            }

            GameServer server = new GameServer(port);
            server.Start();
            Console.WriteLine("Server stand-in listening on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
