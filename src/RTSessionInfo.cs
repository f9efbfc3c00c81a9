using System.Collections.Generic;
using GameSparks.Api.Messages;

/// <summary>
/// What a found match tells about its realtime session: where to connect, with which token, and
/// the players in their seat order.
/// </summary>
public class RTSessionInfo
{
    private string hostURL;
    private string accessToken;
    private int portID;
    private List<RTPlayer> playerList = new List<RTPlayer>();

    public RTSessionInfo(MatchFoundMessage message)
    {
        hostURL = message.Host;
        accessToken = message.AccessToken;
        portID = (int)message.Port.GetValueOrDefault();
        foreach (MatchFoundMessage._Participant p in message.Participants)
        {
            playerList.Add(new RTPlayer(p.DisplayName, p.Id, p.PeerId.GetValueOrDefault()));
        }
    }

    public string GetHostURL() { return hostURL; }
    public string GetAccessToken() { return accessToken; }
    public int GetPortID() { return portID; }
    public List<RTPlayer> GetPlayerList() { return playerList; }
}

public class RTPlayer
{
    public string displayName;
    public string id;
    public int peerId;
    public bool isOnline;

    public RTPlayer(string displayName, string id, int peerId)
    {
        this.displayName = displayName;
        this.id = id;
        this.peerId = peerId;
    }
}
