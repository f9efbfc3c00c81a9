// Stand-in for the GameSparks client SDK, core part (GS, GSData, GSRequestData, GSTypedResponse):
// one static connection to the stand-in server (stubs/GameSparksServer), newline-delimited JSON
// over TCP. A reader thread fills a queue; GameSparksUnity.Update delivers it on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using GameSparks.Api.Messages;

namespace GameSparks.Core
{
    // JSON data as the SDK hands it out: a JSON object with typed getters.
    public class GSData
    {
        internal readonly JsonObject data;

        public GSData() : this(new JsonObject()) { }

        internal GSData(JsonObject data)
        {
            this.data = data ?? new JsonObject();
        }

        public string JSON => data.ToJsonString();

        public GSData GetGSData(string name) => data[name] is JsonObject o ? new GSData(o) : null;

        public string GetString(string name) => data[name] is JsonValue v && v.TryGetValue(out string s) ? s : null;

        public long? GetLong(string name)
        {
            double? d = number(data[name]);
            return d == null ? null : (long)d.Value;
        }

        public int? GetInt(string name)
        {
            double? d = number(data[name]);
            return d == null ? null : (int)d.Value;
        }

        internal static double? number(JsonNode node)
        {
            if (node is JsonValue v && double.TryParse(v.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                return d;
            return null;
        }
    }

    // Data a request carries (script data, or the values of a FindMatchResponse).
    public class GSRequestData : GSData
    {
        public GSRequestData AddString(string name, string value)
        {
            data[name] = value;
            return this;
        }

        public GSRequestData AddNumber(string name, int? value)
        {
            data[name] = value;
            return this;
        }

        public GSRequestData AddNumber(string name, long? value)
        {
            data[name] = value;
            return this;
        }

        public GSRequestData AddNumber(string name, double? value)
        {
            data[name] = value;
            return this;
        }
    }

    // What every response has: errors (a JSON object, null without errors).
    public abstract class GSTypedResponse
    {
        internal JsonObject response;

        internal void init(JsonObject json)
        {
            response = json;
        }

        public bool HasErrors => response["error"] != null;

        public GSData Errors => response["error"] switch
        {
            JsonObject o => new GSData(o),
            null => null,
            JsonNode n => new GSData(new JsonObject { ["error"] = n.DeepClone() }),
        };
    }

    public static class GS
    {
        // Guards link, pending and the writes.
        static readonly object sync = new object();
        static Link link;
        static readonly Dictionary<string, Action<JsonObject>> pending = new Dictionary<string, Action<JsonObject>>();
        static readonly ConcurrentQueue<(Link from, JsonObject json)> inbox = new ConcurrentQueue<(Link, JsonObject)>();
        static long lastRequestId;

        // True while the TCP connection to the server is up.
        public static bool Available
        {
            get { lock (sync) return link != null && link.up; }
        }

        // Closes the static connection and forgets what was pending (tests use it).
        public static void Disconnect()
        {
            Link old;
            lock (sync)
            {
                old = link;
                link = null;
                pending.Clear();
            }
            old?.stop();
            while (inbox.TryDequeue(out _)) { }
        }

        // GAMESPARKS_SERVER "host:port", default 127.0.0.1:7070.
        internal static (string host, int port) serverAddress()
        {
            // The real SDK takes its connection from the GameSparks settings (API key and secret),
            // not from an environment variable.
            string value = Environment.GetEnvironmentVariable("GAMESPARKS_SERVER");
            string host = "127.0.0.1";
            int port = 7070;
            if (!string.IsNullOrWhiteSpace(value))
            {
                int colon = value.LastIndexOf(':');
                if (colon > 0)
                {
                    host = value.Substring(0, colon);
                    int.TryParse(value.Substring(colon + 1), out port);
                }
                else
                    host = value;
            }
            return (host, port);
        }

        // Starts connecting unless a connection already exists or is being tried.
        internal static void start()
        {
            Link l;
            lock (sync)
            {
                if (link != null)
                    return;
                var (host, port) = serverAddress();
                link = l = new Link(host, port);
            }
            l.begin();
        }

        // Sends a request; the callback gets the response JSON in a later GameSparksUnity.Update.
        internal static void send(JsonObject request, Action<JsonObject> callback)
        {
            string id = Interlocked.Increment(ref lastRequestId).ToString(CultureInfo.InvariantCulture);
            request["requestId"] = id;
            lock (sync)
            {
                if (link != null && link.up)
                {
                    pending[id] = callback;
                    if (link.write(request.ToJsonString()))
                        return;
                    pending.Remove(id);
                }
                // Not connected: answered with an error, as the SDK does after its timeout.
                var error = new JsonObject { ["requestId"] = id, ["error"] = new JsonObject { ["error"] = "timeout" } };
                inbox.Enqueue((null, error));
                pending[id] = callback;
            }
        }

        // Main thread: hands out the responses and messages that arrived.
        internal static void deliver()
        {
            int count = inbox.Count;
            while (count-- > 0 && inbox.TryDequeue(out var item))
            {
                Action<JsonObject> callback = null;
                lock (sync)
                {
                    if (item.from != null && item.from != link)
                        continue;
                    string id = item.json["requestId"]?.GetValue<string>();
                    if (id != null && !pending.Remove(id, out callback))
                        continue;
                }
                try
                {
                    if (callback != null)
                        callback(item.json);
                    else
                        dispatchMessage(item.json);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }

        static void dispatchMessage(JsonObject json)
        {
            switch (json["@class"]?.GetValue<string>())
            {
                case ".MatchFoundMessage":
                    MatchFoundMessage.Listener?.Invoke(new MatchFoundMessage(json));
                    break;
                case ".MatchNotFoundMessage":
                    MatchNotFoundMessage.Listener?.Invoke(new MatchNotFoundMessage(json));
                    break;
                case ".MatchUpdatedMessage":
                    MatchUpdatedMessage.Listener?.Invoke(new MatchUpdatedMessage(json));
                    break;
            }
        }

        // One connection attempt loop: connects, reads lines, retries every second while the
        // server is away, until stopped.
        sealed class Link
        {
            readonly string host;
            readonly int port;
            volatile bool running = true;
            TcpClient client;
            StreamWriter writer;
            public bool up;   // under sync

            public Link(string host, int port)
            {
                this.host = host;
                this.port = port;
            }

            public void begin()
            {
                new Thread(run) { IsBackground = true, Name = "GameSparks connection" }.Start();
            }

            public void stop()
            {
                running = false;
                try { client?.Close(); } catch { }
            }

            // Under sync.
            public bool write(string line)
            {
                try
                {
                    writer.Write(line + "\n");
                    writer.Flush();
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            void run()
            {
                while (running)
                {
                    var tcp = new TcpClient();
                    try
                    {
                        tcp.NoDelay = true;
                        tcp.Connect(host, port);
                        var stream = tcp.GetStream();
                        var reader = new StreamReader(stream, new UTF8Encoding(false));
                        lock (sync)
                        {
                            if (!running)
                                break;
                            client = tcp;
                            writer = new StreamWriter(stream, new UTF8Encoding(false));
                            up = true;
                        }
                        string line;
                        while (running && (line = reader.ReadLine()) != null)
                        {
                            JsonObject json;
                            try { json = JsonNode.Parse(line) as JsonObject; }
                            catch { continue; }
                            if (json != null)
                                inbox.Enqueue((this, json));
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        lost();
                        try { tcp.Close(); } catch { }
                    }
                    for (int i = 0; i < 10 && running; i++)
                        Thread.Sleep(100);
                }
            }

            // The connection went: every request still waiting gets an error.
            void lost()
            {
                lock (sync)
                {
                    if (!up)
                        return;
                    up = false;
                    if (link != this)
                        return;
                    foreach (string id in pending.Keys)
                        inbox.Enqueue((this, new JsonObject { ["requestId"] = id, ["error"] = new JsonObject { ["error"] = "timeout" } }));
                }
            }
        }
    }
}
