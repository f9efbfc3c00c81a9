using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Test helper: the stand-in server on a loopback port of its own, the player's scenes started
/// in-process against it, and waits that run frames while the network answers.
/// </summary>
class Online : IDisposable
{
    public Server server;
    public string dataDir;
    public ConcurrentQueue<string> serverLog = new ConcurrentQueue<string>();
    string accounts;

    public Online(double matchTimeout = 60)
    {
        accounts = Path.GetTempFileName();
        File.WriteAllText(accounts, "[{\"userName\":\"mario\",\"password\":\"mario123\",\"email\":\"mario@example.com\"}," +
                                    "{\"userName\":\"lucia\",\"password\":\"lucia123\",\"email\":\"lucia@example.com\"}]");
        server = ServerProgram.start(0, accounts, matchTimeout);
        server.log = serverLog.Enqueue;
        Environment.SetEnvironmentVariable("GAMESPARKS_SERVER", "127.0.0.1:" + server.port);
        World.reset();
        dataDir = Application.persistentDataPath;
        start();
    }

    /// <summary>Starts the player at the menu (again, on the same data folder).</summary>
    public void start()
    {
        GS.Disconnect();
        Host.reset();
        Shell.start(dataDir, 1);
        Shell.frame();
    }

    public void Dispose()
    {
        GS.Disconnect();
        server.stop();
        Environment.SetEnvironmentVariable("GAMESPARKS_SERVER", null);
        File.Delete(accounts);
    }

    /// <summary>Runs frames until the condition holds; fails after some seconds of real time.</summary>
    public static void waitFor(Func<bool> condition, string what, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                throw new Xunit.Sdk.XunitException("timed out waiting for " + what + "\n" + Shell.show());
            Shell.frame();
            Thread.Sleep(2);
        }
    }

    public static string text(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
            return null;
        Text t = go.GetComponent<Text>();
        return t != null ? t.text : go.GetComponent<TextMeshProUGUI>().text;
    }

    public static bool interactable(string name)
    {
        return GameObject.Find(name).GetComponent<Button>().interactable;
    }

    public static void run(params string[] commands)
    {
        foreach (string c in commands)
            Xunit.Assert.Equal("", Shell.execute(c, out _));
    }

    /// <summary>A second player that speaks the server's protocol directly: a guest who joins a queue.</summary>
    public TcpClient rawGuestJoins(string shortCode)
    {
        TcpClient tcp = new TcpClient("127.0.0.1", server.port);
        StreamWriter w = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
        w.WriteLine("{\"@class\":\".DeviceAuthenticationRequest\",\"requestId\":\"1\",\"deviceId\":\"raw\"}");
        w.WriteLine("{\"@class\":\".MatchmakingRequest\",\"requestId\":\"2\",\"matchShortCode\":\"" + shortCode + "\",\"skill\":0}");
        return tcp;
    }
}
