/*
 * Refreshes the main menu every frame. It decides which buttons may be clicked, shows the user's
 * name or a logging placeholder, and places a waiting animation. Button state comes from two
 * submenu tag groups and from GameSparksManager's auth and guest flags. The animation depends on
 * GameSparks availability, login attempts, whether the matchmaking panel is open, and whether a
 * display name has arrived.
 */
using UnityEngine.UI;
using UnityEngine;
using GameSparks.Core;
using TMPro;

public class UImenu : MonoBehaviour
{
    private bool interactable;
    public TextMeshProUGUI userText;
    public GameObject waitingAnim;
    public UnityEngine.UI.Button loginButton;
    public UnityEngine.UI.Button rankingButton;
    public UnityEngine.UI.Button multiplayerButton;
    public GameObject matchmaking;

    void Start()
    {
        // FindObjectsOfTypeAll also returns inactive objects, which matters because Matchmaking
        // deactivates itself in Start; if none exists, indexing [0] throws.
        Matchmaking m = (Matchmaking) Resources.FindObjectsOfTypeAll(typeof(Matchmaking))[0];
        matchmaking = m.gameObject;
    }

    void Update()
    {
        if (GUtils.isTagGroupActive("SubMenu1") || GUtils.isTagGroupActive("SubMenu2"))
        {
            interactable = false;
        }
        else
        {
            interactable = true;
        }
        // Every child button first gets the submenu-based value, and the checks below may then
        // switch some off again.
        var b = GetComponentsInChildren<UnityEngine.UI.Button>();
        foreach(UnityEngine.UI.Button button in b)
        {
            button.interactable = interactable;
        }
        userTextManager();
        if (!GameSparksManager.instance.auth)
        {
            multiplayerButton.interactable = false;
            rankingButton.interactable = false;
            loginButton.interactable = false;
        }
        else
        {
            // Guests never get the ranking button, even when no submenu is open.
            if (GameSparksManager.instance.loggedAsGuest)
                rankingButton.interactable = false;
            else if (interactable)
                rankingButton.interactable = true;
            if (interactable)
                multiplayerButton.interactable = true;
            if (interactable)
                loginButton.interactable = true;
        }
        // These early returns skip the reparenting below, so while matchmaking is open the
        // animation keeps its current parent and position.
        if (!GS.Available || GameSparksManager.instance.loginAttempts > GameSparksManager.instance.limitLoginAttempts)
        {
            waitingAnim.SetActive(false);
            return;
        }
        else if (matchmaking.activeSelf)
        {
            if(GameSparksManager.instance.onlineState == 0)
            {
                waitingAnim.SetActive(true);
            }   
            else
            {
                waitingAnim.SetActive(false);
            }
            return;
        }
        waitingAnim.transform.SetParent(transform);
        if (GameSparksManager.instance.ownDisplayName != string.Empty)
        {
            waitingAnim.SetActive(false);
        }
        else
        {
            waitingAnim.SetActive(true);
        }
        waitingAnim.transform.position = userText.transform.position;
    }

    private void userTextManager()
    {
        // An empty display name is treated as login still in progress; guests get a suffix after
        // their name.
        if (GameSparksManager.instance.ownDisplayName != string.Empty)
        {
            if (GameSparksManager.instance.loggedAsGuest)
                userText.text = "User:\n" + GameSparksManager.instance.ownDisplayName + " (Ospite)";
            else
                userText.text = "User:\n" + GameSparksManager.instance.ownDisplayName;
        }
        else
        {
            userText.text = "Logging...";
        }
    }
}
