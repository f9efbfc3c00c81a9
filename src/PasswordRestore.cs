using System;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

//This class is used to restore the password of a players
public class PasswordRestore : MonoBehaviour
{
    public GameObject passwordRestoreCanvas;            //the canvas which the class is associated to
    public float fadeInterval;                          //the intervale of time to fade in or out

    public InputField email;                            //input field where is typed the email (of the account)
    public InputField token;                            //input field where is typed the token sent to the account email
    public InputField password;                         //password that replace the precedent
    public InputField confirmPassword;                  //a field that checked with password must be the same

    public Text infoText;                               //text of an error or success

    public Color darkGreen;                             //color used for success actions

    // Use this for initialization
    void Start ()
    {
        // Starts invisible so that the fade in showPasswordRestore begins from zero.
        this.passwordRestoreCanvas.GetComponent<CanvasGroup>().alpha = 0;
        this.passwordRestoreCanvas.SetActive(false);
    }
    
    // Update is called once per frame
    void Update ()
    {
        
    }

    //function to make appear this canvas
    public void showPasswordRestore()
    {
        this.passwordRestoreCanvas.SetActive(true);
        StartCoroutine(UIanimation.fadeGameObject(this.passwordRestoreCanvas, this.fadeInterval));
    }

    //function to call when the class is disabled
    void OnDisable()
    {
        // Clears every field on close so that the next opening starts empty.
        infoText.text = string.Empty;
        email.text = string.Empty;
        token.text = string.Empty;
        password.text = string.Empty;
        confirmPassword.text = string.Empty;
    }

    //function to send the token to the email associated to the account
    public void sendEmail()
    {
        // Sent as an authentication request with an empty user name and password. The server
        // script is selected by the action field.
        GSRequestData scriptData = new GSRequestData().AddString("action", "passwordRecoveryRequest").AddString("email", email.text);
        new AuthenticationRequest()
        .SetScriptData(scriptData)
        .SetUserName(string.Empty)
        .SetPassword(string.Empty)
        .Send((response) => {
            // Success is detected only by "complete" appearing in the error JSON. Anything else is
            // reported as an unknown email.
            if(!response.Errors.JSON.Contains("complete"))       //error if the email typed is not associated to an account
            {
                infoText.text = "Email non trovata.";
                infoText.color = Color.red;
            }
            else
            {
                infoText.text = "Token inviato. (Controlla lo spam)";
                infoText.color = darkGreen;
                email.text = string.Empty;
            }
        });
    }

    //function to reset your password
    public void resetPassword()
    {
        if(password.text == confirmPassword.text)
        {
            if(password.text.Length >= 6)
            {
                double tokenNumber;
                if(!double.TryParse(token.text, out tokenNumber))          //a token that is not a number is wrong too
                {
                    infoText.text = "Token errato.";
                    infoText.color = Color.red;
                    return;
                }
                GSRequestData scriptData = new GSRequestData().AddString("action", "resetPassword").AddNumber("token", tokenNumber).AddString("password", password.text);
                new AuthenticationRequest()
                .SetScriptData(scriptData)
                .SetUserName(string.Empty)
                .SetPassword(string.Empty)
                .Send((response) => {
                // Shows the error only when errors exist and none contain "complete". Otherwise
                // the reset is reported as successful and the fields are cleared.
                if(response.HasErrors && !response.Errors.JSON.Contains("complete"))            //error if the token inserted is rong
                {
                    infoText.text = "Token errato.";
                    infoText.color = Color.red;
                }
                else
                {
                    infoText.text = "Password modificata con successo!";
                    infoText.color = darkGreen;
                    token.text = string.Empty;
                    password.text = string.Empty;
                    confirmPassword.text = string.Empty;
                }
                });
            }
            else 
            {
                // The minimum length shown is read from a LoginRegistration object found in the
                // scene.
                infoText.text = "La password deve essere lunga almeno " + FindObjectOfType<LoginRegistration>().minPassLength.ToString() + " caratteri.";
                infoText.color = Color.red;
            }
        }
        else
        {
            infoText.text = "Password e Conferma password sono diverse.";
            infoText.color = Color.red;
        }
    }
}
