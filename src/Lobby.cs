/*
 * Runs the game-type, lobby and in-game menu screens. It shows the player's chips and level, opens
 * and closes the many panels, and exchanges pipe-separated text commands with the server through
 * AppConst.sendData. Each request such as "leaderboard|token" has a public coroutine such as
 * leaderBoardList, emailResponse, getTournament or userDetailResponse that takes the JSON reply,
 * parses it with JsonUtility, updates stored player data or fills pooled list items, and clears
 * Login.isBusy. Player values live in PlayerPrefs and AppSharedPreferences, and Update copies
 * chips and level from PlayerPrefs into the header every frame. A coroutine that restarts itself
 * keeps reconnecting the Client socket, either to the current room port or to the default server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System.Collections.Generic;
using System.Collections;
using Facebook.Unity;
using System;
using System.Text;

public class Lobby : MonoBehaviour
{
    // Header
    [Header("Other UI Elements")]
    public Image logo;
    public Text totalChipsText;
    public Text TopupTotalChips;
    public Text TopupCalcChips;
    public Text headerlevelText;
    public Transform profilePanel;
    public Transform careerPanel;
    public GameObject topupPanel;

    public Slider topupSlider;
    public Transform storepanel;
    public GameObject rewardPanel;
    public GameObject postrewardPanel;
    public GameObject postrewardContent;
    public GameObject confirmlogout;
    public GameObject leaveRoom;
    public GameObject settingPanel;
    public GameObject passwordPanel;
    public GameObject chooseImagePanel;
    public GameObject chatPanel;
    public GameObject handPanel;
    public GameObject handDetail1;
    public GameObject handDetail2;
    public GameObject profitlossPanel;
    public GameObject profitlossPanelTerminator;
    public GameObject chatoverlay;
    /// <summary>
    /// Room picked by playNow; it is written only when a draw succeeds and is read straight after
    /// to fill GameState.
    /// </summary>
    private Room1 item;
    public GameObject lobbyPanel;
    public GameObject noticePanel;
    public GameObject tournamentPanel;

    public Transform LBPanel;
    public Transform shopPanel;
    private LobbyScrolList scrollList;
    /// <summary>
    /// Day number from the last dayCheck call, 1 to 7 when a reward is shown; getReward indexes
    /// ParentR2Images with rewardDay - 1, so dayCheck must have run with a nonzero day before the
    /// reward is claimed.
    /// </summary>
    int rewardDay;
    /// <summary>
    /// Also flipped by toggleReward, so closeProfile_window resets the state that toggleReward uses
    /// for the reward panel.
    /// </summary>
    bool isProfileShow;
    bool isStoreShow;
    bool isLBShow;
    /// <summary>
    /// Set by getReward after the claim is sent and never cleared in this class, so each Lobby
    /// instance sends at most one daily-reward claim.
    /// </summary>
    bool rewardCollected;
    /// <summary>
    /// Static read filter for notices: emailResponse keeps only notices whose is_read equals it;
    /// unReadMessage sets it to 0 and readMessage sets it to 1.
    /// </summary>
    public static int status;
    /// <summary>
    /// Static flag that Start resets to false and SubmitTopUpPanel sets to true.
    /// </summary>
    public static bool toppedup;
    RootObject json;
    /// <summary>
    /// These three arrays are indexed with day - 1 for days 1 to 7, so each needs at least seven
    /// entries for a day-7 reward to be shown and claimed.
    /// </summary>
    public Image[] RewardsImages;
    public Image[] ParentRImages;
    public Image[] ParentR2Images;
    public Image notificationIcon;

    [Header("Settings")]
    public Toggle soundToggle;
    public Toggle vibrationToggle;

    [Header("Player Profile Panel UI Elements")]
    public Text nameText;
    public Text joinDateText;
    public Text chipsText;
    public Text handsPlayedText;
    public Text bigPotText;
    public Text levelText;
    public Text totalwins;
    public Image profileImage;
    public GameObject chatbtn;

    [Header("For Leader Board")] // attributes to add headers 
    public List<LB> itemList; // list of data to populate
    public Transform contentPanel; // reference to the content panel that buttons will go into
    public SimpleObjectPool buttonObjectPool; // reference to the button pool

    [Header("For Notices")] // attributes to add headers 
    public List<Messages> noticeList; // list of data to populate
    public Transform noticeContentPanel; // reference to the content panel that buttons will go into
    public SimpleObjectPool noticeObjectPool; // reference to the button pool

    [Header("For Tournament")]
    public Transform tournamentContentPanel; // reference to the content panel that buttons will go into
    public SimpleObjectPool tournamentObjectPool; // reference to the button pool


    private WWWForm form;
    public Dictionary<string, string> headers;
    public byte[] rawData;

    /// <summary>
    /// Chip amount dayCheck chose for the current day, which getReward sends with the claim; it
    /// stays 0 if no nonzero day arrived.
    /// </summary>
    int rewardedChips;
    /// <summary>
    /// Last rounded top-up amount from ChangeTopUpAmount; it keeps its old value whenever the
    /// conditions there are not met.
    /// </summary>
    public int newcalcValue;

    [Header("Change Password")]
    public InputField oldPass;
    public InputField newPass;
    public InputField confirmPass;
    public Text errorChangePass;

    /// <summary>
    /// Static so the chosen room id is still available after playNow loads the game scene.
    /// </summary>
    public static int roomId = 0;
    public static Lobby instance;
    public GameObject client;
    /// <summary>
    /// Setting instance first makes the component reachable through Lobby.instance before any other
    /// setup runs. The scene name then decides the work: Lobby_p shows either the room lobby with
    /// its logo or the tournament list, and GameType asks for the daily reward and then for user
    /// details.
    /// </summary>
    void Start()
    {
        instance = this;
        toppedup = false;
        checkSocket();
        if ((SceneManager.GetActiveScene().name)=="Lobby_p")
        {
            // A stored "tournament" value of 0 shows the normal room lobby and 1 opens the
            // tournament list; any other value leaves both panels as they are in the scene.
            if (PlayerPrefs.GetInt("tournament")==0)
            {
                lobbyPanel.SetActive(true);
                // The logo follows the stored game type: 1 loads the nhllogo texture, 0 loads
                // plologo, and other values keep the sprite set in the scene.
                if (AppSharedPreferences.getNHL() == 1)
                {
                    logo.sprite = Resources.Load<Sprite>("Textures/nhllogo");
                }
                else if (AppSharedPreferences.getNHL() == 0)
                {
                    logo.sprite = Resources.Load<Sprite>("Textures/plologo");
                }
            }
            else if (PlayerPrefs.GetInt("tournament") == 1)
            {
                toggleTournament(true);
            }
        }
        // Not every scene has the leave-room dialog, so Unity's null check skips the call where
        // the field is unassigned.
        if (leaveRoom)
        {
            leaveRoom.SetActive(false);
        }
        string chip = kiloFormat(PlayerPrefs.GetInt("chips"));
        totalChipsText.text = chip;
        headerlevelText.text = PlayerPrefs.GetInt("level").ToString();
        // The panel is hidden with alpha rather than SetActive(false). It stays active, so later
        // GameObject.Find calls, which return only active objects, can still find it, for example
        // in closeMsg_window.
        if (GameObject.Find("emailMessagePanel"))
        {
            GameObject.Find("emailMessagePanel").GetComponent<CanvasGroup>().alpha = 0;
        }


        // The reward check goes out at once, while userDetail waits two seconds in Waituserdetail
        // before it is sent.
        if ((SceneManager.GetActiveScene().name) == "GameType")
        {
            isReward();
            StartCoroutine(Waituserdetail());
        }

        if(!FindObjectOfType<Client>().isConnected)
        {
            StartCoroutine(MainMenu.instance.connectToServer());
        }


    }

    /// <summary>
    /// Asks for notices again after five seconds. PopulateEmail starts this after every fill, so
    /// the list refreshes about every five seconds for as long as replies keep reaching
    /// emailResponse.
    /// </summary>
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(5);
        getEmails(status);
    }

    IEnumerator Waituserdetail()
    {
        yield return new WaitForSeconds(2);
        userDetail();
    }

    /// <summary>
    /// Header chips and level are read from PlayerPrefs every frame, so anything that writes those
    /// keys shows up on the next frame without a direct call.
    /// </summary>
    void Update()
    {
        headerlevelText.text = PlayerPrefs.GetInt("level").ToString();
        string chip = kiloFormat(PlayerPrefs.GetInt("chips"));
        totalChipsText.text = chip;
        // Only the gameplay scene has a top-up panel, so only there is its total-chips label kept
        // in step with the header.
        if ((SceneManager.GetActiveScene().name) == "GamePlay_p")
        {
            TopupTotalChips.text = chip;
        }
    }
    public void ChangeTopUpAmount(Text toptupAmount)
    {

        // An amount is worked out only when the player's stored chips reach the room's maximum
        // buy-in and the chips at the table are still below it. Otherwise the labels and
        // newcalcValue keep their old values.
        if (AppSharedPreferences.getChips() >= GameState.maxCurrentRoomBuying)
        {
            if (GameState.personalChips < GameState.maxCurrentRoomBuying)
            {
                float value;
                // The slider scales the gap between the table chips and the maximum buy-in. For
                // example, with a maximum of 10000, 4000 at the table and the slider at 0.5, the
                // gap is 6000 and the amount is 3000.
                float topupvalue = GameState.maxCurrentRoomBuying - GameState.personalChips;
                value = topupSlider.value * topupvalue;
                // Math.Round with 0 digits uses round-half-to-even, so 2.5 becomes 2 and 3.5
                // becomes 4 before the value is shown and cast to int.
                value = (float)Math.Round(value, 0);
                TopupCalcChips.text = value.ToString();
                toptupAmount.text = value.ToString();
                newcalcValue = (int)value;
            }
        }

    }
    /// <summary>
    /// Posts the new chip total over HTTP with the stored token as the Authorization header. It
    /// waits for the reply and, on a 200 response code, stores the chip count the server sends back
    /// rather than the value that was sent.
    /// </summary>
    public IEnumerator updateChips(int chips)
    {
        headers = new Dictionary<string, string>();
        headers.Add("Authorization", AppSharedPreferences.getToken());
        // The number is sent as a JSON string, so 1500 becomes {"chips":"1500"}.
        string data = "{\"chips\":" + "\"" + chips + "\"}";
        Debug.Log("updatechips :  " + data);
        byte[] pData = Encoding.ASCII.GetBytes(data.ToCharArray());
        // WWW with a body sends a POST request, and yielding it suspends the coroutine until the
        // download finishes.
        WWW output = new WWW(AppConst.updateChips, pData, headers);
        yield return output;

        string outputString = output.text;
        Debug.Log(outputString);
        
        updateChips uc = JsonUtility.FromJson<updateChips>(outputString);
        if (uc.responseCode == 200)
        {
            // int.Parse throws a FormatException if the returned chips string is not a whole
            // number, which ends the coroutine before anything is stored.
            AppSharedPreferences.setTotalChips(int.Parse(uc.chips));
        }
    }

   

    /// <summary>
    /// Tries up to itemList.Count random rooms from the shared lobby list. A room qualifies when
    /// its minimum buy-in is strictly below the player's stored chips and it has fewer than five
    /// players. Both branches below accept a room on that same player bound.
    /// </summary>
    public void playNow()
    {
        System.Random rnd = new System.Random();

        bool found = false;
        for (int i = 0; i < LobbyScrolList.itemList.Count; i++)
        {

            // Draws are made with replacement, so some rooms may be drawn twice and others never.
            // If no qualifying room turns up, or the list is empty, found stays false and no scene
            // is loaded.
            int ran1 = rnd.Next(0, LobbyScrolList.itemList.Count);
             if (LobbyScrolList.itemList[ran1].min_buying < AppSharedPreferences.getChips())
            {
                      if (LobbyScrolList.itemList[ran1].numberOfPlayers >= 0 && LobbyScrolList.itemList[ran1].numberOfPlayers < 5)
                    {
                         item = LobbyScrolList.itemList[ran1];
                     found = true;
                        break;
                    }

                 else if (LobbyScrolList.itemList[ran1].numberOfPlayers < 5)
                 {
                     item = LobbyScrolList.itemList[ran1];
                     found = true;
                     break;
                 }
            }

        }
        if (found)
        {
            // GameState is filled before LoadScene because the gameplay scene starts with the room
            // id, buy-in and blinds taken from here. The room's min_blind becomes the small blind
            // and max_blind the big blind.
            roomId = item.id;
            GameState.currentRoom = item.id;
            GameState.currentRoomBuying = item.min_buying;
            GameState.smallBlindAmount = item.min_blind;
            GameState.bigBlindAmount = item.max_blind;
            GameState.currentRoomType = 1;
            SceneManager.LoadScene("GamePlay_p");

        }
    }


    // Reward the user with chips
    // When the app starts  there is a check if the daily reward needs to be given
    public void dayCheck(int day)
    {
        // A day of 0 means no reward is due and changes nothing. Days 1 to 7 light the matching
        // image at index day - 1, set rewardedChips, clear the busy flag and open the reward
        // panel.
        rewardDay = day;
        Debug.Log("Day No " + day);
        if (day != 0)
        {
            RewardsImages[day - 1].gameObject.SetActive(true);
            ParentRImages[day - 1].GetComponent<Image>().color = Color.white;
            // Rewards grow by 500 a day for days 1 to 6, from 500 to 3000, and day 7 gives 10000.
            // A day outside 1 to 7 leaves rewardedChips unchanged.
            switch (day)
            {
                case 1: rewardedChips = 500;
                    break;
                case 2: rewardedChips = 1000;
                    break;
                case 3: rewardedChips = 1500;
                    break;
                case 4: rewardedChips = 2000;
                    break;
                case 5: rewardedChips = 2500;
                    break;
                case 6: rewardedChips = 3000;
                    break;
                case 7: rewardedChips = 10000;
                    break;
            }
            Debug.Log("New Reward!");
            Login.isBusy = false;
            rewardPanel.SetActive(true);
        }
    }


    // change the chips to shortened form
    public string kiloFormat(int num)
    {
        // Thresholds go from largest to smallest, and integer division drops the remainder. For
        // example, 123456789 becomes "123M", 12345678 becomes "12.3M", 1234567 becomes "1,234K",
        // 56789 becomes "56.8K" and 9999 becomes "9,999".
        if (num >= 100000000)
        {
            return (num / 1000000).ToString("#,0M");
        }

        if (num >= 10000000)
        {
            // From ten million up to below one hundred million, one decimal place is kept through
            // double division; "0.#" drops a trailing zero, so 20000000 shows as "20M".
            return (num / 1000000D).ToString("0.#") + "M";
        }

        if (num >= 100000)
        {
            return (num / 1000).ToString("#,0K");
        }
        if (num >= 10000)
        {
            return (num / 1000D).ToString("0.#") + "K";
        }

        // Values below 10000, including negatives, are shown in full with group separators from
        // the current culture.
        return num.ToString("#,0");
    }
    public void backtogameMode()
    {
        SceneManager.LoadScene("gamemode");
    }
    // Stores the chosen game, "plo" or "nhl", and opens its room list.
    public void chooseGameType(string game)
    {
        // Any value other than "nhl" stores 0, so "plo" and any unknown string are both saved as
        // 0.
        AppSharedPreferences.setNHL(game == "nhl" ? 1 : 0);
        GameState.currentGameType = game;
        SceneManager.LoadScene("Lobby_p");
    }
    public void toggleProfile()
    {
        // Fills the career labels from AppSharedPreferences rather than PlayerPrefs. The photo is
        // downloaded only when a stored profile picture path exists.
        nameText.text = AppSharedPreferences.getName();
        joinDateText.text = AppSharedPreferences.getCreatedAt();
        string chip = kiloFormat(AppSharedPreferences.getChips());
        chipsText.text = chip;
        handsPlayedText.text = AppSharedPreferences.getGamesPlayed().ToString();
        bigPotText.text = AppSharedPreferences.getBiggestPot().ToString();
        levelText.text = "LEVEL " + AppSharedPreferences.getlevel().ToString();
        totalwins.text = AppSharedPreferences.getWins().ToString();
        if(AppSharedPreferences.getProfilePic()!= string.Empty)
        { StartCoroutine(setImage(AppSharedPreferences.getProfilePic()));}

    }

    public void setProfile()
    {
        string chip = kiloFormat(PlayerPrefs.GetInt("chips"));
        totalChipsText.text = chip;
    }

    IEnumerator setImage(string imageUrl)
    {
        // The stored picture is a path relative to the uploads base URL, which is joined in front
        // of it.
        Debug.Log(AppConst.baseURLLiveUploadsU + imageUrl);
        WWW www = new WWW(AppConst.baseURLLiveUploadsU + imageUrl);
        
        yield return www;

        // Builds the sprite from the whole downloaded texture; new Vector2() puts the pivot at the
        // bottom-left corner.
        profileImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2());


    }
    // opening Reward Panel
    public void toggleReward()
    {
        // The reward panel and the lobby panel are always set to opposite states, so one hides
        // when the other shows.
        isProfileShow = !isProfileShow;
        rewardPanel.gameObject.SetActive(isProfileShow);
        lobbyPanel.gameObject.SetActive(!isProfileShow);
    }


    public void toggleShop()
    {
        // Only opens the shop; closing goes through closestore_window, which hides storepanel
        // rather than shopPanel.
        isStoreShow = true;
        shopPanel.gameObject.SetActive(isStoreShow);
    }
    public void toggleChat()
    {

        // On close, the chat panel plays its closing animation first and waitforchatClose
        // deactivates it 0.7 seconds later. The chat button and overlay change at once.
        if (chatPanel.active)
        {
            chatPanel.GetComponent<Animator>().SetBool("ChatBoxOn", false);
            StartCoroutine(waitforchatClose());
            chatbtn.SetActive(true);
            chatoverlay.SetActive(false);
        }
        else
        {
            chatbtn.SetActive(false);
            chatPanel.gameObject.SetActive(true);
            chatPanel.GetComponent<Animator>().SetBool("ChatBoxOn", true);
            chatoverlay.SetActive(true);
        }
    }

    IEnumerator waitforchatClose()
    {
        yield return new WaitForSeconds(0.7f);
        chatPanel.gameObject.SetActive(false);
    }

    public void toggleHandPanel()
    { 
        // Uses the same close pattern as chat: the animator bool drops first and waitforhandClose
        // deactivates the panel after 0.7 seconds.
        if (handPanel.active)
        {
            handPanel.GetComponent<Animator>().SetBool("HandBoxOn", false);
            StartCoroutine(waitforhandClose());
        }
        else
        {
            handPanel.gameObject.SetActive(true);
            handPanel.GetComponent<Animator>().SetBool("HandBoxOn", true);
        }
    }

    public void toggleProfitLossPanel(bool active)
    {
        // The terminator object is switched together with the animation, so it is active exactly
        // while the profit and loss box is meant to be open.
        profitlossPanel.GetComponent<Animator>().SetBool("ProfitLossBoxOn", active);
        profitlossPanelTerminator.SetActive(active);
    }

    IEnumerator waitforhandClose()
    {
        yield return new WaitForSeconds(0.7f);
        handPanel.gameObject.SetActive(false);
    }
    IEnumerator waitforprofitlossClose()
    {
        yield return new WaitForSeconds(0.7f);
    }

    // opening LB Panel

    public void toggleLB()
    {
        // The list is reset and old rows destroyed before the request, so leaderBoardList appends
        // to an empty list. Login.isBusy stays true until that reply arrives.
        isLBShow = true;
        LBPanel.gameObject.SetActive(isLBShow);
        itemList = new List<LB>();
        Login.isBusy = true;

        foreach (Transform child in contentPanel.transform) // this destorys the current panel
        {
            Destroy(child.gameObject);
        }
        getLeaderBoard();
    }
    public void toggleTournament(bool active)
    {
        // Shares isLBShow with the leaderboard. Old tournament rows are removed before
        // getTournaments, and getTournament clears the busy flag when the reply comes.
        isLBShow = true;

        tournamentPanel.gameObject.SetActive(active);
        Login.isBusy = true;

        foreach (Transform child in tournamentContentPanel.transform) // this destorys the current panel
        {
            Destroy(child.gameObject);
        }
        getTournaments();
    }
    public void toggleSettings()
    {
        settingPanel.SetActive(true);
    }
    public void toggleNotice()
    {
        // Opens the notices panel and clears old rows before asking the server, so only rows built
        // from the new reply are shown.
        noticePanel.gameObject.SetActive(true);
        noticeList = new List<Messages>();
        Login.isBusy = true;
        foreach (Transform child in noticeContentPanel.transform) // this destorys the current panel
        {
            Destroy(child.gameObject);
        }
        getEmails(0);
    }

    public void unReadMessage()
    {
        // Status has to change before the request, because emailResponse filters the reply with
        // whatever status holds when it runs.
        status = 0;
        foreach (Transform child in noticeContentPanel.transform) // this destorys the current panel
        {
            Destroy(child.gameObject);
        }
        getEmails(0);
    }

    public void readMessage()
    {
        status = 1;
        foreach (Transform child in noticeContentPanel.transform) // this destorys the current panel
        {
            Destroy(child.gameObject);
        }
        getEmails(0);
    }

    // opening ChangeImage Panel

    public void toggleImageOption()
    {
        chooseImagePanel.SetActive(true);
    }

    // opening ChangePassword Panel

    public void togglePassword()
    {
        passwordPanel.SetActive(true);
    }

    public void CancellogoutConfirm()
    {
        confirmlogout.SetActive(false);
    }
    public void logoutConfirm()
    {
        confirmlogout.SetActive(true);
    }

    public void ConfirmRoomLeave()
    {
        leaveRoom.SetActive(true);
    }

    public void CancelConfirmRoomLeave()
    {
        leaveRoom.SetActive(false);
    }

    public void OpenTopUpPanel()
    {
        // Resetting the slider to 0 makes the panel open with no top-up selected and the shown
        // amount at "0".
        topupSlider.value = 0;

        TopupCalcChips.text = "0";
        topupPanel.SetActive(true);
    }

    public void closeTopUpPanel()
    {
        topupPanel.SetActive(false);
    }

    public void SubmitTopUpPanel()
    {
        toppedup = true;
        topupPanel.SetActive(false);
    }

    // Logout
    public void logOut()
    {
        // Both orientation keys are read before DeleteAll and written back after it. A key that
        // was missing comes back as 0, because GetInt without a default returns 0.
        int portrait = PlayerPrefs.GetInt("portrait");
        int startorientation = PlayerPrefs.GetInt("startorientation");

        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        // restore the orientation settings after clearing all the player prefs
        PlayerPrefs.SetInt("startorientation", startorientation);
        PlayerPrefs.SetInt("portrait", portrait);
      
        // The two checks cover 0 and 1, and both load Menu_p, so after a logout that stored
        // portrait as 0 or 1 the menu scene always loads.
        if (PlayerPrefs.GetInt("portrait", 1) == 1)
        {
            SceneManager.LoadScene("Menu_p");
        }
        if (PlayerPrefs.GetInt("portrait", 1) == 0)
        {
            SceneManager.LoadScene("Menu_p");
        }


    }

    public void switchOrientation()
    {
        // Flips the stored layout. From 0 it sets portrait mode and loads GameType; from 1, or
        // with no key (default 1), it stores 0 and loads Lobby without setting Screen.orientation.
        if (PlayerPrefs.GetInt("portrait", 1) == 0)
        {
            PlayerPrefs.SetInt("portrait", 1);
            Screen.orientation = ScreenOrientation.Portrait;
            SceneManager.LoadScene("GameType");
        }
        else if (PlayerPrefs.GetInt("portrait", 1) == 1)
        {
            PlayerPrefs.SetInt("portrait", 0);
            SceneManager.LoadScene("Lobby");
        }
    }

    // close profile panel

    public void closeProfile_window()
    {
        isProfileShow = false;
        profilePanel.gameObject.SetActive(isProfileShow);
    }

    public void opencareerPanel()
    {
        careerPanel.gameObject.SetActive(true);
        // Opening the career panel refreshes its labels straight away through toggleProfile.
        toggleProfile();
    }

    public void ClosecareerPanel()
    {
        careerPanel.gameObject.SetActive(false);
    }

    public void openProfileCloseCareer()
    {
        careerPanel.gameObject.SetActive(false);
        profilePanel.gameObject.SetActive(true);
    }

    public void openCareerCloseProfile()
    {
        profilePanel.gameObject.SetActive(false);
        careerPanel.gameObject.SetActive(true);
    }

    // close notice panel

    public void closeNotice_window()
    {
        noticePanel.gameObject.SetActive(false);
    }

    public void closeTournament_window()
    {
        tournamentPanel.gameObject.SetActive(false);
    }

    //closing the message title new
    public void closeMsg_window()
    {
        // Hides the message panel without deactivating it: alpha 0 makes it invisible, and
        // blocksRaycasts false lets clicks reach what lies beneath.
        GameObject.Find("emailMessagePanel").GetComponent<CanvasGroup>().alpha = 0;
        GameObject.Find("emailMessagePanel").GetComponent<CanvasGroup>().blocksRaycasts = false;

  
    }

    // close store panel
    public void closestore_window()
    {
        isStoreShow = false;
        storepanel.gameObject.SetActive(isStoreShow);
    }
    //close chat panel
    public void closechat_window()
    {
        chatPanel.gameObject.SetActive(false);
    }
    // close reward panel
    public void closereward_window()
    {
        rewardPanel.gameObject.SetActive(false);
        // Restores the lobby's CanvasGroup alpha to full when the reward panel closes.
        lobbyPanel.gameObject.GetComponent<CanvasGroup>().alpha = 1f;
    }
    // close changeImage panel
    public void closechooseImage_window()
    {
        chooseImagePanel.SetActive(false);
    }
    // close LeaderBoard panel
    public void closeLB_window()
    {
        isLBShow = false;
        LBPanel.gameObject.SetActive(isLBShow);
    }

    // close settings panel
    public void closesetting_window()
    {
        settingPanel.SetActive(false);
    }

    // close Password panel
    public void closepassword_window()
    {
        passwordPanel.SetActive(false);
    }

    // Settings

    // sound in the game

    public void toggleSound()
    {
        Debug.Log("sound is " + soundToggle.isOn);
        if (soundToggle.isOn)
        {
            // AudioListener.volume is global, so muting here silences every audio source in the
            // game until the toggle is turned back on.
            AudioListener.volume = 1;
        }
        else
        {
            AudioListener.volume = 0;
        }
    }

    // vibration in the game

    public void toggleVibration()
    {
        Debug.Log("Vibration is" + vibrationToggle.isOn);
        if (vibrationToggle.isOn)
        {
            // Stores the choice as 1 or 0 under "vibrate".
            PlayerPrefs.SetInt("vibrate", 1);
        }
        else
        {
            PlayerPrefs.SetInt("vibrate", 0);
        }
    }


    public void topUp(int chips)
    {
        // Busy stays true until the string overload below handles the reply; the command format is
        // "topUp|token|chips".
        Login.isBusy = true;
        AppConst.sendData("topUp|"+AppSharedPreferences.getAccessToken()+"|"+chips);
    }
    public IEnumerator topUp(string response)
    {
        // Each reply handler here first waits one frame, so its parsing and UI changes run on the
        // next frame rather than inside the call that started the coroutine.
        yield return null;
        string outputString = response;
        Debug.Log(outputString);
        updateChips uc = JsonUtility.FromJson<updateChips>(outputString);
        Login.isBusy = false;
        if (uc.responseCode == 200)
        {
            // On success only the chips at the table change; the player's stored total is left as
            // it is here.
            GameState.personalChips = uc.player_money;
        }
    }

    //change Password
    public void changePassword()
    {
        // Only the two new fields are compared, and they are compared untrimmed. The new password
        // is trimmed when sent, so "abc " typed twice passes the check and "abc" is sent.
        if (newPass.text == confirmPass.text)
        {
            Login.isBusy = true;
            string data = "{\"old_password\":\"" + oldPass.text + "\"," + "\"new_password\":\"" +newPass.text +"\"}";
            AppConst.sendData("changePassword|"+AppSharedPreferences.getAccessToken()+"|"+oldPass.text+"|"+newPass.text.Trim());
        }
        else
        {
            // Shown when the new and confirm fields differ; no request is sent and the busy flag
            // stays as it was.
            errorChangePass.text = "Password doesn't matche please try again !!";
        }
    }

    public IEnumerator changePass(string response)
    {
        yield return null;

        Debug.Log(response);
        JSON lb = JsonUtility.FromJson<JSON>(response);
        // The busy flag is cleared on both outcomes. On a non-200 code the panel stays open and
        // shows the server's responseMessage.
        if (lb.responseCode == 200)
        {
            Login.isBusy = false;
            passwordPanel.SetActive(false);
        }
        else
        {
            Login.isBusy = false;
            errorChangePass.text = lb.responseMessage;
        }
    }


    public void userDetail()
    {
        // The reply comes back to userDetailResponse, which stores the profile and refreshes the
        // header.
        AppConst.sendData("userDetails|"+AppSharedPreferences.getAccessToken());
    }

    public IEnumerator userDetailResponse(string jsonString)
    {
        yield return null;

        UserDetail json = JsonUtility.FromJson<UserDetail>(jsonString);
       Debug.Log("Response : " +jsonString);


        // A 400 response code is treated as a lost session: all preferences are wiped and the menu
        // scene loads. Any other code is used as profile data.
        if (json.responseCode == 400)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();

            SceneManager.LoadScene("Menu_p");
        }
        else
        {
       // Rewrites the stored profile from the reply. The access token, token type and id are
       // passed back from storage because the reply fields used here do not include them.
       AppSharedPreferences.userFromPreferences(jsonString, AppSharedPreferences.getAccessToken(), AppSharedPreferences.getTokenType(), AppSharedPreferences.getId(), json.user.biggest_pot, json.user.name,
                   json.user.level, json.user.email, json.user.profile_pic, json.user.games_played, json.user.chips, json.user.wins, json.user.country,
                   json.user.created_at, json.user.updated_at);

        setProfile();
        Debug.Log("Prefereneces Id: " + AppSharedPreferences.getId());
        Debug.Log("Prefereneces Name: " + AppSharedPreferences.getName());
        Debug.Log("Prefereneces Country: " + AppSharedPreferences.getCountry());
        Debug.Log("Prefereneces Games Played: " + AppSharedPreferences.getGamesPlayed());
        Debug.Log("Prefereneces Wins: " + AppSharedPreferences.getWins());
        Debug.Log("Prefereneces Chips: " + AppSharedPreferences.getChips());
        }

    }

    public void isReward()
    {
        Debug.Log("getDailyRewards");
        // The reply reaches isRewardResponse, which passes the day number to dayCheck.
        string response = "getDailyRewards|" + AppSharedPreferences.getAccessToken();
        AppConst.sendData(response);
    }

    public IEnumerator isRewardResponse(string response)
    {
        yield return null;

        Reward json = JsonUtility.FromJson<Reward>(response);
        Debug.Log("Daily Reward Status " + response);
        // The day number arrives in responseMessage; 0 means nothing is due.
        dayCheck(json.responseMessage);
    }


    private void getLeaderBoard()
    {
        AppConst.sendData("leaderboard|"+AppSharedPreferences.getAccessToken());
    }


    public IEnumerator leaderBoardList(string response)
    {
        yield return null;

        Debug.Log(response);
        LBoard lb = JsonUtility.FromJson<LBoard>(response);
        Debug.Log(lb.leaderBoard.Length);
        Login.isBusy = false;
        // Each leaderboard row becomes an LB entry appended to itemList, which toggleLB emptied
        // beforehand. AddData then builds one pooled row for each entry.
        for (int i = 0; i < lb.leaderBoard.Length; i++)
        {
            itemList.Add(new LB(lb.leaderBoard[i].name, lb.leaderBoard[i].level, lb.leaderBoard[i].profile_pic, lb.leaderBoard[i].games_played, lb.leaderBoard[i].wins, lb.leaderBoard[i].win_percentage, lb.leaderBoard[i].position));

        }
        AddData();

    }

    public void getEmails(int status)
    {
        // Requests every notice; read or unread filtering happens in emailResponse using the
        // static status field.
        AppConst.sendData("getNotices|"+ AppSharedPreferences.getAccessToken());
    }

    public IEnumerator emailResponse(string response)
    {
        yield return null;
        Notices email = JsonUtility.FromJson<Notices>(response);

        noticeList = new List<Messages>();
        Login.isBusy = false;
        for (int i = 0; i <email.notices.Count; i++)
        {
           // Keeps a notice only when its is_read value equals status. With status 0 only notices
           // whose is_read is 0 are listed.
           if(status == email.notices[i].is_read)
           {
               noticeList.Add(new Messages(email.notices[i].message, string.Empty, email.notices[i].id, email.notices[i].title, string.Empty,email.notices[i].is_read, email.notices[i].created_at,null));
           }
        }
        // The notification icon changes only while the unread filter is active. For example, with
        // status 0 and two matching notices it shows, with none it hides, and with status 1 it is
        // left alone.
        if(status == 0 && noticeList.Count > 0)
        {
            notificationIcon.gameObject.SetActive(true);
        }
        else if(status == 0 && noticeList.Count == 0)
        {
            notificationIcon.gameObject.SetActive(false);
        }
        PopulateEmail();

    }

    private void PopulateEmail()
    {
        // Rows are cleared again here, because the five-second refresh loop calls this without
        // going through toggleNotice, unReadMessage or readMessage.
        foreach (Transform child in noticeContentPanel.transform) // this deletes the older data
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < noticeList.Count; i++)/// item is stroed in this that has messages in it
        {                                               // after that it added in prefeb and then populated
            Messages item = noticeList[i];
            GameObject newButton = noticeObjectPool.GetObject();
            // Passing false to SetParent keeps the row's local layout values under the new parent
            // instead of preserving its world position.
            newButton.transform.SetParent(noticeContentPanel, false); // this set the button and make it as parent of content panel
            noticeItem rewardButton = newButton.GetComponent<noticeItem>();
            rewardButton.Setup(item);
        }

        // Each fill schedules the next notice request through Wait, which keeps the refresh loop
        // going.
        StartCoroutine(Wait());
    }
    public void getReward()
    {
        // The claim is sent only the first time, with the amount dayCheck chose, for example
        // "dailyRewards|token|1500" on day 3. Repeated taps still swap the image and run the
        // post-reward step.
        if (!rewardCollected)
        {
           AppConst.sendData("dailyRewards|"+AppSharedPreferences.getAccessToken()+"|"+rewardedChips);
            rewardCollected = true;

        }


        // The collected-state image comes from ParentR2Images at rewardDay - 1, so for day 3 it
        // uses index 2.
        postrewardContent.GetComponent<Image>().sprite = ParentR2Images[rewardDay - 1].sprite;
        StartCoroutine(waitforpostReward());

    }

    IEnumerator waitforpostReward()
    {
        // The reward panel stays up for one second, then hides, and the post-reward panel opens.
        yield return new WaitForSeconds(1f);
        rewardPanel.SetActive(false);
        postrewardPanel.SetActive(true);
    }
    public void hidepostreward()
    {
        postrewardPanel.SetActive(false);
    }

    public IEnumerator reward(string response)
    {
        yield return null;

        Debug.Log(response);
        JSON lb = JsonUtility.FromJson<JSON>(response);
        // On success userDetail is requested again so the stored chips include the reward; on any
        // other code nothing changes.
        if (lb.responseCode == 200)
        {
            rewardPanel.SetActive(false);
            userDetail();
        }
    }


    public void getTournaments()
    {
        string game_type;
            // A stored NHL value of 0 asks for "plo" tournaments and any other value asks for
            // "nhl".
            if (AppSharedPreferences.getNHL()==0)
            {
              game_type   = "plo";
            }
            else
            {
               game_type = "nhl";
            }
            AppConst.sendData("getTournaments|"+AppSharedPreferences.getAccessToken()+"|"+game_type);
    }

    public IEnumerator getTournament(string response)
    {
        List<Room1> tList = new List<Room1>();
        yield return null;
        Item item = JsonUtility.FromJson<Item>(response);

       // With no rooms, the else branch only clears the busy flag and the list stays empty.
       // Otherwise every room is copied into a Room1 and the list is built in one pass.
       if(item.rooms.Length > 0)
       {
            Debug.Log(item.rooms[0].name);
            for (int i = 0; i < item.rooms.Length; i++)
            {
                Login.isBusy = false;
                tList.Add(new Room1(item.rooms[i].id, item.rooms[i].name, item.rooms[i].min_buying, item.rooms[i].max_buying, item.rooms[i].min_blind,
                    item.rooms[i].max_blind, item.rooms[i].seat_limit, item.rooms[i].numberOfPlayers, item.rooms[i].picture, item.rooms[i].start_time,
                    item.rooms[i].end_time, item.rooms[i].time_left, item.rooms[i].is_start,item.rooms[i].country_code,item.rooms[i].game_type));

            }
             addTournament(tList);

        }
            else
        {
            Login.isBusy = false;
        }

       

    }

    /// <summary>
    /// Builds one pooled tournament row for each room, in reply order, under the tournament content
    /// panel.
    /// </summary>
    private void addTournament(List<Room1> list)
    {
        for (int i = 0; i < list.Count; i++)
        {

            Room1 item = list[i];

            GameObject newButton = tournamentObjectPool.GetObject();
            newButton.transform.SetParent(tournamentContentPanel, false);

            tournamentItem tournamentButton = newButton.GetComponent<tournamentItem>();
            tournamentButton.Setup(item);
        }

    }
    /// <summary>
    /// Builds one pooled leaderboard row for each entry in itemList, in list order.
    /// </summary>
    private void AddData()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            LB item = itemList[i];
            GameObject newButton = buttonObjectPool.GetObject();
            newButton.transform.SetParent(contentPanel, false);

            LeaderBoard rewardButton = newButton.GetComponent<LeaderBoard>();
            rewardButton.Setup(item);

        }
    }

    public void showHistory()
    {
        // The two hand-detail views are always switched as a pair, so exactly one of them is
        // active.
        handDetail1.SetActive(false);
        handDetail2.SetActive(true);
    }

    public void hideHistory()
    {
        handDetail1.SetActive(true);
        handDetail2.SetActive(false);
    }

    /// <summary>
    /// Starts one pass of the connection check; each pass calls this again when it ends, so the
    /// check repeats every two seconds for the life of the object.
    /// </summary>
    private void checkSocket()
    {
        StartCoroutine(isConnectedToRoom());
    }

    /// <summary>
    /// Runs at once when started, before the first yield. If the socket is down, it reconnects to
    /// the room's port while GameState says the player is in a room, and to the default server
    /// otherwise.
    /// </summary>
    IEnumerator isConnectedToRoom()
    {
        if (!FindObjectOfType<Client>().isConnected) // it is false
        {
            if (GameState.inRoom)
            {
                Debug.Log("CLient in Room");

                StartCoroutine(MainMenu.instance.connectToServer(GameState.roomPort));
            }
            else
            {
                Debug.Log("CLient not in Room");
                StartCoroutine(MainMenu.instance.connectToServer());
            }
        }

        // After two seconds the next pass starts as a new coroutine rather than through a loop.
        yield return new WaitForSeconds(2);
        checkSocket();
    }
}
