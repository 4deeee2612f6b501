/*
 * Drives the email and password login screen by sending the credentials to the game server through
 * the shared Client object and reacting to the server's reply. loginToDBWrapper builds a JSON body
 * and sends it with a "login|" prefix. loginResponse parses the reply: on success it stores the
 * user profile and loads the GameType scene, and otherwise it shows an error. The static isBusy
 * flag is raised when a request goes out and lowered in every reply branch. Start skips this
 * screen when a connected Client and a stored access token already exist.
 */
using System;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class Login : MonoBehaviour
{

    public Transform loginPanel, fbPanel;
    public InputField inputPlayerEmail, inputPlayerPassword;
    public Text loginMessage, errorInText;
    public GameObject errorIn, errorUp;
    public static Login instance;
    public static bool isBusy = false;
    private void Start()
    {
        instance = this;
        if ((FindObjectOfType<Client>()) && FindObjectOfType<Client>().isConnected && AppSharedPreferences.getAccessToken() != string.Empty)
        {
            Screen.orientation = ScreenOrientation.Landscape;
            SceneManager.LoadScene("GameType");

        }
        else
        {
        }
    }
    private void Update()
    {
        // Runs every frame and hides the connection error as soon as a connected Client is found.
        if ((FindObjectOfType<Client>()) && FindObjectOfType<Client>().isConnected)
        {
            if (errorUp.activeInHierarchy)
            {
                errorUp.SetActive(false);
            }
        }
        else
        {

        }
    }

    public void loginToDBWrapper()
    {
        isBusy = true;
        // Backslashes are escaped before quotes so that the backslash added for a quote is not
        // doubled. Typing a"b gives a\"b, while the reverse order would give a\\"b, which ends the
        // JSON string early.
        string email = inputPlayerEmail.text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        string password = inputPlayerPassword.text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        string jsonData = "{\"email\":\"" + email + "\",\"password\":\"" + password + "\"}";
        FindObjectOfType<Client>().send("login|" + jsonData);

    }
    /// <summary>
    /// The only yield comes last, so all of the handling runs as soon as the coroutine starts. The
    /// reachability check does not return, so the responseCode branches below it still run
    /// afterwards.
    /// </summary>
    public IEnumerator loginResponse(string response)
    {
        JSON json = JsonUtility.FromJson<JSON>(response);

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            errorIn.SetActive(true);
            errorInText.text = "Something went wrong, try again later";
            isBusy = false;
        }

        if (json.responseCode == 200)
        {
            isBusy = false;
            AppSharedPreferences.userFromPreferences(response, json.token, json.token_type, json.user.id, json.user.biggestPot, json.user.name, json.user.level, json.user.email, json.user.profile_pic, json.user.games_played, json.user.chips, json.user.wins,json.user.country,json.user.created_at, json.user.updated_at);
            Screen.orientation = ScreenOrientation.Landscape;
            SceneManager.LoadScene("GameType");

        }
        else if (json.responseCode == 400)
        {
            Debug.Log("Invalid email");
            errorIn.gameObject.SetActive(true);
            errorInText.text = "Email or Password isn't correct";
            isBusy = false;

        }
        else
        {
            isBusy = false;
        }
        yield return null;

    }


}
