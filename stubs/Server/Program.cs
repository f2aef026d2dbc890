// Stand-in for the game's server (the real server is not available): serves the game's API
// in memory on 127.0.0.1. Usage: FillwordsServer <port>  (0 picks a free port).

using System;
using System.Globalization;
using System.Threading;

namespace FillwordsServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1
                || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port)
                || port > 65535)
            {
                Console.Error.WriteLine("usage: FillwordsServer <port>   (0 picks a free port)");
                return 2;
            }

            // Runs until Ctrl+C or until the process is told to end.
            var done = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => done.Set();

            using (var server = new GameServer(port))
            {
                server.Start();
                Console.WriteLine(server.BaseUri);

                done.Wait();
            }
            return 0;
        }
    }
}
