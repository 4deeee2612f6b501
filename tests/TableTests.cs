/*
 * Table scene tests in which one player uses the app and the others are Peer sockets that speak
 * the protocol directly. Table2 seats Bob at raw seat 1 of room 1 and brings Alice into the room,
 * either watching or seated at seat 0. Play then moves turns until a target round by making the
 * app's player check or call while Bob calls or folds. A watcher sees seats at their raw indices,
 * but a seated player's own seat is drawn at index 2, which moves Bob to 3. Each Peer is disposed
 * through using, which sends leaveRoom and frees the seat for the next test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class TableTests : Harness
{
    /// <summary>
    /// Read from the static instance on every access so that it follows scene reloads.
    /// </summary>
    static MyGameManager Game => MyGameManager.instance;

    /// <summary>
    /// Child 5 of a seat object holds its labels: child 1 is the name, child 2 the chips and child
    /// 3 an image.
    /// </summary>
    static string SeatText(int index, int child) => Game.name[index].transform.GetChild(5).GetChild(child).GetComponent<Text>().text;

    /// <summary>
    /// Finds a card by object name and returns its sprite name; "Back" means face down.
    /// </summary>
    static string Card(string name) => GameObject.Find(name).GetComponent<Image>().sprite.name;

    /// <summary>Bob sits at seat 1 over a socket; Alice watches the table, or sits at seat 0.</summary>
    static Peer Table2(bool sit, string email = "alice@example.com", string password = "alice123")
    {
        // Bob sits before Alice enters, so the table already shows him when it loads.
        Peer bob = new Peer("bob@example.com", "bob123").Sit(1, 1);
        EnterRoom(email, password, "plo", "Omaha Starter");
        if (sit)
        {
            Cmd("MyGameManager.sitToPlayWrapper(0)");
            // Waits for the player's own id, the preflop round, a current player and dealt cards,
            // which together mean a hand has started.
            Until(() => MyGameManager.roomPlayerId != 0 && GameState.currentRound == GameState.Rounds.isPreFlop && GameState.currentPlayerID != 0 && MyGameManager.cardsAssigned);
        }
        return bob;
    }

    /// <summary>Both players check or call until the round is reached; Bob folds when told to.</summary>
    static void Play(Peer bob, GameState.Rounds until, bool bobFolds = false)
    {
        // Twelve turns at most, so a hand that stops moving fails the assertion below instead of
        // looping forever.
        for (int i = 0; i < 12 && GameState.currentRound != until; i++)
        {
            int turn = GameState.currentPlayerID;
            // The app's player calls only when the last bet exceeds its own bet; Bob calls or
            // checks according to the table snapshot, or folds.
            if (turn == MyGameManager.roomPlayerId) Cmd(GameState.lastBetAmount > GameState.myBetAmount ? "Player.call()" : "Player.check()");
            else if (bobFolds) bob.Send("updateRoomPlayer|" + bob.Token + "|fold|" + bob.RoomPlayerId + "|0");
            else bob.Call();
            // The next turn starts only after the turn has moved on or the target round is
            // reached.
            Until(() => GameState.currentPlayerID != turn || GameState.currentRound == until);
        }
        Assert.Equal(until, GameState.currentRound);
    }

    [Fact]
    public void AWatcherSeesTheSeatsTheListsAndTheFreeSeats()
    {
        using Peer bob = Table2(false);
        Until(() => Game.name[1].activeSelf && SeatText(1, 1) == "Bob");
        // Bob's seat shows "1,000" chips and an image sprite named "gb".
        Assert.Equal(("1,000", "gb"), (SeatText(1, 2), Game.name[1].transform.GetChild(5).GetChild(3).GetComponent<Image>().sprite.name));
        Assert.Equal("Alice", Game.visitorcontentPanel.GetChild(0).GetComponent<visitorListItem>().userName.text);
        Assert.Equal("Bob", Game.profitlosscontentPanel.Cast<Transform>().Last().GetComponent<profitlossListItem>().userName.text);
        Assert.Equal("Blind 10 / 20", Game.blindText.text);
        // Only raw seat 1, Bob's seat, has no sit button.
        Assert.Equal(new[] { true, false, true, true, true }, Game.sitBtns.Select(b => b.activeSelf));
    }

    [Fact]
    public void SittingDrawsTheOwnSeatInTheMiddleWithTheCardsFaceUp()
    {
        using Peer bob = Table2(true);
        // Once Alice sits at raw seat 0, she is drawn at index 2 and Bob moves from 1 to 3.
        Until(() => Game.name[2].activeSelf && SeatText(2, 1) == "Alice" && SeatText(3, 1) == "Bob");
        // The player's own two cards turn face up, while Bob's stay face down.
        Until(() => Card("card2") != "Back" && Card("cardsss2") != "Back");
        Assert.Equal("Back", Card("card3"));
    }

    [Fact]
    public void SittingWithTooFewChipsOpensTheErrorPanel()
    {
        using Peer bob = Table2(false, "carol@example.com", "carol123");
        // Carol cannot afford the buy-in: the error panel opens at once and no room player id is
        // set.
        Cmd("MyGameManager.sitToPlayWrapper(0)");
        Assert.True(Game.errorPanel.activeSelf);
        Assert.Equal(0, MyGameManager.roomPlayerId);
    }

    [Fact]
    public void AHandRunsTheTimerTakesTheActionsAndDealsTheStreets()
    {
        using Peer bob = Table2(true);
        Frames(0.5);
        // The turn timer slider is already running half a second into the hand.
        Assert.True(Game.currentSlider.value > 0);
        Play(bob, GameState.Rounds.isFlop);
        Assert.Equal(3, Game.commonCards.Count);
        // The first three table cards must show the sprites named in the commonCards list.
        Until(() => Game.ComCard.Take(3).Select(c => c.GetComponent<Image>().sprite.name).SequenceEqual(Game.commonCards));
        // If Bob acts first on the flop, he calls so that the turn passes to Alice before she
        // bets.
        if (GameState.currentPlayerID != MyGameManager.roomPlayerId) { bob.Call(); Until(() => GameState.currentPlayerID == MyGameManager.roomPlayerId); }
        int pot = GameState.potAmount;
        Cmd("Player.betSlider.value = 20");
        Cmd("Player.Bet()");
        // A bet of 20 raises the pot by 20 and becomes the last bet.
        Until(() => GameState.potAmount == pot + 20 && GameState.lastBetAmount == 20);
        Play(bob, GameState.Rounds.isTurn);
        Assert.Equal(4, Game.commonCards.Count);
    }

    [Fact]
    public void AnArmedPreActionPlaysOnThePlayersTurn()
    {
        using Peer bob = Table2(true);
        if (GameState.currentPlayerID == MyGameManager.roomPlayerId) Cmd("Player.call()");
        Until(() => GameState.currentPlayerID == bob.RoomPlayerId);
        // Arms a pre-action while it is Bob's turn. After Bob calls, it plays on Alice's turn,
        // which shows as the index reset to -1 and the move to the flop.
        Cmd("Player.prebuttons(1)");
        Assert.True(Player.preControls);
        bob.Call();
        Until(() => Player.precontrollsIndex == -1 && GameState.currentRound == GameState.Rounds.isFlop, 5);
        Until(() => !Player.preControls && GameState.currentPlayerID == bob.RoomPlayerId);
        // Armed again while Bob is to act on the flop; 1.5 s later it must still be armed with
        // index 1, since Alice's turn has not come.
        Cmd("Player.prebuttons(1)");
        Frames(1.5);
        Assert.Equal((true, 1), (Player.preControls, Player.precontrollsIndex));
    }

    [Fact]
    public void AShortStackCallLocksTheCallButtonUntilTheTurnMoves()
    {
        using Peer alice = new Peer("alice@example.com", "alice123").Sit(4, 1);
        EnterRoom("bob@example.com", "bob123", "nhl", "Hold'em High");
        Cmd("MyGameManager.sitToPlayWrapper(0)");
        Until(() => MyGameManager.roomPlayerId != 0 && GameState.currentRound == GameState.Rounds.isPreFlop && GameState.currentPlayerID != 0 && MyGameManager.cardsAssigned);
        if (GameState.currentPlayerID == MyGameManager.roomPlayerId) Cmd("Player.call()");
        Until(() => GameState.currentPlayerID == alice.RoomPlayerId);
        // Roles swapped: Alice is the socket peer and tops up by 30,000 before going all in, so
        // Bob's call is larger than his stack.
        alice.Ask("topUp|" + alice.Token + "|30000", "topUp");
        alice.Send("updateRoomPlayer|" + alice.Token + "|allin|" + alice.RoomPlayerId + "|0");
        Until(() => GameState.currentPlayerID == MyGameManager.roomPlayerId && Player.instance.callBtn.interactable);
        Cmd("Player.call()");
        EngineHost.Step();
        // One frame after the call, the call button is locked.
        Assert.False(Player.instance.callBtn.interactable);
    }

    [Fact]
    public void AWatcherSeesChatCareersAndStreetsAtTheRawSeats()
    {
        using Peer alice = new Peer("alice@example.com", "alice123").Sit(1, 0);
        using Peer bob = new Peer("bob@example.com", "bob123").Sit(1, 4);
        EnterRoom("carol@example.com", "carol123", "plo", "Omaha Starter");
        // Carol watches, so Bob at raw seat 4 is drawn at index 4, and his career panel and chat
        // bubble both use that index.
        Until(() => SeatText(4, 1) == "Bob" && GameState.currentPlayerID != 0);
        Cmd("MyGameManager.showPlayerCareer(4)");
        Assert.Equal("Bob", Game.CareernameText.text);
        bob.Send("sendMessage|" + bob.Token + "|1|hi from seat four|1");
        Until(() => Game.contentPanel.childCount == 1);
        Assert.Equal("hi from seat four", Game.chathead[4].transform.Find("chathead").GetChild(0).GetComponent<Text>().text);
        // The two peers call on their own turns until the preflop ends; four turns at most.
        for (int i = 0; i < 4 && GameState.currentRound == GameState.Rounds.isPreFlop; i++)
        {
            int turn = GameState.currentPlayerID;
            (turn == bob.RoomPlayerId ? bob : alice).Call();
            Until(() => GameState.currentPlayerID != turn || GameState.currentRound != GameState.Rounds.isPreFlop);
        }
        Until(() => Game.ComCard.Take(3).Select(c => c.GetComponent<Image>().sprite.name).SequenceEqual(Game.commonCards));
    }

    [Fact]
    public void ShowdownShowsBothHandsPaysAndStartsTheNextHandClean()
    {
        using Peer bob = Table2(true);
        int round = MyGameManager.roundId;
        // Records the hand id and the history row count so that the showdown can be checked for
        // exactly one new entry.
        int history = Lobby.instance.handDetail2.transform.GetChild(0).GetChild(0).GetChild(0).childCount;
        Play(bob, GameState.Rounds.isShowdown);
        // At showdown the hands panel lists Bob at index 3 and Alice at index 4.
        Until(() => Game.HandsPanelDetails.activeSelf && Game.playerNames[3].text == "Bob" && Game.playerNames[4].text == "Alice");
        Assert.Equal(Game.handCards[0].sprite.name, Card("card2"));
        // Alice's seat, index 2, shows the win prefixed with "+".
        Until(() => Game.potwin[2].activeSelf);
        Assert.StartsWith("+", Game.potwin[2].transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal(history + 1, Lobby.instance.handDetail2.transform.GetChild(0).GetChild(0).GetChild(0).childCount);
        Until(() => MyGameManager.roundId != round && GameState.currentRound == GameState.Rounds.isPreFlop);
        // 3.5 s into the next hand, the first table card is hidden and reset to face down, so no
        // card is left over from the last hand.
        Frames(3.5);
        Assert.False(Game.ComCard[0].activeSelf);
        Assert.Equal("Back", Game.ComCard[0].GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void AChatLineShowsOverTheSendersSeatOnEveryClient()
    {
        using Peer bob = Table2(true);
        Cmd("MyGameManager.msgTextField.text = \"hello table\"");
        Cmd("MyGameManager.send_Message()");
        Until(() => Game.contentPanel.childCount == 1);
        // Alice's line appears over her own seat at index 2 and in the chat list, and Bob's socket
        // receives it too.
        Assert.Equal("hello table", Game.chathead[2].transform.Find("chathead").GetChild(0).GetComponent<Text>().text);
        Assert.Equal(("Alice", "hello table"), (Cmd("chatMessges.userName.text"), Cmd("chatMessges.message.text")));
        Assert.Contains("hello table", bob.Read("sendMessage"));
    }

    [Fact]
    public void ATopUpIsSentAtTheNextShowdown()
    {
        using Peer bob = Table2(true);
        Cmd("Lobby.OpenTopUpPanel()");
        Cmd("Lobby.topupSlider.value = 0.5");
        Cmd("Lobby.ChangeTopUpAmount(Lobby.TopupCalcChips)");
        int amount = Lobby.instance.newcalcValue;
        // A slider at 0.5 gives half the gap between the maximum buy-in and the current stack,
        // within 1 for rounding.
        Assert.InRange(amount, (GameState.maxCurrentRoomBuying - GameState.personalChips) / 2 - 1, (GameState.maxCurrentRoomBuying - GameState.personalChips) / 2 + 1);
        Cmd("Lobby.SubmitTopUpPanel()");
        int bobBet = 0;
        for (int i = 0; i < 4 && GameState.currentRound != GameState.Rounds.isShowdown; i++)
        {
            // Records Bob's bet before he folds, because Alice wins that bet.
            if (GameState.currentPlayerID != MyGameManager.roomPlayerId) bobBet = Table.players.Find(p => p.id == bob.RoomPlayerId).bet_amount;
            Play(bob, GameState.Rounds.isShowdown, true);
        }
        // The top-up is applied after the showdown: the stack becomes the 1,000 buy-in plus Bob's
        // lost bet plus the top-up, and the pending flag clears.
        Until(() => !Lobby.toppedup && GameState.personalChips == 1000 + bobBet + amount && !Login.isBusy);
    }

    [Fact]
    public void TheCareerPanelShowsTheSeatedPlayer()
    {
        using Peer bob = Table2(true);
        Cmd("MyGameManager.showPlayerCareer(3)");
        Assert.True(Game.CareerPanel.activeSelf);
        // Raw seat 3 is Bob's drawn index while Alice sits.
        Assert.Equal(("Bob", "LEVEL 2"), (Game.CareernameText.text, Game.CareerlevelText.text));
    }

    [Fact]
    public void StandingUpFreesTheSeatAndReturnsTheStack()
    {
        LogIn("alice@example.com", "alice123");
        Until(() => PlayerPrefs.GetString("response").Contains("\"user\"") && !PlayerPrefs.GetString("response").Contains("token"));
        int chips = PlayerPrefs.GetInt("chips");
        EnterRoomFromLobby();
        Cmd("MyGameManager.sitToPlayWrapper(0)");
        // Sitting moves 1,000 from the account to the seat; after standing up, the seat is freed,
        // the player is a visitor again, and a refresh returns the account to its original chips.
        Until(() => PlayerPrefs.GetInt("chips") == chips - 1000);
        Cmd("MyGameManager.standupPlayer()");
        Until(() => Game.sitBtns[2].activeSelf && MyGameManager.isVisitor && !Game.name[2].activeSelf);
        Cmd("Lobby.userDetail()");
        Until(() => PlayerPrefs.GetInt("chips") == chips);
    }

    static void EnterRoomFromLobby()
    {
        Cmd("Lobby.chooseGameType(\"nhl\")");
        Until(() => LobbyScrolList.itemList.Count > 0 && Object.FindObjectOfType<lobbyRooms>() != null);
        // Clicks whichever nhl room row is found first.
        Object.FindObjectOfType<lobbyRooms>().HandleClick();
        Until(() => Cmd("scene") == "GamePlay_p" && MyGameManager.instance && Game.visitorcontentPanel.childCount > 0);
    }

    [Fact]
    public void LeavingGoesBackToGameTypeOnTheLobbyConnection()
    {
        using Peer bob = Table2(false);
        Cmd("MyGameManager.removePlayerWrapper()");
        // Leaving reconnects to the lobby and returns to GameType with the in-room flag cleared.
        Until(() => Cmd("scene") == "GameType" && Cmd("Client.isConnected") == "True" && Lobby.instance);
        Assert.False(GameState.inRoom);
    }

    [Fact]
    public void TablePanelsOpenAndClose()
    {
        using Peer bob = Table2(false);
        Cmd("MyGameManager.ShowprofitlossPanel()");
        Assert.True(Game.profitlossPanel.activeSelf);
        Cmd("MyGameManager.HideprofitlossPanel()");
        Assert.False(Game.profitlossPanel.activeSelf);
        Cmd("MyGameManager.ShowplayerStatsPanel()");
        Assert.True(Game.playerStatsPanel.activeSelf);
        Cmd("MyGameManager.HideplayerStatsPanel()");
        Assert.False(Game.playerStatsPanel.activeSelf);
        Cmd("Lobby.toggleChat()");
        Assert.True(Lobby.instance.chatPanel.activeSelf);
        Cmd("Lobby.toggleHandPanel()");
        Assert.True(Lobby.instance.handPanel.activeSelf);
        Cmd("Lobby.showHistory()");
        Assert.True(Lobby.instance.handDetail2.activeSelf && !Lobby.instance.handDetail1.activeSelf);
        Cmd("Lobby.hideHistory()");
        Assert.True(Lobby.instance.handDetail1.activeSelf && !Lobby.instance.handDetail2.activeSelf);
        Cmd("MyGameManager.openTournamentPanel()");
        // The tournament panel opens and closes through an Animator bool rather than by making the
        // object active.
        Assert.True(GameObject.Find("tournamentStacks").GetComponent<Animator>().GetBool("openPanel"));
        Cmd("MyGameManager.closeTournamentPanel()");
        Assert.False(GameObject.Find("tournamentStacks").GetComponent<Animator>().GetBool("openPanel"));
    }

    [Fact]
    public void AVoiceMessageIsUploadedAndPlayedOnEveryClient()
    {
        using Peer bob = Table2(false);
        Cmd("MyGameManager.OnPointerDown()");
        // A two-second hold: the clip must last about that long, appear at voicehead 5, and reach
        // Bob's socket as an "audio" line with Alice's name.
        Frames(2);
        Cmd("MyGameManager.OnPointerUp()");
        Until(() => Game.voicehead[5].activeSelf && Game.chatAudioSource.clip != null);
        Assert.Contains("|-1|Alice", bob.Read("audio"));
        Assert.InRange(Game.chatAudioSource.clip.length, 1.8f, 2.4f);
        Assert.Equal("Alice", Cmd("chatMessges.userName.text"));
    }

    [Fact]
    public void AVoiceHoldUnderASecondIsEncodedButNotSent()
    {
        using Peer bob = Table2(false);
        string mp3 = Path.Combine(Application.persistentDataPath, "RecordingMP3.mp3");
        File.Delete(mp3);
        // A 0.3 s hold still writes a non-empty MP3 file, but after two more seconds the chat list
        // is still empty, so nothing was sent.
        Cmd("MyGameManager.OnPointerDown()");
        Frames(0.3);
        Cmd("MyGameManager.OnPointerUp()");
        Assert.True(new FileInfo(mp3).Length > 0);
        Frames(2);
        Assert.Equal(0, Game.contentPanel.childCount);
    }
}
