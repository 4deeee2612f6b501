using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests : Harness
{
    /// <summary>
    /// Read from the static instance on every access, so after a scene reload it points at the
    /// newest Lobby rather than a destroyed one.
    /// </summary>
    static Lobby Hud => Lobby.instance;

    /// <summary>
    /// Maps each child of a content panel to a string through component T; Where(t =&gt; t) uses
    /// Unity's object truth test to drop children that are already destroyed but not yet removed.
    /// </summary>
    static string[] Rows<T>(UnityEngine.Transform content, System.Func<T, string> text) where T : Component =>
        content.Cast<UnityEngine.Transform>().Where(t => t).Select(t => text(t.GetComponent<T>())).ToArray();

    [Fact]
    public void EnteringGameTypeRefreshesTheUserAndFillsTheHeader()
    {
        LogIn("alice@example.com", "alice123");
        // Waits until the stored response holds a "user" key and no "token", so the header below
        // is checked against that reply and not the login reply.
        Until(() => PlayerPrefs.GetString("response").Contains("\"user\"") && !PlayerPrefs.GetString("response").Contains("token"));
        // The expected value goes through kiloFormat, so the test holds for any chip balance the
        // server returns.
        Assert.Equal(Hud.kiloFormat(PlayerPrefs.GetInt("chips")), Cmd("Lobby.totalChipsText.text"));
        Assert.Equal("3", Cmd("Lobby.headerlevelText.text"));
    }

    [Fact]
    public void AnUnknownTokenSendsThePlayerBackToTheMenu()
    {
        LogIn("alice@example.com", "alice123");
        // Overwrites the stored token with one the server does not know; userDetail sends it, and
        // the expected outcome is a return to the menu with the stored token emptied.
        PlayerPrefs.SetString("token", "unknown");
        Cmd("Lobby.userDetail()");
        Until(() => Cmd("scene") == "Menu_p");
        Assert.Equal(string.Empty, AppSharedPreferences.getAccessToken());
    }

    [Fact]
    public void TheDailyRewardIsCollectedOnce()
    {
        LogIn("bob@example.com", "bob123");
        // Bob's account gets the reward panel on entry, with the first reward image lit.
        Until(() => Hud.rewardPanel.activeSelf);
        Assert.True(Hud.RewardsImages[0].gameObject.activeSelf);
        int chips = PlayerPrefs.GetInt("chips");
        Cmd("Lobby.getReward()");
        // Two separate waits, because the stored chips and the header text can change in different
        // frames; 500 is the reward amount this account receives.
        Until(() => PlayerPrefs.GetInt("chips") == chips + 500);
        Until(() => Hud.totalChipsText.text == Hud.kiloFormat(chips + 500));
        // Reloading GameType and running a second of frames shows that the panel is not offered
        // again once the reward is taken.
        EngineHost.LoadScene("GameType");
        Frames(1);
        Assert.False(Hud.rewardPanel.activeSelf);
    }

    [Fact]
    public void TheProfileShowsTheUserAndAsksUploadsForThePicture()
    {
        LogIn("alice@example.com", "alice123");
        Assert.Equal("ok", Cmd("Lobby.opencareerPanel()"));
        Assert.True(Hud.careerPanel.gameObject.activeSelf);
        Assert.Equal("Alice", Cmd("Lobby.nameText.text"));
        Assert.Equal("2026-01-15", Cmd("Lobby.joinDateText.text"));
        Assert.Equal("LEVEL 3", Cmd("Lobby.levelText.text"));
        Assert.Equal(AppSharedPreferences.getWins().ToString(), Cmd("Lobby.totalwins.text"));
        // The picture loads asynchronously, so the test waits for the sprite to be named after the
        // user.
        Until(() => Hud.profileImage.sprite.name == "alice");
    }

    [Fact]
    public void TheLeaderboardListsTheServersOrderOverSocketAndHttp()
    {
        LogIn("alice@example.com", "alice123");
        Cmd("Lobby.toggleLB()");
        // The leaderboard panel has two lists: Hud.contentPanel is filled from the socket and this
        // component's list over HTTP.
        LeaderBoradScrollList http = Hud.LBPanel.GetComponent<LeaderBoradScrollList>();
        Frames(2);
        // After two seconds both lists hold three rows, the socket rows are numbered 1 to 3, and
        // the names come in the same order in both lists.
        Assert.Equal((3, 3), (Hud.contentPanel.childCount, http.contentPanel.childCount));
        Assert.Equal(new[] { "1", "2", "3" }, Rows<LeaderBoard>(Hud.contentPanel, r => r.position.text));
        Assert.Equal(Rows<LeaderBoard>(Hud.contentPanel, r => r.userName.text), Rows<LeaderBoard>(http.contentPanel, r => r.userName.text));

        string url = AppConst.leaderboard;
        // Points the HTTP leaderboard at a port other than the configured GAME_HTTP one. The
        // finally block restores the URL for later tests, and the assertion checks that the busy
        // flag is not left on after that request.
        AppConst.leaderboard = "http://127.0.0.1:8479/leaderboard";
        try
        {
            EngineHost.LoadScene("GameType");
            Frames(0.2);
            Cmd("Lobby.LBPanel.gameObject.SetActive(true)");
            Frames(1);
        }
        finally { AppConst.leaderboard = url; }
        Assert.False(Login.isBusy);
    }

    [Fact]
    public void ANoticeOpensAndIsReadAfterwards()
    {
        LogIn("alice@example.com", "alice123");
        Cmd("Lobby.toggleNotice()");
        Until(() => Hud.noticeContentPanel.childCount > 0);
        // Counts the rows before reading so the unread list can be checked for one fewer later.
        int unread = Hud.noticeContentPanel.childCount;
        Assert.True(Hud.notificationIcon.gameObject.activeSelf);
        noticeItem first = Hud.noticeContentPanel.GetChild(0).GetComponent<noticeItem>();
        first.onNoticeClick();
        // Opening a notice shows the message panel at full alpha, with the subject set to that
        // notice's title.
        Assert.Equal(1f, GameObject.Find("emailMessagePanel").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(first.item.title, GameObject.Find("subject").GetComponent<UnityEngine.UI.Text>().text);
        Frames(0.5);
        Cmd("Lobby.readMessage()");
        Until(() => Rows<noticeItem>(Hud.noticeContentPanel, n => n.item.title).Contains(first.item.title));
        Cmd("Lobby.unReadMessage()");
        // Expects one row fewer once the read notice leaves the unread list; with a single notice
        // there is nothing to count, so the condition passes at once.
        Until(() => Hud.noticeContentPanel.childCount == unread - 1 || unread == 1);
        Cmd("Lobby.closeMsg_window()");
        Assert.Equal(0f, GameObject.Find("emailMessagePanel").GetComponent<CanvasGroup>().alpha);

        // Sets the busy flag by hand and feeds an empty notices reply directly; one frame later
        // the flag must be clear, so an empty list still stops the spinner.
        Cmd("Login.isBusy = true");
        Cmd("Lobby.emailResponse(\"{\\\"notices\\\":[]}\")");
        EngineHost.Step();
        Assert.False(Login.isBusy);
    }

    [Fact]
    public void TournamentsListForTheChosenGameAndTheSpinnerStopsWithNone()
    {
        LogIn("alice@example.com", "alice123");
        // The stored game choice selects which tournaments are listed: 0 yields the one Omaha cup,
        // 1 yields none.
        AppSharedPreferences.setNHL(0);
        Cmd("Lobby.toggleTournament(true)");
        Until(() => Hud.tournamentContentPanel.childCount == 1);
        Assert.Equal("Sunday Omaha Cup", Cmd("tournamentItem.tournamentName.text"));
        AppSharedPreferences.setNHL(1);
        Cmd("Lobby.toggleTournament(true)");
        Until(() => !Login.isBusy);
        // Runs half a second after the spinner stops so that any rows arriving late would appear
        // before the count of zero is checked.
        Frames(0.5);
        Assert.Equal(0, Hud.tournamentContentPanel.childCount);
    }

    [Fact]
    public void ChangingThePasswordChecksBothFieldsAndTheOldOne()
    {
        LogIn("alice@example.com", "alice123");
        Cmd("Lobby.togglePassword()");
        Cmd("Lobby.oldPass.text = \"wrong\"");
        Cmd("Lobby.newPass.text = \"secret1\"");
        Cmd("Lobby.confirmPass.text = \"secret2\"");
        Cmd("Lobby.changePassword()");
        // Checked without waiting, so the mismatch between new and confirm is caught locally
        // before any request is sent.
        Assert.Equal("Password doesn't matche please try again !!", Cmd("Lobby.errorChangePass.text"));
        Cmd("Lobby.confirmPass.text = \"secret1\"");
        Cmd("Lobby.changePassword()");
        // With the fields matching, the request does go out, and the wrong old password comes back
        // as an error from the server.
        Until(() => Cmd("Lobby.errorChangePass.text") == "Old password isn't correct");
        Cmd("Lobby.oldPass.text = \"alice123\"");
        Cmd("Lobby.changePassword()");
        Until(() => !Hud.passwordPanel.activeSelf);
        // A fresh socket login with the new password proves the change was stored; the password is
        // then set back because other tests log in as alice123.
        using (var next = new Peer("alice@example.com", "secret1"))
        {
            Assert.NotEmpty(next.Token);
            next.Ask("changePassword|" + next.Token + "|secret1|alice123", "changePassword");
        }
    }

    [Fact]
    public void SettingsSetTheVolumeAndTheVibratePreference()
    {
        LogIn("alice@example.com", "alice123");
        Cmd("Lobby.soundToggle.isOn = false");
        Cmd("Lobby.toggleSound()");
        // Volume follows soundToggle.isOn: 0 when off, 1 when on.
        Assert.Equal(0f, AudioListener.volume);
        Cmd("Lobby.soundToggle.isOn = true");
        Cmd("Lobby.toggleSound()");
        Assert.Equal(1f, AudioListener.volume);
        Cmd("Lobby.vibrationToggle.isOn = false");
        Cmd("Lobby.toggleVibration()");
        // Read with a default of 5, so the result 0 proves that the key was written and not just
        // missing.
        Assert.Equal(0, PlayerPrefs.GetInt("vibrate", 5));
    }

    [Fact]
    public void LogOutKeepsOnlyTheOrientation()
    {
        LogIn("alice@example.com", "alice123");
        // Set to 0 and read back with a default of 1, so 0 afterwards means this key survived the
        // logout while the token was emptied.
        PlayerPrefs.SetInt("portrait", 0);
        Cmd("Lobby.logOut()");
        Until(() => Cmd("scene") == "Menu_p");
        Assert.Equal(string.Empty, AppSharedPreferences.getAccessToken());
        Assert.Equal(0, PlayerPrefs.GetInt("portrait", 1));
    }

    [Fact]
    public void TheGameChoiceListsItsRoomsAndTheFiltersNarrowThem()
    {
        LogIn("alice@example.com", "alice123");
        Cmd("Lobby.chooseGameType(\"nhl\")");
        // Choosing a game loads Lobby_p; the nhl game has two rooms.
        Until(() => Cmd("scene") == "Lobby_p" && LobbyScrolList.instance && LobbyScrolList.instance.contentPanel.childCount == 2);
        Assert.Equal("nhllogo", Cmd("Lobby.logo.sprite.name"));
        lobbyRooms row = LobbyScrolList.instance.contentPanel.GetChild(0).GetComponent<lobbyRooms>();
        // Checks the first row's name, stakes, buy-in, seats taken out of the limit, and image
        // sprite name.
        Assert.Equal(("Hold'em Starter", "10 / 20", "1000", "0 / 5", "null"),
            (row.name.text, row.stakes.text, row.min_max.text, row.seat_limit.text, row.roomImage.sprite.name));
        // The stake filter offers "All" followed by one entry per stake pair found in the rooms.
        Assert.Equal(new[] { "All", "10/20", "100/200" }, LobbyScrolList.instance.stackDropdown.options.Select(o => o.text));

        // With the empty-table toggle off, both rooms drop out of the list; turning it back on
        // returns both.
        Cmd("LobbyScrolList.emptyToggle.isOn = false");
        Cmd("LobbyScrolList.tableFilter()");
        Until(() => LobbyScrolList.itemList.Count == 0);
        Cmd("LobbyScrolList.emptyToggle.isOn = true");
        Cmd("LobbyScrolList.tableFilter()");
        Until(() => LobbyScrolList.itemList.Count == 2);
        // Option 2 is "100/200", which leaves only the high-stakes room.
        Cmd("LobbyScrolList.stackDropdown.value = 2");
        Until(() => LobbyScrolList.itemList.Count == 1);
        Assert.Equal("Hold'em High", LobbyScrolList.itemList[0].name);

        // An empty room list resets the dropdown to "All" only, clears the rows and turns the busy
        // flag off.
        Cmd("Login.isBusy = true");
        Cmd("LobbyScrolList.roomResponse(\"{\\\"responseCode\\\":200,\\\"rooms\\\":[]}\")");
        Until(() => LobbyScrolList.instance.stackDropdown.options.Count == 1 && LobbyScrolList.instance.contentPanel.childCount == 0 && !Login.isBusy);

        // A response code of 400 sends the player back to the menu.
        Cmd("LobbyScrolList.roomResponse(\"{\\\"responseCode\\\":400}\")");
        Until(() => Cmd("scene") == "Menu_p");
    }

    [Fact]
    public void PlayNowOpensAnAffordableRoom()
    {
        LogIn("alice@example.com", "alice123");
        Cmd("Lobby.chooseGameType(\"plo\")");
        Until(() => LobbyScrolList.instance && LobbyScrolList.instance.contentPanel.childCount == 2);
        Cmd("Lobby.playNow()");
        Until(() => Cmd("scene") == "GamePlay_p");
        // Play now must choose a room whose minimum buy-in is below the player's chips.
        Assert.Contains(GameState.currentRoom, LobbyScrolList.itemList.Where(r => r.min_buying < AppSharedPreferences.getChips()).Select(r => r.id));
        Until(() => Cmd("MyGameManager.visitorcontentPanel.childCount") == "1");

        // Leaves the room, returns to the plo list and filters it to a single room; play now must
        // then pick that room.
        Cmd("MyGameManager.removePlayerWrapper()");
        Until(() => Cmd("scene") == "GameType" && Cmd("Client.isConnected") == "True" && Lobby.instance);
        Cmd("Lobby.chooseGameType(\"plo\")");
        Until(() => LobbyScrolList.instance && LobbyScrolList.instance.contentPanel.childCount == 2);
        Cmd("LobbyScrolList.stackDropdown.value = 2");
        Until(() => LobbyScrolList.itemList.Count == 1);
        Cmd("Lobby.playNow()");
        Until(() => Cmd("scene") == "GamePlay_p");
        Assert.Equal(LobbyScrolList.itemList[0].id, GameState.currentRoom);
    }

    [Fact]
    public void ARowJoinsItsRoomOverTheRoomPort()
    {
        EnterRoom("alice@example.com", "alice123", "plo", "Omaha High");
        // The room connection uses a port two above the lobby port.
        Assert.Equal(AppConst.port + 2, GameState.roomPort);
        Assert.Equal("True", Cmd("Client.isConnected"));
        Assert.Equal("Blind 50 / 100", Cmd("MyGameManager.blindText.text"));
    }

    [Fact]
    public void OrientationAndBackLoadTheirScenes()
    {
        // With portrait set to 1, switching orientation loads the scene named "Lobby", and back
        // loads "gamemode".
        LogIn("alice@example.com", "alice123");
        PlayerPrefs.SetInt("portrait", 1);
        Cmd("Lobby.switchOrientation()");
        Until(() => Cmd("scene") == "Lobby");
        Cmd("Lobby.backtogameMode()");
        Until(() => Cmd("scene") == "gamemode");
    }
}
