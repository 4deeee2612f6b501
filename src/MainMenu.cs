/*
 * Runs the start menu: it opens the server connection, switches between the main, login and
 * sign-up panels, and moves to the lobby once the player is both connected and logged in. Start
 * launches the connectToServer coroutine, which replaces any existing Client with a fresh one
 * built from clientPrefab. Update polls that Client every frame and loads GameType as soon as it
 * is connected and an access token is stored. switchOrientation flips the "portrait" player
 * preference (default 1), which is also read when choosing scenes. The int overload of
 * connectToServer reconnects on a given port and enters GamePlay_p when the new Client reports
 * that it is connected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MainMenu : MonoBehaviour
{
    public Text email;
    public Transform MainPanel, LoginPanel, signUpPanel;
    public Animator animator;
    public GameObject clientPrefab;
    private GameObject insentiate;
    private string hostAddress = "192.168.1.105";
    public GameObject errorUp;
    public static MainMenu instance;
    private void Start()
    {
        instance = this;
        // Keeps Update and coroutines running while the app is not focused.
        Application.runInBackground = true;

        StartCoroutine(connectToServer());
        if (PlayerPrefs.GetInt("portrait", 1) == 1)
        {
            Screen.orientation = ScreenOrientation.Landscape;
        }
        else if (PlayerPrefs.GetInt("portrait", 1) == 0)
        {
            Screen.orientation = ScreenOrientation.Landscape;
        }

        MainPanel.gameObject.SetActive(true);
        LoginPanel.gameObject.SetActive(false);
        signUpPanel.gameObject.SetActive(false);

    }
    private void Update()
    {
        // A connected Client plus a stored token loads GameType. When the Client is missing or not
        // connected, errorUp is shown only if a token is stored and is hidden otherwise.
        if ((FindObjectOfType<Client>()) && FindObjectOfType<Client>().isConnected)
        {
            if (AppSharedPreferences.getAccessToken() != string.Empty)
            {
                SceneManager.LoadScene("GameType");
            }
            else
            {
            }
        }
        else
        {
            if (AppSharedPreferences.getAccessToken() != string.Empty)
            {
                errorUp.SetActive(true);
            }
            else
            {
                errorUp.SetActive(false);

            }
        }
    }
    public void toggleLogin()
    {
        MainPanel.gameObject.SetActive(false);
        signUpPanel.gameObject.SetActive(false);
        LoginPanel.gameObject.SetActive(true);
    }
    public void toggleSignUp()
    {
        signUpPanel.gameObject.SetActive(true);
        MainPanel.gameObject.SetActive(false);
        LoginPanel.gameObject.SetActive(false);
        signUpPanel.gameObject.SetActive(true);
    }
    public void switchOrientation()
    {
        // An unset preference reads as 1, so the first call stores 0. Each later call flips the
        // value and reloads Menu_p.
        if (PlayerPrefs.GetInt("portrait", 1) == 1)
        {
            PlayerPrefs.SetInt("portrait", 0);
            Screen.orientation = ScreenOrientation.Landscape;
            SceneManager.LoadScene("Menu_p");
        }
        else if (PlayerPrefs.GetInt("portrait", 1) == 0)
        {
            PlayerPrefs.SetInt("portrait", 1);
            Screen.orientation = ScreenOrientation.Landscape;
            SceneManager.LoadScene("Menu_p");
        }
    }
    public IEnumerator connectToServer()
    {
        // Waits one second, then replaces any existing Client with a new instance of clientPrefab.
        // Any exception is only logged, and no retry follows.
        yield return new WaitForSeconds(1f);
        Debug.Log("Connecting.....");
        try
        {
            if ((FindObjectOfType<Client>()))
            {
                Destroy(FindObjectOfType<Client>().gameObject);

            }
            Client client = Instantiate(clientPrefab).GetComponent<Client>();
            client.id = FindObjectOfType<Client>().players.Count;
            client.isHost = true;
            GameState.inRoom = false;
            client.connectToServer(AppConst.hostAddress, AppConst.port);

        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }


    public IEnumerator connectToServer(int port)
    {

        yield return new WaitForSeconds(1f);

        try
        {
            // If no Client exists, FindObjectOfType returns null and this line throws. The catch
            // logs the error and no new Client is created.
            Destroy(FindObjectOfType<Client>().gameObject);

            Client client = Instantiate(clientPrefab).GetComponent<Client>();
            client.id = FindObjectOfType<Client>().players.Count;
            client.connectToServer(AppConst.hostAddress, port);
            Debug.Log("Client connected " + client.isConnected);

            // isConnected is read right after connectToServer returns. The room flag is set and
            // GamePlay_p is loaded only if it is already true at that point.
            if (client.isConnected)
            {

                GameState.inRoom = true;

                Debug.Log("GamePlay Type " + PlayerPrefs.GetInt("portrait", 1));
                if (PlayerPrefs.GetInt("portrait", 1) == 1)
                {
                    SceneManager.LoadScene("GamePlay_p");
                }
                else if (PlayerPrefs.GetInt("portrait", 1) == 0)
                {
                    SceneManager.LoadScene("GamePlay_p");
                }
            }
            
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
}
