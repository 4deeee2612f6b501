/*
 * Builds and drives the room lobby. LobbyScrolList asks the server for rooms with a getRooms
 * message, and roomResponse filters the reply by fullness and stake, collects the distinct stake
 * options for stackDropdown, and has AddLobbies fill contentPanel with pooled rows. Each row is a
 * lobbyRooms component whose Setup shows one room's name, blinds, buy-in, seat count, occupancy
 * bar and flag. Clicking a row copies the room into GameState and requests a port for it. The
 * filter and selectedStack fields persist between requests, so the toggles and the dropdown only
 * change them and call getAllRooms again, and each reply rebuilds the list from scratch.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class lobbyRooms : MonoBehaviour
{
    [Header("Lobby Room Prefab")]
    public Text name;
    public Text stakes;
    public Text min_max;
    public Text seat_limit;
    public Image roomplayerSldier;
    public Image roomImage;
    public Room1 item;
    public static int roomId;
    private LobbyScrolList scrollList;
    public static lobbyRooms instance;
    /// <summary>
    /// Setups the complete list view
    /// </summary>
    /// <param name="currentItem"></param>
    /// <param name="currentScrollList"></param>
    public void Setup(Room1 currentItem, LobbyScrolList currentScrollList)
    {
        instance = this;
        item = currentItem;
        this.name.text = item.name;
        this.stakes.text = item.min_blind + " / " + item.max_blind;
        this.min_max.text = item.min_buying.ToString();
        this.seat_limit.text = item.numberOfPlayers + " / " + item.seat_limit;

        this.scrollList = currentScrollList;
        // The occupancy fraction is players divided by seat_limit: a seat_limit of 6 with 3
        // players gives 1/6 × 3 = 0.5. With no players, fillAmount is left untouched, so the row
        // keeps whatever value its image already had.
        float i1 = (1f / item.seat_limit);

        int i2 = int.Parse(item.numberOfPlayers.ToString());
        float i3 = i1 * i2;
        if (item.numberOfPlayers == 0)
        {

        }
        else
        {
            roomplayerSldier.fillAmount = i3;
        }
        // An empty country_code loads the flags/null sprite. Any other code loads the sprite named
        // after that code from Resources/flags.
        if (currentItem.country_code == string.Empty)
        {
            this.roomImage.sprite = Resources.Load<Sprite>("flags/null");
        }
        else
        {
            this.roomImage.sprite = Resources.Load<Sprite>("flags/" + currentItem.country_code);
        }

    }

    /// <summary>
    /// Handles the actual click functionality
    /// </summary>
    public void HandleClick()
    {
        GetComponent<AudioSource>().Play();
        LoadingScreen loadingScreen = GameObject.Find("HUD").GetComponent<LoadingScreen>();
        loadingScreen.showloading();
        // These static fields outlive this row and the scene load, carrying the room id, buy-in
        // range, blinds and game type forward.
        roomId = item.id;
        Debug.Log("ROOOOOM ID" + roomId);
        GameState.currentRoom = item.id;
        GameState.currentRoomBuying = item.min_buying;
        GameState.maxCurrentRoomBuying = item.max_buying;
        GameState.smallBlindAmount = item.min_blind;

        GameState.currentRoomType = 1;
        GameState.currentGameType = item.game_type;
        GameState.bigBlindAmount = item.max_blind;

        // The message format is getPort|<access token>|<room id>.
        AppConst.sendData("getPort|" + AppSharedPreferences.getAccessToken() + "|" + item.id);
    }

    IEnumerator waittillroomloads()
    {
        // Waits two seconds, then loads GamePlay_p.
        yield return new WaitForSeconds(2.0f);
        Debug.Log("GamePlay Type " + PlayerPrefs.GetInt("portrait", 1));
        SceneManager.LoadScene("GamePlay_p");

    }

}


public class LobbyScrolList : MonoBehaviour
{

    /// <summary>
    /// Reset in Start and replaced on every successful reply. AddLobbies and DelayedRooms read its
    /// Count.
    /// </summary>
    public static List<Room1> itemList;
    public Transform contentPanel;
    public SimpleObjectPool buttonObjectPool;
    public WWWForm form;
    public Dictionary<string, string> headers;
    public byte[] rawData;
    public float positionY = -42;
    public Toggle FullToggle;
    public Toggle emptyToggle;
    public Dropdown stackDropdown;
    public static LobbyScrolList instance;
    /// <summary>
    /// filter is "all", "full" or "empty" as set by tableFilter. selectedStack is "All" or a
    /// "min/max" blind label taken from the dropdown.
    /// </summary>
    string filter = "all";
    string selectedStack = "All";
    List<string> m_DropOptions = new List<string>();

    /// <summary>
    /// Index of the next row that DelayedRooms will start; AddLobbies resets it to 1.
    /// </summary>
    int LobbyCount = 1;

    private void Start()
    {
        instance = this;
        itemList = new List<Room1>();
        // Login.isBusy stays raised until roomResponse handles the reply.
        Login.isBusy = true;
        getAllRooms();
        stackDropdown.onValueChanged.AddListener((delegate
        {
            DropdownValueChanged(stackDropdown);
        }));

    }

    public void getAllRooms()
    {
        string game;

        // A getNHL value of 0 selects "plo" rooms and any other value selects "nhl". The second
        // field of the message is always "0".
        if (AppSharedPreferences.getNHL() == 0)
        {
            game = "plo";

        } else
        {
            game = "nhl";
        }

        Debug.Log("getRooms|" + "0" + "|" + game);
        AppConst.sendData("getRooms|" + AppSharedPreferences.getAccessToken() + "|" + "0" + "|" + game);

    }

    public IEnumerator roomResponse(string response)
    {
        yield return null;
        Item lobby = JsonUtility.FromJson<Item>(response);

        // JsonUtility also leaves responseCode at 0 when the reply has no such field, so that kind
        // of reply logs the player out just like a 400.
        if (lobby.responseCode == 400 || lobby.responseCode == 0)
        {
            logOut();
            Login.isBusy = false;
        }
        else
        {
            itemList = new List<Room1>();
            m_DropOptions = new List<string>();
            m_DropOptions.Add("All");
            Debug.Log(lobby.rooms.Length);
            Login.isBusy = false;

            for (int i = 0; i < lobby.rooms.Length; i++)
            {
                // Stake options keep first-seen order after "All": rooms at 10/20, 10/20 and
                // 50/100 give All, 10/20, 50/100. Options come from every room, before any
                // filtering is applied.
                if (!m_DropOptions.Contains(lobby.rooms[i].min_blind + "/" + lobby.rooms[i].max_blind))
                {
                    m_DropOptions.Add(lobby.rooms[i].min_blind + "/" + lobby.rooms[i].max_blind);
                }

                bool addItem = false;
                // Partly filled rooms are always listed; only completely full or empty rooms
                // depend on the filter that tableFilter sets.
                if (lobby.rooms[i].seat_limit != lobby.rooms[i].numberOfPlayers && lobby.rooms[i].numberOfPlayers != 0)
                {
                    addItem = true;
                }
                else
                {

                    // With filter "all", both full and empty rooms pass. A room with seat_limit 0
                    // and no players counts as both, so it passes under any filter.
                    if (lobby.rooms[i].seat_limit == lobby.rooms[i].numberOfPlayers && filter != "empty")
                    {
                        addItem = true;
                    }
                    if (lobby.rooms[i].numberOfPlayers == 0 && filter != "full")
                    {
                        addItem = true;
                    }

                }

                // The stake filter runs after the fullness checks and can only remove rooms, never
                // add them.
                if (addItem && selectedStack != "All" && selectedStack != lobby.rooms[i].min_blind + "/" + lobby.rooms[i].max_blind)
                {
                    addItem = false;
                }


                if (addItem)
                {

                    // Each room from the reply is copied field by field. The four string slots and
                    // the int before country_code are filled with empty strings and 0.
                    itemList.Add(new Room1(lobby.rooms[i].id, lobby.rooms[i].name,
                        lobby.rooms[i].min_buying, lobby.rooms[i].max_buying,
                        lobby.rooms[i].min_blind, lobby.rooms[i].max_blind, lobby.rooms[i].seat_limit,
                        lobby.rooms[i].numberOfPlayers, string.Empty, string.Empty,
                        string.Empty, string.Empty, 0, lobby.rooms[i].country_code, lobby.rooms[i].game_type));
                }
            }

            stackDropdown.ClearOptions();
            stackDropdown.AddOptions(m_DropOptions);

            AddLobbies();

        }
    }
    void AddLobbies()
    {
        foreach (Transform child in contentPanel.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        for (int i = 0; i < itemList.Count; i++)
        {
            Room1 item = itemList[i];
            GameObject newButton = buttonObjectPool.GetObject();
            // Passing false keeps the pooled row's local position, rotation and scale under
            // contentPanel instead of preserving its world placement.
            newButton.transform.SetParent(contentPanel, false);

            lobbyRooms itemTable = newButton.GetComponent<lobbyRooms>();
            itemTable.Setup(item, this);
        }

      

        // The rows just added are the last lobbyContent children: Destroy is deferred to the end of
        // the frame, so old children still count here.
        for (int i = 0; i < itemList.Count; i++)
        {
            // Animators are disabled here so that no row animates until DelayedRooms turns it back
            // on.
            GameObject.FindWithTag("lobbyContent").transform.GetChild(contentPanel.childCount - itemList.Count + i).GetComponent<Animator>().enabled = false;
        }


 


        LobbyCount = 1;
        // LobbyCount starts at 1 because the first coroutine handles index 0 itself.
        if (itemList.Count > 0) StartCoroutine(DelayedRooms(0));
    }

    /// <summary>
    /// Turns the row animators back on one by one, 0.1 s apart, for a staggered entrance.
    /// </summary>
    IEnumerator DelayedRooms(int k)
    {
       
            yield return new WaitForSeconds(0.1f);
            GameObject.FindWithTag("lobbyContent").transform.GetChild(k).GetComponent<Animator>().enabled = true;
        // StartCoroutine runs the next call up to its wait before returning, so LobbyCount is
        // incremented before it is read again. With three rows: index 0 runs at 0.1 s, starts
        // index 1 and sets LobbyCount to 2. Index 1 runs at 0.2 s, starts index 2 and sets it to
        // 3. Index 2 runs at 0.3 s and stops there, because 3 is not below 3.
        if (LobbyCount < itemList.Count)
        {
            StartCoroutine(DelayedRooms(LobbyCount));
            LobbyCount++;
        }
    }

    public void logOut()
    {
        // DeleteAll clears every stored preference, so the reads of "portrait" that follow see the
        // default 1 and the first branch loads Menu_p.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        

        if (PlayerPrefs.GetInt("portrait", 1) == 1)
        {
            SceneManager.LoadScene("Menu_p");

        }

        if (PlayerPrefs.GetInt("portrait", 1) == 0)
        {
            SceneManager.LoadScene("Menu_p");

        }

    }
    IEnumerator Wait()
    {
        // Waits five seconds, then requests the room list again.
        yield return new WaitForSeconds(5.0f);

        getAllRooms();

    }

    public void tableFilter()
    {

        // Only a single toggle switched on picks "full" or "empty"; both on or both off leave
        // "all".
        filter = "all";
        if (FullToggle.isOn && !emptyToggle.isOn)
        {
            filter = "full";

        }
        if (emptyToggle.isOn && !FullToggle.isOn)
        {
            filter = "empty";
        }
        getAllRooms();
    }


    void DropdownValueChanged(Dropdown valueChange)
    {
        Debug.LogError(m_DropOptions.Count + "--" + valueChange.value);
        // Updates selectedStack only when the index falls inside m_DropOptions, or when only "All"
        // exists. It then requests the rooms again so the stake filter applies to a fresh list.
        if (m_DropOptions.Count == 1 || m_DropOptions.Count > valueChange.value)
        {
            Debug.LogError(m_DropOptions[valueChange.value]);
            selectedStack = m_DropOptions[valueChange.value];
            getAllRooms();

        }
    }
}
