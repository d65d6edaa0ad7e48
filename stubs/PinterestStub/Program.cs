/*
 * Starts the Pinterest API stand-in (see Server.cs) from the command line:
 *   PinterestStub.exe <port> <seed.json>
 * and serves until the process is stopped.
 */
using System;
using System.IO;
using System.Threading;

namespace PinterestStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: PinterestStub.exe <port> <seed.json>");
                return 2;
            }
            new Server(File.ReadAllText(args[1])).Start(port);
            Console.WriteLine("Pinterest stand-in at http://127.0.0.1:" + port + "/v5/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
