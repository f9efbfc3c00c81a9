using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Four players, each its own process (the engine stand-in is static), against the stand-in server
/// started in-process: matchmaking, a whole hand played through the console commands, the same
/// table, hands and piles on all four before every throw, the same result at the end, the next
/// hand, and a player who leaves. No engine in this process, so no "engine" collection.
/// </summary>
public class MultiplayerTests
{
    const string End = "~fine~";        // `click ~fine~` answers "? nessun ...": the end of a reply

    /// <summary>A player process driven through its standard input and output.</summary>
    sealed class Player
    {
        public Process proc;
        public string name, dir;
        public int seat = -1;
        public string[] screen = new string[0];
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public Player(string dll, string dir, int seed, int port)
        {
            this.dir = dir;
            ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (string a in new[] { dll, "--fast", "--data", dir, "--seed", seed.ToString() })
                info.ArgumentList.Add(a);
            info.Environment["GAMESPARKS_SERVER"] = "127.0.0.1:" + port;
            proc = Process.Start(info);
            proc.OutputDataReceived += (s, e) => lines.Add(e.Data ?? End + " (uscito)");
            proc.ErrorDataReceived += (s, e) => { };
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
        }

        public void send(params string[] commands)
        {
            foreach (string c in commands)
                proc.StandardInput.WriteLine(c);
            proc.StandardInput.Flush();
        }

        /// <summary>Runs some frames, then reads the screen.</summary>
        public string[] show(string wait = "wait 0.05")
        {
            send(wait, "show", "click " + End);
            List<string> got = new List<string>();
            string line;
            while (lines.TryTake(out line, 20000) && !line.Contains(End))
                got.Add(line);
            Assert.True(line != null && !line.Contains("uscito"), "player " + name + " does not answer");
            return screen = got.ToArray();
        }

        public string get(string key)
        {
            return screen.FirstOrDefault(l => l.StartsWith(key + ": "))?.Substring(key.Length + 2);
        }
    }

    /// <summary>Cards in a holder's line: face-up names plus "N coperte".</summary>
    static int count(string holder)
    {
        return holder == null || holder == "vuoto" ? 0
            : holder.Split(", ").Sum(c => c.EndsWith(" coperte") ? int.Parse(c.Split(' ')[0]) : 1);
    }

    /// <summary>Polls all the players (so their frames run) until the condition has held for each.</summary>
    static void until(IEnumerable<Player> players, Func<Player, bool> done, string what, double seconds = 30)
    {
        Stopwatch clock = Stopwatch.StartNew();
        HashSet<Player> left = new HashSet<Player>(players);
        Player[] all = left.ToArray();
        while (left.Count > 0)
        {
            Player late = left.First();
            if (clock.Elapsed.TotalSeconds > seconds)
                throw new Xunit.Sdk.XunitException("timed out waiting for " + what + "; player " + late.name
                                                  + " shows:\n" + string.Join("\n", late.screen));
            foreach (Player p in all)
                if (p.show() != null && left.Contains(p) && done(p))
                    left.Remove(p);
        }
    }

    [Fact]
    public void fourProcessesPlayAHandAlike()
    {
        string dll = Path.Combine(AppContext.BaseDirectory, "Player.dll");
        Assert.True(File.Exists(dll) && File.Exists(Path.ChangeExtension(dll, ".runtimeconfig.json")), dll);
        string root = Path.Combine(Path.GetTempPath(), "scopa-mp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        string accounts = Path.Combine(root, "accounts.json");
        File.WriteAllText(accounts, "[{\"userName\":\"mario\",\"password\":\"mario123\",\"email\":\"mario@example.com\"}]");
        Server server = ServerProgram.start(0, accounts, 60);
        server.log = line => { };
        Player[] players = new Player[4];
        try
        {
            for (int i = 0; i < 4; i++)
                players[i] = new Player(dll, Path.Combine(root, "p" + i), 31 + i, server.port);

            // Signed in as guests ("User:\nxxxxxx (Ospite)"), then they join match11 one by one.
            until(players, p => p.get("Utente")?.EndsWith(" (Ospite)") == true, "guest sign-in");
            foreach (Player p in players)
                p.name = p.get("Utente").Split(' ')[2];
            string[][] seen = new string[4][];
            for (int i = 0; i < 4; i++)
            {
                // The first has chosen the ace rule in the menu; online the rules are classic.
                if (i == 0)
                    players[i].send("click AssoPigliaTutto");
                players[i].send("click Multiplayer", "click Online11");
                until(new[] { players[i] }, p => p.get("MatchmakingTitolo") != null, "matchmaking panel");
            }
            // Before scene 2 loads, each panel lists the four names from its own seat on.
            until(players, p =>
            {
                if (p.get("Giocatore4") != null && p.screen[0].StartsWith("== scena 0"))
                    seen[Array.IndexOf(players, p)] = Enumerable.Range(1, 4).Select(k => p.get("Giocatore" + k)).ToArray();
                return p.screen[0].StartsWith("== scena 2");
            }, "scene 2");

            // Dealt: the own hand is the one shown face up.
            until(players, p =>
            {
                for (int s = 0; s < 4; s++)
                    if (count(p.get("Hand" + s)) == 10 && !p.get("Hand" + s).Contains("coperte"))
                        p.seat = s;
                return p.seat >= 0;
            }, "own hand dealt");
            Assert.Equal(new[] { 0, 1, 2, 3 }, players.Select(p => p.seat).OrderBy(s => s));
            string[] bySeat = players.OrderBy(p => p.seat).Select(p => p.name).ToArray();
            for (int i = 0; i < 4; i++)
                Assert.Equal(Enumerable.Range(0, 4).Select(j => bySeat[(players[i].seat + j) % 4]), seen[i]);

            // 40 throws. Before each, all four are in the same turn with the same cards: hands and
            // piles counted per seat, the table by name. A capture choice (SelectTrick) shows to
            // the thrower alone, who takes Presa0 (here not the highest-scoring one); the others follow.
            Player thrower = null;
            int choices = 0;
            for (int k = 0; k < 40; k++)
            {
                string[] state = new string[4];
                until(players, p =>
                {
                    if (p.screen.Any(l => l.StartsWith("[Presa0]")))
                    {
                        Assert.Same(thrower, p);
                        p.send("click Presa0");
                        choices++;
                    }
                    string turn = p.screen.FirstOrDefault(l => l.StartsWith("Turno") && l.EndsWith(": turno"));
                    string table = p.get("Table");
                    if (turn == null || table.Contains("coperte") || p.get("SubmittedScore") != "vuoto"
                        || Enumerable.Range(0, 4).Sum(s => count(p.get("Hand" + s))) != 40 - k)
                        return false;
                    state[Array.IndexOf(players, p)] = turn + "; hands " + string.Join(" ", Enumerable.Range(0, 4).Select(s => count(p.get("Hand" + s))))
                        + "; piles " + string.Join(" ", Enumerable.Range(0, 4).Select(s => count(p.get("Score" + s))))
                        + "; table " + string.Join(", ", table.Split(", ").OrderBy(c => c));
                    return true;
                }, "turn " + k);
                Assert.All(state, s => Assert.Equal(state[0], s));

                thrower = players.First(p => state[0].StartsWith("Turno" + p.seat));
                string own = thrower.get("Hand" + thrower.seat);
                string[] cards = own.Split(", ");
                string card = cards[cards.Length / 2];
                Stopwatch clock = Stopwatch.StartNew();
                while (thrower.get("Hand" + thrower.seat) == own)
                {
                    Assert.True(clock.Elapsed.TotalSeconds < 10, "throw of " + card + " by " + thrower.name);
                    thrower.send("click " + card);
                    foreach (Player p in players)
                        p.show();
                }
                Assert.Equal(count(own) - 1, count(thrower.get("Hand" + thrower.seat)));
            }
            Assert.True(choices > 0, "no capture choice in this hand");

            // The result: team 1 (seats 0 and 2) is "Tu" for players 0 and 2, "Avversario" for 1, 3.
            until(players, p => p.get("PartitaTu") != null && p.screen.Any(l => l.StartsWith("[Continua] ")), "finish canvas");
            string[] rows = { "Scope", "Carte", "Primiera", "Settebello", "Denari", "Totale", "Partita" };
            string[] results = players.Select(p =>
            {
                bool team1 = p.seat % 2 == 0;
                return string.Join("; ", rows.Select(r => r + " " + p.get(r + (team1 ? "Tu" : "Avversario")) + "-" + p.get(r + (team1 ? "Avversario" : "Tu"))))
                    + "; piles " + count(p.get("FinishScore1")) + "-" + count(p.get("FinishScore2"));
            }).ToArray();
            Assert.All(results, r => Assert.Equal(results[0], r));
            string[] carte = results[0].Split("; ")[1].Split(' ')[1].Split('-');
            Assert.EndsWith("; piles " + carte[0] + "-" + carte[1], results[0]);
            Assert.Equal(40, int.Parse(carte[0]) + int.Parse(carte[1]));

            // The next hand: who pressed Continua waits for the others; then cards are dealt again.
            players[0].send("click Continua");
            players[1].send("click Continua");
            until(players.Take(2), p => p.get("StatoOnline") == "In attesa degli altri giocatori...", "waiting text");
            players[2].send("click Continua");
            players[3].send("click Continua");
            until(players, p => Enumerable.Range(0, 4).Sum(s => count(p.get("Hand" + s))) == 40
                                && p.get("PartitaTu") == null && p.get("StatoOnline") == null, "next hand dealt", 20);

            // One leaves: the others are told, in a popup during a hand.
            players[3].send("quit");
            Assert.True(players[3].proc.WaitForExit(10000), "quit");
            string gone = players[3].name + " si è disconnesso.";
            until(players.Take(3), p => p.get("PopupTesto") == gone || p.get("StatoOnline") == gone, "disconnection notice");
        }
        finally
        {
            foreach (Player p in players)
                if (p != null && !p.proc.HasExited)
                    p.proc.Kill(true);
            server.stop();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
