// Stand-in for the GameSparks client SDK, responses: typed views of the stand-in server's answers.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId => response["userId"] is System.Text.Json.Nodes.JsonValue v && v.TryGetValue(out string s) ? s : null;
    }

    public class ChangeUserDetailsResponse : GSTypedResponse { }

    public class MatchmakingResponse : GSTypedResponse { }

    // Built by the game from its own data to configure the realtime session.
    public class FindMatchResponse : GSTypedResponse
    {
        public FindMatchResponse(GSData data)
        {
            init(data?.data ?? new System.Text.Json.Nodes.JsonObject());
        }

        public FindMatchResponse() : this(null) { }

        public string Host => new GSData(response).GetString("host");

        public long? Port => new GSData(response).GetLong("port");

        public string AccessToken => new GSData(response).GetString("accessToken");
    }
}
