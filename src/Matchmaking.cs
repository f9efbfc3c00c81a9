/*
 * Drives the matchmaking panel. It starts hidden, is shown with the local player's name in the
 * first slot, and fills four name slots as players are found. It also shows a remaining-players
 * counter and hides itself whenever the active scene is not build index 0.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[DisallowMultipleComponent]
public class Matchmaking : MonoBehaviour
{
    public float fadeInterval;
    public TextMeshProUGUI player1name;
    public TextMeshProUGUI player2name;
    public TextMeshProUGUI player3name;
    public TextMeshProUGUI player4name;
    public Text title;
    public Text playersCount;

    void Start()
    {
        // Alpha is zeroed before deactivating, so the panel is transparent the next time
        // showMatchmaking activates it.
        GetComponent<CanvasGroup>().alpha = 0;
        gameObject.SetActive(false);
        this.gameObject.name = "Matchmaking";
    }

    void Update()
    {
        // Update only runs while the panel is active, so this catches a panel left open outside
        // scene 0.
        if(SceneManager.GetActiveScene().buildIndex != 0)
        {
            gameObject.SetActive(false);
            GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    public void showMatchmaking(string ownDisplayName)
    {
        gameObject.SetActive(true);
        StartCoroutine(UIanimation.fadeGameObject(gameObject, fadeInterval));
        player1name.text = ownDisplayName;
        player2name.text = string.Empty;
        player3name.text = string.Empty;
        player4name.text = string.Empty;
        title.text = "Cerco la partita...";
    }
    
    public void hideMatchmaking()
    {
        StartCoroutine(UIanimation.fadeGameObject(gameObject, fadeInterval));
    }

    public void fillMatchmaking(string[] playersName)
    {
        // Needs at least four entries; a shorter array throws IndexOutOfRangeException after the
        // earlier slots are already written.
        player1name.text = playersName[0];
        player2name.text = playersName[1];
        player3name.text = playersName[2];
        player4name.text = playersName[3];
    }

    public void updatePlayersCount(int n)
    {
        // For example, n = 2 shows the label with the count 2, while zero or a negative value
        // hides it.
        if (n > 0)
        {
            playersCount.text = "Mancano " + n + " giocatori...";
            playersCount.enabled = true;
        }
        else
        {
            playersCount.enabled = false;
        }
    }
}
