// The stand-in of the game's server (not the real one): the console program. Options:
//   --http-port N   the HTTP API's port (default 9010, MainSettings.HTTP_PORT); 127.0.0.1 only.
//   --pvp-port N    the realtime (Photon stand-in) port (default 5055, MainSettings.PVP_PORT).
// Runs until Ctrl+C (SIGINT) or until it is killed; it never reads stdin, so it can run in the
// background.
using System;
using System.Threading;

namespace StandIn.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpPort = 9010;
            int pvpPort = 5055;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--http-port" && i + 1 < args.Length && int.TryParse(args[i + 1], out httpPort)) i++;
                else if (args[i] == "--pvp-port" && i + 1 < args.Length && int.TryParse(args[i + 1], out pvpPort)) i++;
                else
                {
                    Console.Error.WriteLine("usage: Server [--http-port N] [--pvp-port N]");
                    return 2;
                }
            }

            GameServer server = new GameServer();
            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (server.Start(httpPort, pvpPort))
            {
                Console.WriteLine("stand-in server: HTTP on http://127.0.0.1:" + httpPort + "/lb/nardi/, realtime on 127.0.0.1:" + server.PvpPort + " (Ctrl+C stops)");
                stop.Wait();
            }
            Console.WriteLine("stopped");
            return 0;
        }
    }
}
