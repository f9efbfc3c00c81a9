// Stand-in for the GameSparks realtime SDK data types: RTData (indexed ints and Vector2s, sent as
// JSON {"index": value}), RTPacket and the delivery intents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using UnityEngine;

namespace GameSparks.RT
{
    public static class GameSparksRT
    {
        // Every packet goes over TCP here, so all three arrive in order.
        public enum DeliveryIntent { RELIABLE, UNRELIABLE, UNRELIABLE_SEQUENCED }
    }

    public class RTData : IDisposable
    {
        readonly Dictionary<uint, object> values = new Dictionary<uint, object>();

        public static RTData Get()
        {
            return new RTData();
        }

        public RTData SetInt(uint index, int value)
        {
            values[index] = value;
            return this;
        }

        public RTData SetVector2(uint index, Vector2 value)
        {
            values[index] = value;
            return this;
        }

        public int? GetInt(uint index)
        {
            return values.TryGetValue(index, out object v) && v is int i ? i : null;
        }

        public Vector2? GetVector2(uint index)
        {
            return values.TryGetValue(index, out object v) && v is Vector2 p ? p : null;
        }

        public void Dispose()
        {
            values.Clear();
        }

        // {"1": 5, "2": [x, y]}
        internal JsonObject toJson()
        {
            var json = new JsonObject();
            foreach (var pair in values)
            {
                string key = pair.Key.ToString(CultureInfo.InvariantCulture);
                if (pair.Value is int i)
                    json[key] = i;
                else if (pair.Value is Vector2 p)
                    json[key] = new JsonArray(p.x, p.y);
            }
            return json;
        }

        internal static RTData fromJson(JsonNode node)
        {
            if (node is not JsonObject json)
                return null;
            var data = new RTData();
            foreach (var pair in json)
            {
                if (!uint.TryParse(pair.Key, NumberStyles.None, CultureInfo.InvariantCulture, out uint index))
                    continue;
                if (pair.Value is JsonArray a && a.Count == 2)
                    data.values[index] = new Vector2(a[0].GetValue<float>(), a[1].GetValue<float>());
                else if (pair.Value is JsonValue v && v.TryGetValue(out int n))
                    data.values[index] = n;
            }
            return data;
        }
    }

    // A packet from another peer: its op code, the sender's peer id and its data (null when none).
    public class RTPacket
    {
        public RTPacket(int opCode, int sender, RTData data)
        {
            OpCode = opCode;
            Sender = sender;
            Data = data;
        }

        public int OpCode { get; }
        public int Sender { get; }
        public RTData Data { get; }
    }
}
