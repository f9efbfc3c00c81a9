// Stand-in for the GameSparks SDK's GameSparksRTUnity component (realtime session): a second TCP
// connection to the stand-in server, opened with the access token of a found match; its callbacks
// run on the main thread in Update.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using GameSparks.Api.Responses;
using GameSparks.RT;
using UnityEngine;

public class GameSparksRTUnity : MonoBehaviour
{
    string host, accessToken;
    int port;
    Action<int> onPlayerConnect, onPlayerDisconnect;
    Action<bool> onReady;
    Action<RTPacket> onPacket;

    // The current session; a Disconnect or a new Connect replaces it, and what an old one
    // queued is dropped.
    Session session;
    readonly ConcurrentQueue<(Session from, Action call)> inbox = new ConcurrentQueue<(Session, Action)>();

    public void Configure(FindMatchResponse response, Action<int> onPlayerConnect, Action<int> onPlayerDisconnect,
                          Action<bool> onReady, Action<RTPacket> onPacket)
    {
        host = response.Host;
        port = (int)(response.Port ?? 0);
        accessToken = response.AccessToken;
        this.onPlayerConnect = onPlayerConnect;
        this.onPlayerDisconnect = onPlayerDisconnect;
        this.onReady = onReady;
        this.onPacket = onPacket;
    }

    public void Connect()
    {
        Disconnect();
        session = new Session(this);
        session.begin();
    }

    public void Disconnect()
    {
        session?.close();
        session = null;
    }

    // Sends to the match's other peers; dropped while not connected.
    public void SendData(int opCode, GameSparksRT.DeliveryIntent intent, RTData data)
    {
        // The intent argument is ignored: every packet takes this one TCP line in order. The real
        // GameSparks realtime SDK sends RELIABLE packets over TCP and the two unreliable intents
        // over UDP.
        var json = new JsonObject { ["@class"] = ".RTPacket", ["opCode"] = opCode, ["data"] = data?.toJson() };
        session?.write(json.ToJsonString());
    }

    void Update()
    {
        int count = inbox.Count;
        while (count-- > 0 && inbox.TryDequeue(out var item))
        {
            if (item.from != session)
                continue;
            try
            {
                item.call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    void OnDisable()
    {
        Disconnect();
    }

    sealed class Session
    {
        readonly GameSparksRTUnity owner;
        readonly TcpClient tcp = new TcpClient();
        readonly object writeLock = new object();
        StreamWriter writer;
        volatile bool closed;

        public Session(GameSparksRTUnity owner)
        {
            this.owner = owner;
        }

        public void begin()
        {
            new Thread(run) { IsBackground = true, Name = "GameSparks RT connection" }.Start();
        }

        public void close()
        {
            closed = true;
            try { tcp.Close(); } catch { }
        }

        public void write(string line)
        {
            lock (writeLock)
            {
                if (writer == null || closed)
                    return;
                try
                {
                    writer.Write(line + "\n");
                    writer.Flush();
                }
                catch { }
            }
        }

        void post(Action call)
        {
            if (!closed)
                owner.inbox.Enqueue((this, call));
        }

        void run()
        {
            try
            {
                tcp.NoDelay = true;
                tcp.Connect(owner.host, owner.port);
                var stream = tcp.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                lock (writeLock)
                    writer = new StreamWriter(stream, new UTF8Encoding(false));
                write(new JsonObject { ["@class"] = ".RTConnect", ["accessToken"] = owner.accessToken }.ToJsonString());
                string line;
                while (!closed && (line = reader.ReadLine()) != null)
                {
                    JsonObject json;
                    try { json = JsonNode.Parse(line) as JsonObject; }
                    catch { continue; }
                    if (json != null)
                        handle(json);
                }
            }
            catch
            {
            }
            // Lost, or refused (the server closes on a bad token), without Disconnect: the session is not ready any more.
            post(() => owner.onReady?.Invoke(false));
            try { tcp.Close(); } catch { }
        }

        void handle(JsonObject json)
        {
            int peer = json["peerId"] is JsonValue p && p.TryGetValue(out int id) ? id : 0;
            switch (json["@class"]?.GetValue<string>())
            {
                case ".RTReady":
                    post(() => owner.onReady?.Invoke(true));
                    break;
                case ".RTPlayerConnect":
                    post(() => owner.onPlayerConnect?.Invoke(peer));
                    break;
                case ".RTPlayerDisconnect":
                    post(() => owner.onPlayerDisconnect?.Invoke(peer));
                    break;
                case ".RTPacket":
                    int opCode = json["opCode"]?.GetValue<int>() ?? 0;
                    int sender = json["sender"]?.GetValue<int>() ?? 0;
                    RTData data = RTData.fromJson(json["data"]);
                    post(() => owner.onPacket?.Invoke(new RTPacket(opCode, sender, data)));
                    break;
            }
        }
    }
}
