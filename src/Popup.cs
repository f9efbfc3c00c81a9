using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A question over the match. The panel child is tagged SubMenu2, so the dealers pause while it
/// shows; the Popup object itself stays active.
/// </summary>
public class Popup : MonoBehaviour
{
    public GameObject panel;
    public Text text;
    public Button noButton;
    public Button yesButton;

    void Start()
    {
        panel.SetActive(false);
    }

    //popup with two answers
    public void showPopup(string message, string noText, string yesText, UnityAction onNo, UnityAction onYes)
    {
        text.text = message;
        setButton(noButton, noText, onNo);
        setButton(yesButton, yesText, onYes);
        panel.SetActive(true);
    }

    //popup with one button
    public void showPopup(string message, string buttonText, UnityAction onClick)
    {
        text.text = message;
        noButton.gameObject.SetActive(false);
        setButton(yesButton, buttonText, onClick);
        panel.SetActive(true);
    }

    void setButton(Button button, string label, UnityAction action)
    {
        button.gameObject.SetActive(true);
        button.GetComponentInChildren<Text>().text = label;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);
    }

    public void hidePopup()
    {
        panel.SetActive(false);
    }

    //keeps playing
    public static void onNoClick()
    {
        FindObjectOfType<Popup>().hidePopup();
    }

    //leaves the match
    public static void onYesClick()
    {
        SceneManager.LoadScene(0);
        GameSparksManager.instance.onlineState = 0;
    }
}
