// Stand-in for the game's online service (the GameSparks backend), the server proper: accounts
// from a JSON file, guest (device) users, display names, matchmaking by short code, the
// password-recovery script the game's cloud code ran, and the realtime relay of a found match.
// One TCP port on 127.0.0.1, newline-delimited JSON; a connection whose first line is
// {"@class":".RTConnect","accessToken":...} is a realtime connection, any other an API connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class Server
{
    public int port;                                         // the port listened on (useful when started with 0)
    public Action<string> log = line => Console.WriteLine(line);   // one line per notable event

    static readonly string[] shortCodes = { "match11", "match21" };
    const int matchSize = 4;

    readonly object gate = new object();                     // guards everything below
    readonly string accountsFile;
    readonly double matchTimeout;
    readonly List<Account> accounts = new List<Account>();
    /// <summary>
    /// Guest users live only in this dictionary, so a device gets a new user id once the server
    /// restarts, whereas the GameSparks backend kept device players between sessions.
    /// </summary>
    readonly Dictionary<string, User> devices = new Dictionary<string, User>();   // guest users by device id
    readonly Dictionary<long, Account> recoveryTokens = new Dictionary<long, Account>();
    readonly Dictionary<string, List<Waiting>> queues = new Dictionary<string, List<Waiting>>();
    readonly Dictionary<string, Seat> seats = new Dictionary<string, Seat>();   // by access token
    readonly List<Conn> conns = new List<Conn>();
    TcpListener listener;
    volatile bool running;

    class Account { public string userName, password, email; public User user; }
    class User { public string id, displayName; public string name => displayName ?? id; }
    class Waiting { public Conn conn; public DateTime since; }
    class Match { public string id, shortCode; public List<Seat> seats = new List<Seat>(); }
    class Seat { public Match match; public int peerId; public User user; public string token; public Conn rt; public bool seen; }

    class Conn
    {
        public TcpClient tcp;
        public StreamWriter writer;
        public User user;       // API connection: who logged in on it
        public Seat seat;       // realtime connection: its seat

        public void send(JsonObject json) => send(json.ToJsonString());

        public void send(string line)
        {
            lock (this)
            {
                try { writer.Write(line + "\n"); writer.Flush(); }
                catch { }
            }
        }

        public void close()
        {
            try { tcp.Close(); } catch { }
        }
    }

    public Server(string accountsFile, double matchTimeout)
    {
        this.accountsFile = accountsFile;
        this.matchTimeout = matchTimeout;
        foreach (string code in shortCodes)
            queues[code] = new List<Waiting>();
        if (File.Exists(accountsFile))
            foreach (JsonNode node in JsonNode.Parse(File.ReadAllText(accountsFile), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }) as JsonArray ?? new JsonArray())
                accounts.Add(new Account { userName = str(node, "userName"), password = str(node, "password"), email = str(node, "email") });
    }

    public void listen(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
        running = true;
        new Thread(acceptLoop) { IsBackground = true }.Start();
        new Thread(timeoutLoop) { IsBackground = true }.Start();
        log($"[server] listening on 127.0.0.1:{this.port}, {accounts.Count} accounts from {accountsFile}, match timeout {matchTimeout} s");
    }

    public void stop()
    {
        running = false;
        try { listener.Stop(); } catch { }
        lock (gate)
            foreach (Conn c in conns.ToList())
                c.close();
        log("[server] stopped");
    }

    void acceptLoop()
    {
        while (running)
        {
            TcpClient tcp;
            try { tcp = listener.AcceptTcpClient(); }
            catch { break; }
            new Thread(() => serve(tcp)) { IsBackground = true }.Start();
        }
    }

    void serve(TcpClient tcp)
    {
        tcp.NoDelay = true;
        var stream = tcp.GetStream();
        var conn = new Conn { tcp = tcp, writer = new StreamWriter(stream, new UTF8Encoding(false)) };
        var reader = new StreamReader(stream, new UTF8Encoding(false));
        lock (gate)
        {
            if (!running) { conn.close(); return; }
            conns.Add(conn);
        }
        try
        {
            bool first = true;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                JsonObject json;
                try { json = JsonNode.Parse(line) as JsonObject; }
                catch (JsonException) { continue; }
                if (json == null)
                    continue;
                string cls = str(json, "@class");
                if (first && cls == ".RTConnect")
                {
                    if (!rtConnect(conn, json))
                        break;
                }
                else if (conn.seat != null)
                {
                    if (cls == ".RTPacket")
                        relay(conn.seat, json);
                }
                else
                    request(conn, cls, json);
                first = false;
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        finally
        {
            lock (gate)
            {
                conns.Remove(conn);
                leaveQueues(conn);
                if (conn.seat != null)
                    rtClosed(conn);
            }
            conn.close();
        }
    }

    // ---- API requests: one response each (same requestId), then any messages it causes ----

    void request(Conn conn, string cls, JsonObject req)
    {
        var after = new List<Action>();
        lock (gate)
        {
            // Only these four request classes are served; any other, a RegistrationRequest
            // included, gets an UNKNOWN error, whereas GameSparks also created accounts through
            // RegistrationRequest. Here accounts come only from the accounts file.
            JsonObject response = cls switch
            {
                ".AuthenticationRequest" => authenticate(conn, req),
                ".DeviceAuthenticationRequest" => deviceLogin(conn, req),
                ".ChangeUserDetailsRequest" => changeUserDetails(conn, req),
                ".MatchmakingRequest" => matchmaking(conn, req, after),
                _ => error("request", "UNKNOWN"),
            };
            response["@class"] = cls != null && cls.EndsWith("Request") ? cls.Substring(0, cls.Length - 7) + "Response" : ".Response";
            response["requestId"] = req["requestId"]?.DeepClone();
            conn.send(response);
            foreach (Action a in after)
                a();
        }
    }

    JsonObject authenticate(Conn conn, JsonObject req)
    {
        if (req["scriptData"] is JsonObject script && str(script, "action") is string action)
            return runScript(action, script);
        string name = str(req, "userName"), password = str(req, "password");
        Account account = accounts.Find(a => a.userName == name);
        if (account == null || account.password != password)
        {
            log($"[login] {name}: refused");
            return error("DETAILS", "UNRECOGNISED");
        }
        account.user ??= new User { id = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("account:" + name)), 0, 12).ToLowerInvariant() };
        account.user.displayName = account.userName;
        login(conn, account.user);
        log($"[login] account {name} -> {account.user.id}");
        return new JsonObject { ["userId"] = account.user.id, ["displayName"] = account.user.displayName, ["newPlayer"] = false };
    }

    JsonObject deviceLogin(Conn conn, JsonObject req)
    {
        // A device logs in as the same guest each time; a new device makes a new user.
        string device = str(req, "deviceId") ?? "";
        bool newPlayer = !devices.TryGetValue(device, out User user);
        if (newPlayer)
            devices[device] = user = new User { id = RandomNumberGenerator.GetHexString(24, true) };
        login(conn, user);
        log($"[login] device {device} -> {(newPlayer ? "new user" : "user")} {user.id}");
        return new JsonObject { ["userId"] = user.id, ["displayName"] = user.displayName, ["newPlayer"] = newPlayer };
    }

    void login(Conn conn, User user)
    {
        if (conn.user != null && conn.user != user)
            leaveQueues(conn);
        conn.user = user;
    }

    JsonObject changeUserDetails(Conn conn, JsonObject req)
    {
        if (conn.user == null)
            return error("authentication", "NOTAUTHORIZED");
        // Only displayName is applied; other fields such as a new user name or password are not
        // read, unlike GameSparks' ChangeUserDetailsRequest, which could change those too.
        if (str(req, "displayName") is string name)
        {
            conn.user.displayName = name;
            log($"[user] {conn.user.id} display name {name}");
        }
        return new JsonObject();
    }

    // The game's cloud code for AuthenticationRequest script data: its errors say "complete" on success.
    JsonObject runScript(string action, JsonObject script)
    {
        switch (action)
        {
            case "passwordRecoveryRequest":
            {
                string email = str(script, "email");
                Account account = string.IsNullOrEmpty(email) ? null
                    : accounts.Find(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase));
                if (account == null)
                {
                    log($"[password] recovery asked for unknown email {email}");
                    return error("email", "UNRECOGNISED");
                }
                foreach (long old in recoveryTokens.Where(p => p.Value == account).Select(p => p.Key).ToList())
                    recoveryTokens.Remove(old);
                long token;
                do token = RandomNumberGenerator.GetInt32(100000, 1000000);
                while (recoveryTokens.ContainsKey(token));
                recoveryTokens[token] = account;
                log($"[mail] {account.email} token {token}");
                return error("action", "complete");
            }
            case "resetPassword":
            {
                double? token = number(script["token"]);
                string password = str(script, "password");
                if (token == null || token.Value != Math.Floor(token.Value) || !recoveryTokens.TryGetValue((long)token.Value, out Account account))
                {
                    log($"[password] reset refused: wrong token {token}");
                    return error("token", "INVALID");
                }
                if (string.IsNullOrEmpty(password))
                    return error("password", "INVALID");
                recoveryTokens.Remove((long)token.Value);
                account.password = password;
                saveAccounts();
                log($"[password] {account.userName}: password changed");
                return error("action", "complete");
            }
            default:
                return error("action", "UNKNOWN");
        }
    }

    const string header = "// Accounts of the stand-in game server (user name, password, email); password changes are saved here.\n";

    void saveAccounts()
    {
        var array = new JsonArray();
        foreach (Account a in accounts)
            array.Add(new JsonObject { ["userName"] = a.userName, ["password"] = a.password, ["email"] = a.email });
        string temp = accountsFile + ".tmp";
        File.WriteAllText(temp, header + array.ToJsonString(new JsonSerializerOptions { WriteIndented = true }) + "\n");
        File.Move(temp, accountsFile, true);
    }

    // ---- matchmaking ----

    JsonObject matchmaking(Conn conn, JsonObject req, List<Action> after)
    {
        if (conn.user == null)
            return error("authentication", "NOTAUTHORIZED");
        // Only the short code and the action are read; a skill value in the request is ignored, so
        // the first four waiting players form a match in arrival order, whereas GameSparks matched
        // players within the skill thresholds set for the match.
        string code = str(req, "matchShortCode");
        if (code == null || !queues.TryGetValue(code, out List<Waiting> queue))
            return error("matchShortCode", "NOT_FOUND");
        if (str(req, "action") == "cancel")
        {
            if (queue.RemoveAll(w => w.conn == conn) > 0)
            {
                log($"[queue] {code}: {conn.user.name} cancels ({queue.Count} waiting)");
                after.Add(() => matchUpdated(code));
            }
            return new JsonObject();
        }
        if (queue.Any(w => w.conn == conn))
            return new JsonObject();
        leaveQueues(conn);
        queue.Add(new Waiting { conn = conn, since = DateTime.UtcNow });
        log($"[queue] {code}: {conn.user.name} joins ({queue.Count} waiting)");
        after.Add(() => { if (queue.Count >= matchSize) makeMatch(code); else matchUpdated(code); });
        return new JsonObject();
    }

    void leaveQueues(Conn conn)
    {
        foreach (var pair in queues)
            if (pair.Value.RemoveAll(w => w.conn == conn) > 0)
            {
                log($"[queue] {pair.Key}: {conn.user?.name} leaves ({pair.Value.Count} waiting)");
                matchUpdated(pair.Key);
            }
    }

    void matchUpdated(string code)
    {
        List<Waiting> queue = queues[code];
        var participants = new JsonArray();
        for (int i = 0; i < queue.Count; i++)
            participants.Add(participant(queue[i].conn.user, i + 1));
        string line = new JsonObject { ["@class"] = ".MatchUpdatedMessage", ["matchShortCode"] = code, ["participants"] = participants }.ToJsonString();
        foreach (Waiting w in queue)
            w.conn.send(line);
    }

    void makeMatch(string code)
    {
        List<Waiting> queue = queues[code];
        var match = new Match { id = RandomNumberGenerator.GetHexString(24, true), shortCode = code };
        foreach (Waiting w in queue.Take(matchSize))
        {
            var seat = new Seat { match = match, peerId = match.seats.Count + 1, user = w.conn.user, token = RandomNumberGenerator.GetHexString(32, true) };
            match.seats.Add(seat);
            seats[seat.token] = seat;
        }
        var waiting = queue.Take(matchSize).ToList();
        queue.RemoveRange(0, matchSize);
        log($"[match] {code} {match.id}: {string.Join(", ", match.seats.Select(s => s.peerId + " " + s.user.name))}");
        for (int i = 0; i < waiting.Count; i++)
        {
            var participants = new JsonArray();
            foreach (Seat s in match.seats)
                participants.Add(participant(s.user, s.peerId));
            waiting[i].conn.send(new JsonObject
            {
                ["@class"] = ".MatchFoundMessage", ["matchShortCode"] = code, ["matchId"] = match.id,
                ["host"] = "127.0.0.1", ["port"] = port, ["accessToken"] = match.seats[i].token, ["participants"] = participants,
            });
        }
        if (queue.Count > 0)
            matchUpdated(code);
    }

    static JsonObject participant(User user, int peerId) =>
        new JsonObject { ["id"] = user.id, ["displayName"] = user.displayName ?? user.id, ["peerId"] = peerId };

    void timeoutLoop()
    {
        while (running)
        {
            Thread.Sleep(200);
            lock (gate)
            {
                DateTime now = DateTime.UtcNow;
                foreach (var pair in queues)
                {
                    var expired = pair.Value.Where(w => (now - w.since).TotalSeconds >= matchTimeout).ToList();
                    if (expired.Count == 0)
                        continue;
                    pair.Value.RemoveAll(expired.Contains);
                    foreach (Waiting w in expired)
                    {
                        log($"[queue] {pair.Key}: {w.conn.user.name} not matched within {matchTimeout} s");
                        w.conn.send(new JsonObject { ["@class"] = ".MatchNotFoundMessage", ["matchShortCode"] = pair.Key });
                    }
                    if (pair.Value.Count > 0)
                        matchUpdated(pair.Key);
                }
            }
        }
    }

    // ---- realtime ----

    bool rtConnect(Conn conn, JsonObject json)
    {
        lock (gate)
        {
            string token = str(json, "accessToken");
            if (token == null || !seats.TryGetValue(token, out Seat seat))
            {
                log("[rt] connection refused: unknown access token");
                conn.send(new JsonObject { ["@class"] = ".RTError", ["error"] = "INVALID_TOKEN" });
                return false;
            }
            seat.rt?.close();
            seat.rt = conn;
            seat.seen = true;
            conn.seat = seat;
            var active = new JsonArray();
            foreach (Seat s in seat.match.seats.Where(s => s.rt != null))
                active.Add(s.peerId);
            conn.send(new JsonObject { ["@class"] = ".RTReady", ["peerId"] = seat.peerId, ["activePeers"] = active });
            string line = new JsonObject { ["@class"] = ".RTPlayerConnect", ["peerId"] = seat.peerId }.ToJsonString();
            foreach (Seat s in seat.match.seats.Where(s => s != seat && s.rt != null))
                s.rt.send(line);
            log($"[rt] {seat.match.id}: peer {seat.peerId} ({seat.user.name}) connected");
            return true;
        }
    }

    /// <summary>
    /// Each packet goes to every other connected peer of the match, and only opCode and data are
    /// copied; any list of target peers is not read, whereas the GameSparks realtime SDK lets a
    /// sender address chosen peers.
    /// </summary>
    void relay(Seat seat, JsonObject json)
    {
        string line = new JsonObject
        {
            ["@class"] = ".RTPacket", ["opCode"] = json["opCode"]?.DeepClone(), ["sender"] = seat.peerId, ["data"] = json["data"]?.DeepClone(),
        }.ToJsonString();
        lock (gate)
            foreach (Seat s in seat.match.seats.Where(s => s != seat && s.rt != null))
                s.rt.send(line);
    }

    void rtClosed(Conn conn)
    {
        Seat seat = conn.seat;
        if (seat.rt != conn)
            return;
        seat.rt = null;
        string line = new JsonObject { ["@class"] = ".RTPlayerDisconnect", ["peerId"] = seat.peerId }.ToJsonString();
        foreach (Seat s in seat.match.seats.Where(s => s.rt != null))
            s.rt.send(line);
        log($"[rt] {seat.match.id}: peer {seat.peerId} ({seat.user.name}) disconnected");
        if (seat.match.seats.All(s => s.seen && s.rt == null))
        {
            foreach (Seat s in seat.match.seats)
                seats.Remove(s.token);
            log($"[rt] {seat.match.id}: over");
        }
    }

    // ---- JSON helpers ----

    static JsonObject error(string key, string value) => new JsonObject { ["error"] = new JsonObject { [key] = value } };

    static string str(JsonNode node, string key) => node?[key] is JsonValue v && v.TryGetValue(out string s) ? s : null;

    static double? number(JsonNode node)
    {
        if (node is not JsonValue v)
            return null;
        string text = v.TryGetValue(out string s) ? s : v.ToJsonString();
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : null;
    }
}
