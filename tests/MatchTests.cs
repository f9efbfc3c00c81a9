using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The menu and the match against the computer, through the scenes as the player builds them.
/// </summary>
[Collection("engine")]
public class MatchTests
{
    /// <summary>
    /// Sums the Card components on each named holder and all its descendants. After a deal this
    /// shows the table, deck and finish piles are empty; at the end of a hand it shows the two
    /// finish piles hold all 40 cards.
    /// </summary>
    static int cardsIn(params string[] holders)
    {
        return holders.Sum(h => GameObject.Find(h).GetComponentsInChildren<Card>().Length);
    }

    /// <summary>
    /// The text of the first Text found on the button or under it; for the capture buttons it lists
    /// card names joined by " + ".
    /// </summary>
    static string label(string button)
    {
        return GameObject.Find(button).GetComponentInChildren<UnityEngine.UI.Text>().text;
    }

    /// <summary>
    /// Blocks until the deal reaches the turn state. Four hands of ten account for all 40 cards, so
    /// every other holder checked must be empty.
    /// </summary>
    static void assertDealt(DealerSingle2vs2 d)
    {
        Play.until(() => d.gameState == GameState.turn, "deal");
        Assert.All(d.hand, h => Assert.Equal(10, h.cards.Count));
        Assert.Equal(0, cardsIn("Table", "Deck", "FinishScore1", "FinishScore2"));
    }

    [Fact]
    public void menuWithoutServerPicksModeAndTarget()
    {
        Play.start(1);
        // With no server available, the user label stays at "Logging..." and the three online
        // buttons stay disabled.
        Assert.False(GameSparks.Core.GS.Available);
        Assert.Equal("Logging...", Online.text("Utente"));
        Assert.False(Online.interactable("Multiplayer") || Online.interactable("Login") || Online.interactable("Classifica"));

        // Per the asserts that follow, AssoPigliaTutto sets GameMode.mode to 1, Gioca21 sets a win
        // score of 21, and the pair loads scene 1.
        Online.run("click AssoPigliaTutto", "click Gioca21", "wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, GameMode.mode);
        Assert.Equal(21, Play.dealer.winScore);

        // Mode 1: an ace thrown on a non-empty table takes it all, and makes no scopa.
        DealerSingle2vs2 d = Play.dealer;
        int aces = 0;
        // The watcher acts only at an evaluation step where the last table card is the ace and at
        // least one other card lies with it. It stores the scopa total and whether all hands are
        // empty, waits in a nested Play.until for the capture to clear the table, then requires
        // the scopa total unchanged. An ace among the last cards of the deal is not counted, so
        // the outer wait ends at the first counted ace or at the finish, and the assert below
        // demands exactly one.
        Play.until(() => aces > 0 || d.gameState == GameState.finish, "ace", () =>
        {
            if (d.gameState != GameState.evaluating || d.table.cards.Count < 2 || d.table.cards.Last().value != 0)
                return;
            int scope = d.score.Sum(s => s.scopa);
            bool lastCards = d.hand.Sum(h => h.cards.Count) == 0;
            Play.until(() => d.gameState != GameState.evaluating && Play.dealer.table.cards.Count == 0, "capture");
            Assert.Equal(scope, d.score.Sum(s => s.scopa));
            aces += lastCards ? 0 : 1;
        });
        Assert.Equal(1, aces);
    }

    [Fact]
    public void wholeMatchToItsEnd()
    {
        // A 16:10 screen: the camera is letterboxed to 16:9 and clicks still hit their card.
        Play.start(3, screenHeight: 1200);
        // A 16:10 screen showing 16:9 keeps (9/16)/(10/16) = 0.9 of its height, leaving (1 - 0.9)
        // / 2 = 0.05 as a bar below and above.
        Assert.Equal(0.9f, Camera.main.rect.height, 3);
        Assert.Equal(0.05f, Camera.main.rect.y, 3);
        Online.run("click Classica", "click Gioca11", "wait 0.1");
        DealerSingle2vs2 d = Play.dealer;
        // The camera position before any shake; the watcher flags a shake whenever the main camera
        // is anywhere else.
        Vector3 rest = Camera.main.transform.position;
        assertDealt(d);

        bool scopa = false, shaken = false, settebello = false, scaledCapture = false;
        int hands = 0;
        // Run on every step of each Play.until below. It latches the Scopa and Settebello
        // announcements, a camera shake and a capture shown scaled up, and fails at once if any
        // card still in a hand is scaled.
        System.Action watch = () =>
        {
            string announced = Play.active("Annuncio") ? Online.text("Annuncio") : "";
            scopa |= announced == "Scopa!!!";
            settebello |= announced == "Settebello!!!";
            shaken |= Camera.main.transform.position != rest;
            // Cards stay at cardScale, but those being captured.
            Assert.All(d.hand.SelectMany(h => h.cards), c => Assert.Equal(Vector3.one, c.transform.localScale));
            scaledCapture |= d.submittedScore.GetComponentsInChildren<Card>().Any(c => c.transform.localScale.x > 1.01f);
        };
        // One pass per hand: wait for the finish canvas, check the score table against
        // GUtils.evaluateGame, then stop at the end of the match or go on to the next deal.
        while (true)
        {
            Play.until(() => Play.active("Continua"), "finish canvas", watch);
            hands++;
            Assert.Equal(40, cardsIn("FinishScore1", "FinishScore2"));
            // Row i gives the player in column 0 and the opponent in column 1; these must match
            // the "Tu" and "Avversario" texts for names[i].
            int[][] rows = GUtils.evaluateGame(d.finishScore1, d.finishScore2);
            string[] names = { "Scope", "Carte", "Primiera", "Settebello", "Denari", "Totale" };
            for (int i = 0; i < names.Length; i++)
            {
                Assert.Equal(rows[i][0].ToString(), Online.text(names[i] + "Tu"));
                Assert.Equal(rows[i][1].ToString(), Online.text(names[i] + "Avversario"));
            }
            int tu = int.Parse(Online.text("PartitaTu")), avversario = int.Parse(Online.text("PartitaAvversario"));
            // "Nuova Partita" on Continua marks the end of the match, which needs a score of 11 or
            // more without a tie. Any other label requires that nobody has reached 11 or that the
            // scores are level.
            if (GameObject.Find("Continua").GetComponentInChildren<UnityEngine.UI.Text>().text == "Nuova Partita")
            {
                Assert.True(System.Math.Max(tu, avversario) >= 11 && tu != avversario);
                break;
            }
            Assert.True(System.Math.Max(tu, avversario) < 11 || tu == avversario);
            Online.run("wait 0.5", "click Continua");
            assertDealt(d);
        }
        Assert.True(hands >= 2);
        Assert.True(scopa && shaken, "a scopa was announced and shook the camera");
        Assert.True(settebello, "the settebello was announced");
        Assert.True(scaledCapture);
        Assert.Contains("[ads] banner shown", Play.output.ToString());

        // Nuova Partita starts another match; leaving it asks first and shows an interstitial.
        Online.run("wait 0.5", "click Continua");
        assertDealt(d);
        Assert.Equal("0", Online.text("Punti1"));
        Online.run("key escape", "wait 0.1");
        Assert.True(Play.active("PopupPanel"));
        Online.run("click PopupSi", "wait 0.1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Contains("[ads] interstitial", Play.output.ToString());
    }

    [Fact]
    public void humanChoosesAmongCaptures()
    {
        // No card is dealt to the table, so two equal cards never lie there: a choice is between
        // sums. With this seed one comes up for the human within the match.
        Play.start(34);
        Online.run("click Classica", "click Gioca11", "wait 0.1");
        DealerSingle2vs2 d = Play.dealer;
        // Presa1 shown without Presa2 means there are exactly two capture choices, Presa0 and
        // Presa1.
        Play.until(() => Play.active("Presa1"), "capture choice");
        Assert.False(Play.active("Presa2"));
        // Every table card but the last is sorted by which choice label names it, and each choice
        // must take two of them.
        Card[] table = d.table.cards.Take(d.table.cards.Count - 1).ToArray();
        Card[] chosen = table.Where(c => label("Presa1").Split(" + ").Contains(c.name)).ToArray();
        Card[] other = table.Where(c => label("Presa0").Split(" + ").Contains(c.name)).ToArray();
        Assert.Equal(2, chosen.Length);
        Assert.Equal(2, other.Length);
        Online.run("click Presa1");
        Play.until(() => d.gameState == GameState.turn && d.turn == 1, "capture");
        // Once play passes to seat 1, the chosen cards sit under the human's score pile, score[0],
        // and the others are still on the table.
        Assert.All(chosen, c => Assert.Equal(d.score[0].transform, c.transform.parent));
        Assert.All(other, c => Assert.Equal(d.table.transform, c.transform.parent));
    }

    [Fact]
    public void leavingAsksAndPopupsPause()
    {
        Play.start(2);
        Online.run("click Classica", "click Gioca11", "wait 0.1");
        DealerSingle2vs2 d = Play.dealer;
        // Waits for a computer seat to be on turn and records its hand size, to show later that
        // nothing is played while paused.
        Play.until(() => d.gameState == GameState.turn && d.turn != 0, "computer's turn");
        int held = d.hand[d.turn].cards.Count;

        // Three seconds with the leave popup open must keep the dealer paused and the computer's
        // hand unchanged.
        Online.run("key escape", "wait 3");
        Assert.True(Play.active("PopupPanel"));
        Assert.True(d.pause);
        Assert.Equal(held, d.hand[d.turn].cards.Count);
        Online.run("click PopupNo", "wait 0.1");
        Assert.False(Play.active("PopupPanel"));

        Online.run("click Impostazioni", "wait 3");
        Assert.True(d.pause);
        Assert.Equal(held, d.hand[d.turn].cards.Count);
        Online.run("click ChiudiImpostazioni", "wait 3");
        // The three computer seats start a hand with 30 cards between them, so fewer than 30 shows
        // that play resumed once the settings closed.
        Assert.True(d.hand[1].cards.Count + d.hand[2].cards.Count + d.hand[3].cards.Count < 30);

        Online.run("key escape", "wait 0.1", "click PopupSi", "wait 0.1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void settingsSwitchAndAreSaved()
    {
        Play.start(1);
        Online.run("click Impostazioni", "wait 0.1");
        Assert.Equal("Napoletane", Online.text("MazzoNome"));
        // Together these fix the deck cycle Trevisane, Napoletane, Milanesi: one step back from
        // Napoletane, then two forward.
        Online.run("click MazzoPrec", "wait 0.1");
        Assert.Equal("Trevisane", Online.text("MazzoNome"));
        Online.run("click MazzoSucc", "click MazzoSucc", "wait 0.1");
        Assert.Equal("Milanesi", Online.text("MazzoNome"));
        string background = Online.text("SfondoNome");
        Online.run("click SfondoSucc", "wait 0.1");
        Assert.NotEqual(background, Online.text("SfondoNome"));

        // With music and effects off, the music source is muted and PlaySingle writes no "[audio]"
        // line. Turning effects back on lets cardSlide be logged.
        Online.run("click Musica", "click Effetti", "wait 0.1");
        Assert.Equal(0, AudioManager.instance.musicSource.volume);
        AudioManager.instance.PlaySingle(AudioManager.instance.cardSlide);
        Assert.DoesNotContain("[audio]", Play.output.ToString());
        Online.run("click Effetti", "wait 0.1");
        AudioManager.instance.PlaySingle(AudioManager.instance.cardSlide);
        Assert.Contains("[audio] cardSlide", Play.output.ToString());

        Online.run("click ChiudiImpostazioni", "wait 0.1");
        // Closing the settings writes settings.gd in this folder; the second Play.start, given the
        // same folder, reads the choices back.
        string dataDir = Application.persistentDataPath;
        Assert.Contains("\"musicOnOff\":false", File.ReadAllText(Path.Combine(dataDir, "settings.gd")));

        // The next start loads them.
        Play.start(1, dataDir);
        Settings settings = Object.FindObjectOfType<Settings>();
        Assert.False(settings.musicOnOff);
        Assert.True(settings.effectsOnOff);
        Assert.Equal(1, settings.cardType);
        Assert.Equal("Milanesi", CardsSource.instance.cardsName);
    }

    [Fact]
    public void ratingPopupCountsMatchesAndCanBeRefused()
    {
        Play.start(4);
        string dataDir = Application.persistentDataPath;
        // Plays and leaves up to six matches and returns the number of the first after which the
        // Vota popup shows, or 0 if it never does.
        System.Func<int> matchesUntilPopup = () =>
        {
            for (int i = 1; i <= 6; i++)
            {
                Play.startAndLeaveMatch();
                if (Play.active("Vota"))
                    return i;
            }
            return 0;
        };
        int n = matchesUntilPopup();
        Assert.InRange(n, 3, 5);
        Online.run("click Dopo", "wait 0.1");
        Assert.False(Play.active("Vota"));
        // Refusing with Dopo resets RateMyApp's counter to 0, so the popup again needs three to
        // five matches.
        Assert.Equal(0, RateMyApp.instance.counter);

        Assert.InRange(matchesUntilPopup(), 3, 5);
        Online.run("click Vota", "wait 0.1");
        Assert.False(Play.active("Vota"));
        Assert.Contains("[url] https://play.google.com/store/apps/details?id=", Play.output.ToString());

        Assert.InRange(matchesUntilPopup(), 3, 5);
        Online.run("click Mai", "wait 0.1");
        Assert.False(Play.active("Vota"));

        // Never again, also after a restart.
        Play.start(4, dataDir);
        Assert.Equal(0, matchesUntilPopup());
    }
}
