// Stand-in for the game's online service (the GameSparks backend), entry point: a plain server on
// 127.0.0.1 speaking newline-delimited JSON over TCP. Options: --port N (7070),
// --accounts FILE (accounts.json beside the program), --match-timeout SECONDS (60).
using System;
using System.Globalization;
using System.IO;
using System.Threading;

public static class ServerProgram
{
    public static int Main(string[] args)
    {
        int port = 7070;
        string accounts = Path.Combine(AppContext.BaseDirectory, "accounts.json");
        double timeout = 60;
        for (int i = 0; i < args.Length; i++)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--port" when value != null:
                    port = int.Parse(value, CultureInfo.InvariantCulture); i++; break;
                case "--accounts" when value != null:
                    accounts = value; i++; break;
                case "--match-timeout" when value != null:
                    timeout = double.Parse(value, CultureInfo.InvariantCulture); i++; break;
                default:
                    Console.Error.WriteLine("usage: GameSparksServer [--port N] [--accounts FILE] [--match-timeout SECONDS]");
                    return 2;
            }
        }
        Server server = start(port, accounts, timeout);
        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
        done.Wait();
        server.stop();
        return 0;
    }

    // Starts a server (port 0: any free port, see Server.port); tests may run it in-process.
    public static Server start(int port, string accountsFile, double matchTimeout)
    {
        var server = new Server(accountsFile, matchTimeout);
        server.listen(port);
        return server;
    }
}
