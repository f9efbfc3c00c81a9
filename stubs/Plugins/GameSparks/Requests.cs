// Stand-in for the GameSparks client SDK, requests: each Send goes to the stand-in server over
// the static connection and its callback runs in GameSparksUnity.Update with the response.
using System;
using System.Text.Json.Nodes;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse, new()
    {
        protected readonly JsonObject request = new JsonObject();

        protected GSTypedRequest(string className)
        {
            request["@class"] = className;
        }

        protected TRequest set(string name, JsonNode value)
        {
            request[name] = value;
            return (TRequest)this;
        }

        public void Send(Action<TResponse> callback)
        {
            GS.send(request, json =>
            {
                var response = new TResponse();
                response.init(json);
                callback?.Invoke(response);
            });
        }
    }

    // Account login (user name and password); with script data it runs the server's script instead.
    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest() : base(".AuthenticationRequest") { }

        public AuthenticationRequest SetUserName(string userName) => set("userName", userName);

        public AuthenticationRequest SetPassword(string password) => set("password", password);

        public AuthenticationRequest SetScriptData(GSRequestData scriptData) => set("scriptData", scriptData?.data.DeepClone());
    }

    // Guest login: one device id for this process, so repeated logins give the same guest.
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        static readonly string deviceId = Guid.NewGuid().ToString("N");

        public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest")
        {
            request["deviceId"] = deviceId;
            request["deviceOS"] = Environment.OSVersion.Platform.ToString();
        }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base(".ChangeUserDetailsRequest") { }

        public ChangeUserDetailsRequest SetDisplayName(string displayName) => set("displayName", displayName);
    }

    // Joins the queue of a match short code; SetAction("cancel") leaves it.
    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest() : base(".MatchmakingRequest") { }

        public MatchmakingRequest SetMatchShortCode(string matchShortCode) => set("matchShortCode", matchShortCode);

        public MatchmakingRequest SetSkill(long skill) => set("skill", skill);

        public MatchmakingRequest SetAction(string action) => set("action", action);
    }
}
