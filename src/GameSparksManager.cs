/*
 * Keeps one persistent online-play object built on the GameSparks SDK. Update retries login until
 * authenticated, first with credentials saved in login.gd and otherwise as a device guest, and it
 * clears the login flags when the service stays unavailable. Matchmaking requests and server
 * messages drive the Matchmaking panel. When a match is found, it sets the game rules, opens a
 * real-time session, works out this player's seat and loads the game scene once the session
 * reports ready. Packets and disconnects go to DealerMulti2vs2 only while onlineState is 1, and
 * loading scene 0 closes the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.SceneManagement;

[DisallowMultipleComponent()]
public class GameSparksManager : MonoBehaviour
{


    public static GameSparksManager instance;

    public bool loggedAsGuest;
    public bool auth;





    /// <summary>
    /// Number of trailing characters of the user id used as a guest's display name.
    /// </summary>
    public int idLength;

    public string ownDisplayName;
    public string ownUserID;
    public int ownPeerId;
    public int ownIndex;


    private float timer;

    public float loginAttemptTime;

    public int loginAttempts;
    public int limitLoginAttempts;

    /// <summary>
    /// Set by a failed credential login; from then on Update skips the saved file and tries device
    /// login instead.
    /// </summary>
    private bool loginError;

    public LoginData loginData;

    private string username, password;

    private string currentMatchRequestCode;
    private GameSparksRTUnity gameSparksRTUnity;
    private RTSessionInfo sessionInfo;



    //For SceneManagement
    public float loadSceneDelay;


    public int onlineState; //0 = offline, 1= online



    // Start is called before the first frame update
    void Start()
    {

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy is deferred, so a duplicate returns before the listener subscriptions below.
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        loggedAsGuest = false;
        auth = false;

        MatchFoundMessage.Listener += OnMatchFound;
        MatchNotFoundMessage.Listener += OnMatchNotFound;
        MatchUpdatedMessage.Listener += OnMatchUpdateMessage;

        loginData = new LoginData();

        onlineState = 0;

        SceneManager.sceneLoaded += onSceneLoaded;
    }

    void onSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Scene 0 runs without a match, so any existing real-time session is disconnected when it
        // loads.
        if (gameSparksRTUnity != null && scene.buildIndex == 0)
        {
            disconnect();
        }

    }

    void Awake()
    {

    }

    void Update()
    {
        // Login is attempted only while the SDK reports the service available, at most once every
        // loginAttemptTime seconds.
        if (GameSparks.Core.GS.Available)
        {
            if (!auth)
            {
                timer += Time.deltaTime;
                if (timer > loginAttemptTime)
                {
                    // Saved credentials are preferred while they load and have not failed. Device
                    // login is capped at limitLoginAttempts tries, after which Update keeps
                    // waiting without sending anything.
                    if (loadLoginData() && !loginError)
                    {
                        loginRequest(username, password);
                        timer = 0;
                    }
                    else if (loginAttempts < limitLoginAttempts)
                    {
                        loginAttempts++;
                        AuthenticateDevice();
                        timer = 0;
                    }
                }
            }
        }
        else
        {
            // A new coroutine starts on every frame the service is unavailable, and each one
            // clears the flags only if the service is still down after its wait.
            StartCoroutine(deauth(2));
        }





    }

    IEnumerator deauth(float interval)
    {
        yield return new WaitForSeconds(interval);

        if (!GameSparks.Core.GS.Available)
        {
            auth = false;
            loggedAsGuest = false;
        }
    }

    /// <summary>
    /// The short code is kept so that matchmakingCancel cancels the same request.
    /// </summary>
    public void matchmakingRequest(string matchCode)
    {
        currentMatchRequestCode = matchCode;

        // On success it shows the matchmaking panel with 3 open seats; FindObjectsOfTypeAll also
        // finds inactive objects, so the panel is reached even while hidden.
        new MatchmakingRequest()
                    .SetMatchShortCode(matchCode)
                    .SetSkill(0)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                            Debug.LogError("GSM| MatchMaking Error \n" + response.Errors.JSON);
                        }
                        else
                        {
                            ((Matchmaking)Resources.FindObjectsOfTypeAll(typeof(Matchmaking))[0]).showMatchmaking(ownDisplayName);
                            ((Matchmaking)Resources.FindObjectsOfTypeAll(typeof(Matchmaking))[0]).updatePlayersCount(3);
                        }
                    });
    }

    public void matchmakingCancel()
    {
        new MatchmakingRequest()
                .SetMatchShortCode(currentMatchRequestCode)
                .SetAction("cancel")
                .Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.LogError("GSM| MatchMaking Error \n" + response.Errors.JSON);
                    }
                    else
                    {
                        ((Matchmaking)Resources.FindObjectsOfTypeAll(typeof(Matchmaking))[0]).showMatchmaking(ownDisplayName);
                    }
                });
    }

    public void loginRequest(string _username, string _password)
    {


        new AuthenticationRequest()
            .SetUserName(_username)
            .SetPassword(_password)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {

                    // A credential login uses the typed username as the display name, whereas
                    // device login uses part of the user id.
                    auth = true;
                    ownUserID = response.UserId;
                    ownDisplayName = _username;
                    loggedAsGuest = false;


                }
                else
                {
                    loginError = true;
                }

            });

    }

    public bool loadLoginData()
    {
        // Returns true whenever the file exists and can be read, whatever the credentials hold.
        if (File.Exists(Application.persistentDataPath + "/login.gd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new LoginDataBinder();
            using (FileStream file = File.Open(Application.persistentDataPath + "/login.gd", FileMode.Open))
            {
                try
                {
                    loginData = (LoginData)bf.Deserialize(file);
                }
                catch (SerializationException)
                {
                    // An unreadable file: the device login goes on as if there were none.
                    return false;
                }
            }

            username = loginData.username;
            password = loginData.password;

            return true;
        }
        return false;
    }

    public void AuthenticateDevice()
    {
        new DeviceAuthenticationRequest()
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Device Authenticated...");

                    ownUserID = response.UserId;
                    // With idLength 6 the name is the last six characters of the user id, and it
                    // is also sent to the server as the account's display name.
                    ownDisplayName = response.UserId.Substring(response.UserId.Length - idLength);

                    new ChangeUserDetailsRequest()
                        .SetDisplayName(ownDisplayName)
                        .Send((response2) => { });


                    loggedAsGuest = true;
                    auth = true;

                }
                else
                {
                    Debug.Log("Error Authenticating Device...");

                }
            });
    }

    public GameSparksRTUnity GetRTSession()
    {
        return gameSparksRTUnity;
    }

    public RTSessionInfo GetSessionInfo()
    {
        return sessionInfo;
    }

    /// <summary>
    /// Wraps the match's port, host and access token in a FindMatchResponse, the form Configure
    /// takes, and routes the session's connect, disconnect, ready and packet callbacks to the
    /// handlers below.
    /// </summary>
    public void StartNewRTSession(RTSessionInfo _info)
    {
        Debug.Log("GSM| Creating New RT Session Instance...");
        sessionInfo = _info;

        // The previous match's component, already disconnected, is removed first.
        if (gameSparksRTUnity != null)
        {
            Destroy(gameSparksRTUnity);
        }
        gameSparksRTUnity = gameObject.AddComponent<GameSparksRTUnity>();

        GSRequestData requestData = new GSRequestData().AddNumber("port", _info.GetPortID())
            .AddString("host", _info.GetHostURL())
            .AddString("accessToken", _info.GetAccessToken());

        FindMatchResponse response = new FindMatchResponse(requestData);

        gameSparksRTUnity.Configure(
            response,
            (peerId) => { OnPlayerConnectedToGame(peerId); },
            (peerId) => { OnPlayerDisconnected(peerId); },
            (ready) => { OnRTReady(ready); },
            (packet) => { OnPacketReceived(packet); });

        gameSparksRTUnity.Connect();

    }

    private void OnRTReady(bool _isReady)
    {
        if (_isReady)
        {
            Debug.Log("GSM| RT Session Connected...");

            // Loads the scene with build index 2 once loadSceneDelay seconds have passed.
            StartCoroutine(loadSceneWithDelay(loadSceneDelay, 2));
        }
    }

    private void OnPlayerConnectedToGame(int _peerId)
    {
        Debug.Log("GSM| Player Connected, " + _peerId);
    }
    private void OnPlayerDisconnected(int _peerId)
    {
        if (onlineState == 1)
        {
            FindObjectOfType<DealerMulti2vs2>().playerDisconnected(_peerId);
        }
    }

    private void OnPacketReceived(RTPacket _packet)
    {
        if (onlineState == 1)
        {
            FindObjectOfType<DealerMulti2vs2>().OnPacketReceived(_packet);
        }
    }

    /// <summary>
    /// Sends through the session made by StartNewRTSession, so a session must already exist.
    /// </summary>
    public void sendPacket(int opCode, GameSparksRT.DeliveryIntent deliveryIntent, RTData rtData)
    {

        gameSparksRTUnity.SendData(opCode, deliveryIntent, rtData);

    }

    public void disconnect()
    {
        gameSparksRTUnity.Disconnect();
    }

    private void OnMatchUpdateMessage(MatchUpdatedMessage _message)
    {
        // Counts the current participants and passes the seats still open out of 4: one
        // participant gives 3, the same count matchmakingRequest shows.
        int i = 0;
        foreach (MatchUpdatedMessage._Participant participant in _message.Participants)
        {
            i++;
        }
        ((Matchmaking)Resources.FindObjectsOfTypeAll(typeof(Matchmaking))[0]).updatePlayersCount(4 - i);
    }

    private void OnMatchFound(MatchFoundMessage _message)
    {
        onlineState = 1;
        // The match codes carry only the target: an online match plays the classic rules.
        GameMode.mode = 0;

        // match11 and match21 set the target to 11 or 21, and any other code keeps the previous
        // winScore.
        switch (_message.MatchShortCode)
        {
            case ("match11"):
                GameMode.winScore = 11;
                break;

            case ("match21"):
                GameMode.winScore = 21;
                break;

            default:
                break;
        }

        // StartNewRTSession stores sessionInfo, which the seat search below reads.
        RTSessionInfo _info = new RTSessionInfo(_message);
        StartNewRTSession(_info);


        // Finds this player's seat by display name; if no entry matches, ownIndex and ownPeerId
        // keep their earlier values.
        for (int i = 0; i < sessionInfo.GetPlayerList().Count; i++)
        {


            if (sessionInfo.GetPlayerList()[i].displayName == ownDisplayName)
            {
                ownPeerId = sessionInfo.GetPlayerList()[i].peerId;
                ownIndex = i;
                break;

            }

        }
        string[] players = new string[4];
        // Each of the four names is read at GUtils.increaseIndex(ownIndex, i), so the list is laid
        // out relative to this player's own seat.
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = sessionInfo.GetPlayerList()[GUtils.increaseIndex(ownIndex, i)].displayName;
        }
        ((Matchmaking)Resources.FindObjectsOfTypeAll(typeof(Matchmaking))[0]).fillMatchmaking(players);
    }

    /// <summary>
    /// Returns the list position of the player with that peer id, or -1 when no player has it.
    /// </summary>
    public int findIndexByPeer(int peer)
    {
        int index = -1;
        for (int i = 0; i < sessionInfo.GetPlayerList().Count; i++)
        {
            if (sessionInfo.GetPlayerList()[i].peerId == peer)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    private void OnMatchNotFound(MatchNotFoundMessage _message)
    {

        ((Matchmaking)Resources.FindObjectsOfTypeAll(typeof(Matchmaking))[0]).showMatchmaking(string.Empty);
    }


    /// <summary>
    /// Waits by checking Time.time each frame, then loads the given build index.
    /// </summary>
    IEnumerator loadSceneWithDelay(float loadSceneDelay, int scene)
    {
        float startTime = Time.time;
        while (Time.time - startTime < loadSceneDelay)
        {
            yield return null;
        }
        SceneManager.LoadScene(scene);
    }

}

/// <summary>
/// Operation codes passed as opCode to sendPacket to tell the kinds of packet apart.
/// </summary>
class PacketCodes
{
    public const int matchReady = 1;
    public const int startingInfo = 2;
    public const int turnReady = 3;
    public const int thrownCard = 4;
    public const int nextRound = 5;
    public const int selectedTrick = 6;
}

/// <summary>
/// Lets the BinaryFormatter in loadLoginData build only LoginData; any other type name throws
/// SerializationException, which loadLoginData catches and treats as having no saved login.
/// </summary>
sealed class LoginDataBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(LoginData).FullName)
        {
            return typeof(LoginData);
        }
        throw new SerializationException("Unexpected type in login data: " + typeName);
    }
}
