// The host's part: what the Unity player does. Starts at the menu (scene 0), runs frames at
// 60 a second and takes commands, one a line, from standard input between frames.
//   dotnet run --project player -- [--fast] [--data DIR] [--seed N]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        bool fast = false;
        string data = Path.Combine(Directory.GetCurrentDirectory(), "playerdata");
        int? seed = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--fast":
                    fast = true;
                    break;
                case "--data" when i + 1 < args.Length:
                    data = Path.GetFullPath(args[++i]);
                    break;
                case "--seed" when i + 1 < args.Length && int.TryParse(args[i + 1], out int n):
                    seed = n;
                    i++;
                    break;
                default:
                    Console.Error.WriteLine("uso: Player [--fast] [--data CARTELLA] [--seed N]");
                    return 2;
            }
        }

        // Standard input is read on its own thread; null marks its end.
        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                commands.Add(line);
            commands.Add(null);
        });
        reader.IsBackground = true;
        reader.Start();

        // Without --fast every frame keeps to the wall clock. With --fast, wait runs its frames at
        // once, and while no command is pending a frame runs every 1/60 s of waiting, so a piped
        // script is not overtaken by free-running frames.
        Shell.realTime = !fast;
        Shell.start(data, seed);
        while (true)
        {
            string line;
            bool got = fast
                ? commands.TryTake(out line, TimeSpan.FromSeconds(Shell.frameTime))
                : commands.TryTake(out line);
            if (!got)
            {
                Shell.frame();
                continue;
            }
            if (line == null)
                break;
            string output;
            bool quit;
            try
            {
                output = Shell.execute(line, out quit);
            }
            catch (Exception e)
            {
                output = "? " + e.GetType().Name + ": " + e.Message;
                quit = false;
            }
            if (output != "")
                Console.Write(output.EndsWith("\n") ? output : output + "\n");
            if (quit)
                break;
        }
        // Network threads of the client stand-in must not keep the process alive.
        Console.Out.Flush();
        Environment.Exit(0);
        return 0;
    }
}
