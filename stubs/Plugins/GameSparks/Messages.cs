// Stand-in for the GameSparks client SDK, messages the server pushes (matchmaking); their static
// Listener runs in GameSparksUnity.Update.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    // What the participants of both messages have.
    public abstract class MatchParticipant
    {
        public string Id { get; internal set; }
        public string DisplayName { get; internal set; }
        public int? PeerId { get; internal set; }

        internal static List<T> list<T>(JsonObject json) where T : MatchParticipant, new()
        {
            var result = new List<T>();
            if (json["participants"] is JsonArray array)
                foreach (JsonNode node in array)
                {
                    if (node is not JsonObject o)
                        continue;
                    var p = new GSData(o);
                    result.Add(new T { Id = p.GetString("id"), DisplayName = p.GetString("displayName"), PeerId = p.GetInt("peerId") });
                }
            return result;
        }
    }

    public class MatchFoundMessage
    {
        public static Action<MatchFoundMessage> Listener;

        public class _Participant : MatchParticipant { }

        internal MatchFoundMessage(JsonObject json)
        {
            var data = new GSData(json);
            MatchShortCode = data.GetString("matchShortCode");
            MatchId = data.GetString("matchId");
            Host = data.GetString("host");
            Port = data.GetLong("port");
            AccessToken = data.GetString("accessToken");
            Participants = _Participant.list<_Participant>(json);
        }

        public string MatchShortCode { get; }
        public string MatchId { get; }
        public string Host { get; }
        public long? Port { get; }
        public string AccessToken { get; }
        public IEnumerable<_Participant> Participants { get; }
    }

    public class MatchNotFoundMessage
    {
        public static Action<MatchNotFoundMessage> Listener;

        internal MatchNotFoundMessage(JsonObject json)
        {
            MatchShortCode = new GSData(json).GetString("matchShortCode");
        }

        public string MatchShortCode { get; }
    }

    public class MatchUpdatedMessage
    {
        public static Action<MatchUpdatedMessage> Listener;

        public class _Participant : MatchParticipant { }

        internal MatchUpdatedMessage(JsonObject json)
        {
            MatchShortCode = new GSData(json).GetString("matchShortCode");
            Participants = _Participant.list<_Participant>(json);
        }

        public string MatchShortCode { get; }
        public IEnumerable<_Participant> Participants { get; }
    }
}
