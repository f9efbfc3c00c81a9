using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The login panel: checks the password length, saves the credentials in login.gd for the next
/// start and asks GameSparksManager to log in. The object stays active; loginCanvas shows and
/// hides.
/// </summary>
public class LoginRegistration : MonoBehaviour
{
    public int minPassLength;
    public GameObject loginCanvas;
    public float fadeInterval;
    public InputField username;
    public InputField password;
    public Text infoText;

    void Start()
    {
        loginCanvas.GetComponent<CanvasGroup>().alpha = 0;
        loginCanvas.SetActive(false);
    }

    //shows the panel, or hides it when it is shown
    public void showLogin()
    {
        infoText.text = string.Empty;
        loginCanvas.SetActive(true);
        StartCoroutine(UIanimation.fadeGameObject(loginCanvas, fadeInterval));
    }

    public void login()
    {
        if (password.text.Length < minPassLength)
        {
            infoText.text = "La password deve essere lunga almeno " + minPassLength + " caratteri.";
            infoText.color = Color.red;
            return;
        }

        LoginData loginData = new LoginData();
        loginData.username = username.text;
        loginData.password = password.text;

        // Read back at start by GameSparksManager.loadLoginData.
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/login.gd");
        bf.Serialize(file, loginData);
        file.Close();

        GameSparksManager.instance.loginRequest(loginData.username, loginData.password);
        showLogin();
    }
}
