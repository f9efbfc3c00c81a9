using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// Test helper: the player started in-process with no server, and a human at seat 0 who throws
/// the first card of Hand0 on each of its turns and takes the first capture offered.
/// </summary>
static class Play
{
    public static StringWriter output;

    /// <summary>Starts the player at the menu, with GAMESPARKS_SERVER on a closed loopback port.</summary>
    public static void start(int seed, string dataDir = null, int screenHeight = 1080)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Environment.SetEnvironmentVariable("GAMESPARKS_SERVER", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        listener.Stop();
        GS.Disconnect();
        World.reset();
        Host.screenHeight = screenHeight;
        output = new StringWriter();
        Console.SetOut(output);
        Shell.start(dataDir ?? Application.persistentDataPath, seed);
        Shell.frame();
    }

    public static DealerSingle2vs2 dealer
    {
        get { return UnityEngine.Object.FindObjectOfType<DealerSingle2vs2>(); }
    }

    /// <summary>One frame of play: the human's move when it is its turn, else a plain frame.</summary>
    public static void step()
    {
        DealerSingle2vs2 d = dealer;
        if (GameObject.Find("Presa0") != null)
            Shell.click("Presa0");
        else if (d != null && d.gameState == GameState.turn && d.turn == 0 && !d.pause && d.hand[0].cards.Count > 0)
            Shell.click(d.hand[0].cards[0].name);
        else
            Shell.frame();
    }

    /// <summary>Plays until the condition holds; each runs after every frame.</summary>
    public static void until(Func<bool> condition, string what, Action each = null, int maxFrames = 40000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
                return;
            step();
            each?.Invoke();
        }
        string errors = string.Join("\n", output.ToString().Split('\n').Where(l => l.StartsWith("ERROR")).Distinct().Take(5));
        throw new Xunit.Sdk.XunitException("no " + what + " after " + maxFrames + " frames\n" + Shell.show() + errors);
    }

    public static bool active(string name)
    {
        return GameObject.Find(name) != null;
    }

    /// <summary>Goes to a match to 11 and straight back to the menu.</summary>
    public static void startAndLeaveMatch()
    {
        Online.run("click Gioca11", "wait 0.1", "key escape", "wait 0.1", "click PopupSi", "wait 0.5");
    }
}
