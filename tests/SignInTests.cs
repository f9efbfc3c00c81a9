using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Sign-in, account login, password restore and matchmaking, through the menu as the player
/// builds it, against the stand-in server.
/// </summary>
[Collection("engine")]
public class SignInTests
{
    [Fact]
    public void guestSignInAtStart()
    {
        using (Online online = new Online())
        {
            Online.waitFor(() => GameSparksManager.instance.auth, "guest login");
            Online.waitFor(() => Online.text("Utente").EndsWith("(Ospite)"), "guest name shown");
            // Six lowercase hex digits after a line break, then " (Ospite)".
            Assert.Matches(new Regex("^User:\n[0-9a-f]{6} \\(Ospite\\)$"), Online.text("Utente"));
            // The displayed guest name must be the tail of the guest's user ID.
            Assert.EndsWith(GameSparksManager.instance.ownDisplayName, GameSparksManager.instance.ownUserID);
            Assert.True(Online.interactable("Multiplayer"));
            Assert.True(Online.interactable("Login"));
            // A guest cannot open the ranking; it becomes interactable only after an account
            // login.
            Assert.False(Online.interactable("Classifica"));
        }
    }

    [Fact]
    public void accountLoginReplacesTheGuestAndIsKept()
    {
        using (Online online = new Online())
        {
            // An unreadable login.gd: the guest signs in all the same, and the login below replaces it.
            File.WriteAllText(Path.Combine(online.dataDir, "login.gd"), "non leggibile");
            // Restarts on the same data folder, so the player reads the unreadable login.gd at
            // startup.
            online.start();
            Online.waitFor(() => GameSparksManager.instance.loggedAsGuest && Online.interactable("Login"), "guest login");
            Online.run("click Login", "wait 0.5", "type Username mario", "type Password abc", "click Accedi");
            // Asserted right after the click with no wait, so the three-letter password is
            // rejected without a server round trip.
            Assert.Equal("La password deve essere lunga almeno 6 caratteri.", Online.text("LoginInfo"));

            // A wrong password leaves the guest as it was.
            Online.run("type Password wrong12", "click Accedi");
            // Waits on the server's log because a refusal leaves the screen as it was.
            Online.waitFor(() => online.serverLog.Contains("[login] mario: refused"), "refused login", 5);
            // Gives the refusal time to reach the player before checking that nothing changed.
            Online.run("wait 0.5");
            Assert.True(GameSparksManager.instance.loggedAsGuest);
            Assert.EndsWith("(Ospite)", Online.text("Utente"));

            Online.waitFor(() => Online.interactable("Login"), "login panel closed");
            Online.run("click Login", "wait 0.5", "type Username mario", "type Password mario123", "click Accedi");
            Online.waitFor(() => Online.text("Utente") == "User:\nmario", "account name shown");
            Online.waitFor(() => Online.interactable("Classifica"), "ranking enabled");
            // The saved credentials that the restart below reads.
            Assert.True(File.Exists(Path.Combine(online.dataDir, "login.gd")));

            // The next start logs in with the saved credentials.
            online.start();
            Online.waitFor(() => Online.text("Utente") == "User:\nmario", "saved login");
            Assert.False(GameSparksManager.instance.loggedAsGuest);
        }
    }

    [Fact]
    public void passwordRestoreByMailedToken()
    {
        using (Online online = new Online())
        {
            Online.waitFor(() => GameSparksManager.instance.auth && Online.interactable("Login"), "guest login");
            Online.run("click Login", "click PasswordDimenticata", "wait 0.1", "type Email nessuno@example.com", "click InviaEmail");
            Online.waitFor(() => Online.text("PasswordInfo") == "Email non trovata.", "unknown email");
            // Closing the panel clears it.
            Online.run("click ChiudiPassword", "wait 0.5", "click PasswordDimenticata", "wait 0.1");
            // The email field and the info text must both be empty after the panel is reopened.
            Assert.Equal("", GameObject.Find("Email").GetComponent<InputField>().text);
            Assert.Equal("", Online.text("PasswordInfo"));

            Online.run("type Email lucia@example.com", "click InviaEmail");
            Online.waitFor(() => Online.text("PasswordInfo") == "Token inviato. (Controlla lo spam)", "token sent");
            // The token exists only in the server's mail log; the digits after "token " in the
            // last such line are taken.
            string token = Regex.Match(online.serverLog.Last(l => l.Contains("[mail]")), "token (\\d+)").Groups[1].Value;

            Online.run("type Token " + token, "type NuovaPassword nuova12", "type ConfermaPassword nuova13", "click Reimposta");
            Assert.Equal("Password e Conferma password sono diverse.", Online.text("PasswordInfo"));
            Online.run("type NuovaPassword abc", "type ConfermaPassword abc", "click Reimposta");
            Assert.Equal("La password deve essere lunga almeno 6 caratteri.", Online.text("PasswordInfo"));
            // A leading 1 makes a different number, e.g. token 4821 becomes 14821.
            Online.run("type Token 1" + token, "type NuovaPassword nuova12", "type ConfermaPassword nuova12", "click Reimposta");
            Online.waitFor(() => Online.text("PasswordInfo") == "Token errato.", "wrong token");
            // Only the token changes; the passwords typed before stay in their fields.
            Online.run("type Token " + token + ".9", "click Reimposta");
            // Waiting for the server's log line proves the request with the decimal token was
            // sent, so the message below is its answer.
            Online.waitFor(() => online.serverLog.Any(l => l.Contains("wrong token " + token + ".9")), "token with a decimal part");
            Online.run("wait 0.2");
            Assert.Equal("Token errato.", Online.text("PasswordInfo"));
            Online.run("type Token " + token, "type NuovaPassword nuova12", "type ConfermaPassword nuova12", "click Reimposta");
            Online.waitFor(() => Online.text("PasswordInfo") == "Password modificata con successo!", "password changed");
            // A token that is not a number is wrong as well.
            Online.run("type Token abc", "type NuovaPassword nuova12", "type ConfermaPassword nuova12", "click Reimposta");
            // No wait: the message is already there when run returns.
            Assert.Equal("Token errato.", Online.text("PasswordInfo"));

            Online.run("click ChiudiPassword", "wait 0.5", "type Username lucia", "type Password nuova12", "click Accedi");
            Online.waitFor(() => Online.text("Utente") == "User:\nlucia", "login with the new password");
        }
    }

    [Fact]
    public void matchmakingCountsCancelsAndTimesOut()
    {
        // A 3-second server timeout, so the second queue ends within the 8 seconds allowed below.
        using (Online online = new Online(matchTimeout: 3))
        {
            Online.waitFor(() => GameSparksManager.instance.auth && Online.interactable("Multiplayer"), "guest login");
            string me = GameSparksManager.instance.ownDisplayName;
            Online.run("click Multiplayer", "click Online11");
            Online.waitFor(() => Online.text("GiocatoriMancanti") == "Mancano 3 giocatori...", "3 missing");
            Assert.Equal(me, Online.text("Giocatore1"));

            // A second guest in the same queue; disposing the TcpClient closes its connection
            // after the cancel.
            using (online.rawGuestJoins("match11"))
            {
                Online.waitFor(() => Online.text("GiocatoriMancanti") == "Mancano 2 giocatori...", "2 missing");
                Online.run("click Annulla");
                // Online.text returns null once the panel's object can no longer be found.
                Online.waitFor(() => Online.text("GiocatoriMancanti") == null, "panel hidden after cancel");
            }

            // Nobody else: the server's timeout hides the panel.
            Online.waitFor(() => Online.interactable("Multiplayer"), "menu back");
            // A different queue that nobody joins, so only the server's timeout can end it.
            Online.run("click Multiplayer", "click Online21");
            Online.waitFor(() => Online.text("GiocatoriMancanti") == "Mancano 3 giocatori...", "3 missing");
            Online.waitFor(() => Online.text("GiocatoriMancanti") == null, "panel hidden after the timeout", 8);
        }
    }
}
