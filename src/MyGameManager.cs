/*
 * Runs the client side of one poker table. Requests go out through AppConst.sendData as
 * pipe-separated commands (join, room info, sit, stand up, leave, chat, voice), and the public
 * coroutines such as getRoomDetails(string), sitToPlayResponse and joinRoomResponse parse the JSON
 * replies with JsonUtility. getRoomDetails(string) is the hub. It keeps the parsed RootObject in
 * the json field, maps each server seat to a screen slot so the local player lands in slot 2,
 * deals or hides cards, runs the turn timer, and hands off to showCommonCards and showDownForAll.
 * Static round flags stop a board or showdown from animating twice. Start must run first, because
 * it sets instance, clears those flags and sends the join and room-info requests.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System.Text;
using UnityEngine.Networking;
using Facebook.Unity;

using NAudio;
using NAudio.Wave.WZT;
using NAudio.Lame;
	
public class MyGameManager : MonoBehaviour {
	/// <summary>
	/// Server seat number of the local player, or -1 while watching. getNewSeatIndex rotates seats
	/// around it, and getRoomDetails uses the raw seat numbers instead whenever it is -1.
	/// </summary>
	private int mySeat = -1;
	public bool visitor = true;
	/// <summary>
	/// Set to true by showDownForAll and cleared only on a pre-flop update in showCommonCards.
	/// While true, getRoomDetails starts no turn timer and does not call showDownForAll again, so
	/// one showdown is animated once.
	/// </summary>
	public static bool showdownBool=false;
	/// <summary>
	/// Screen slots (0 to 4) occupied in the latest room update. getRoomDetails rebuilds it partway
	/// through, so the clearing code before the rebuild still sees the previous update's slots. It
	/// also decides where sit buttons and bet chips appear.
	/// </summary>
	public List <int> currentRound = new List<int>();
	/// <summary>
	/// Room player id whose turn timer was started last. A change in the server's active player
	/// against this value is what stops the running timer.
	/// </summary>
	public int lastActivePlayerId = -1;
    /// <summary>
    /// Set in Start so other scripts can reach the live table manager.
    /// </summary>
    public static MyGameManager instance;
	public Button standupBtn;
	public Button topupBtn;
	public AudioClip haswin;
	private AudioSource audioSource;
	public GameObject HandsPanelDetails;
	public GameObject cardsDeck;
	public GameObject profitlossPanel;
	public GameObject playerStatsPanel;
	public AudioSource cardsAssignAudio;
	public Text assistText;
	public float positionY=-42f;
	public AudioSource turnAlert;

	/// <summary>
	/// Becomes true once hand cards have been dealt for the current hand and is cleared by
	/// showDownForAll. It gates bet labels and fold images and the one-time face-up drawing of the
	/// local hand.
	/// </summary>
	public static bool cardsAssigned;
	/// <summary>
	/// These three flags mark streets whose board cards have already been dealt, so repeated room
	/// updates on the same street do not replay the deal animation. They are reset on pre-flop and
	/// at showdown.
	/// </summary>
	public static bool flopBool;
	public static bool turnBool;
	public static bool riverBool;

	/// <summary>
	/// Server id of the hand in progress, copied from each room update where rounds.id is non-zero.
	/// </summary>
	public static int roundId;
	/// <summary>
	/// True while a Timerwait coroutine is counting down a player's turn. Every path that stops the
	/// timer clears it, which lets the next active player's timer start.
	/// </summary>
	public bool started=false;
	/// <summary>
	/// Marks that the turn alert sound has already played for the current turn, so Timerwait plays
	/// it once.
	/// </summary>
	public bool timeends;
	public GameObject errorPanel;

	public int[] activeSeats;
	
	//roomplayer id
	public static int roomPlayerId;
	/// <summary>
	/// Seat number of the local player.
	/// </summary>
	public static int seatNumber;
	public static string[] hand;
	public static string playerState;
	// bet amount
	public static int betAmount;
	
	public List<string> commonCards;
	
	private string accessToken;
	public Text potTxt;
	/// <summary>
	/// Side-pot badges indexed by the side-pot list order from the server, not by seat.
	/// </summary>
	public GameObject[] sidePot;
	public GameObject pot;
	
	/// <summary>
	/// Per-slot bet labels, indexed by screen slot after getNewSeatIndex.
	/// </summary>
	public GameObject[] bet;
	/// <summary>
	/// Per-slot "+amount" winner badges shown by delaypotwinner.
	/// </summary>
	public GameObject[] potwin;
	
	// Players
	public GameObject[] name;
	/// <summary>
	/// Per-slot turn-timer sliders. Timerwait fills the one for the active player from 0 to 30.
	/// </summary>
	public Slider[] slider;
	public GameObject[] RoundImage;
	public Animator CurrentAnimator;
	public Slider currentSlider;
	
	public GameObject[] sitBtns;
	public GameObject[] Betchips;
	public GameObject[] BetchipsTarget;
	// Fold Images
	public GameObject[] foldImage;
	public GameObject[] raisImage;
	public GameObject backcard4;
	public GameObject backcard5;
	public GameObject allBetchips;
	public GameObject chatScroll;
	public GameObject tPlayerRankPanel;

	float myTime;

	/// <summary>
	/// Handle of the running Timerwait coroutine, kept so StopCoroutine can end that exact instance
	/// when the turn moves or the hand ends.
	/// </summary>
	public IEnumerator TIE;

	/// <summary>
	/// Last room state parsed from the server. showDownForAll, checkbettingPlayers,
	/// showCommonCards, delaypotwinner, WaitForNextRound and showPlayerCareer all read it, so a
	/// room reply must have been parsed before they run.
	/// </summary>
	RootObject json;

	public InputField msgTextField;
	/// <summary>
	/// Set once getRoomDetails sees an active player outside showdown. It must be true for the
	/// first-sighting block to draw the local hand face up.
	/// </summary>
	private bool cardsavailable;
	public Animator[] animators;
	public Animator PotChipsanimator;
	public GameObject buttonPanel;
	private List<Messages> chatList=new List<Messages>();
	private List<Visitor> visitorsList=new List<Visitor>();
	private List<ProfitLoss> profitlossList=new List<ProfitLoss>();
	
	private List<TPlayer> tPlayerList=new List<TPlayer>();
	
	private int ExactID;
	
	private List<playerStats> playerstats=new List<playerStats>();
	private List<SidePotWinners> SidePotWinners=new List<SidePotWinners>();
	
	public Transform contentPanel;
	public Transform visitorcontentPanel;
	public Transform profitlosscontentPanel;
	public SimpleObjectPool buttonObjectPool;
	public SimpleObjectPool visitorsObjectPool;
	public SimpleObjectPool ProfitLossPool;
	
	//Tournament
	public Transform tcontentPanel;
	public SimpleObjectPool tPlayerObjectPool;
	
	public Text firstPrizeTxt;
	public Text secondPrizeTxt;
	public Text thirdPrizeTxt;
	public Text blindText;
	
	// Chat
	public InputField ChatField;
	public Button chatBtn;
	
	
	
	[Header ("Tournament Position")]
	public Text position;
	public Text playerName;
	private int forwardedseat;
	public Image playerPic;
	public GameObject tournamentPanel;
	
	[Header ("Gameplay buttons")]
	public Button callBtn;
	public Button foldBtn;
	public Button checkBtn;
	public Button confirmBtn;
	public Button allInBtn;
	public Button halfInBtn;
	public Button betAmountBtn;
	public Button plusbet;
	public Button lessbet;
	public Slider betSlider;
	public Image[] handCards;
	public Image[] commCards;
	public GameObject[] ComCard;
	
	public GameObject ComCardPair1;
	public GameObject ComCardPair2;
	public GameObject ComCardPair3;

	public Image[] player1HandCards;
	public Image[] player2HandCards;
	public Image[] player3HandCards;
	public Image[] player4HandCards;
	public Text[] playerNames;
	public GameObject[] playersStat;

	public string currentCard4 = "card";
	public string currentCard2 = "card";
	public GameObject[] chathead;
	public GameObject[] voicehead;

	[Header ("Career Panel Suff")]
	public GameObject CareerPanel;
	public Text CareernameText;
	public Text CareerjoinDateText;
	public Text CareerchipsText;
	public Text CareerhandsPlayedText;
	public Text CareerTotalhandsText;
	public Text CareerbigPotText;
	public Text CareerlevelText;
	public Text Careertotalwins;
	public Text CareerWinner;
	public Image CareeruserImage;
	public Text CareerTotalGamesText;

	private int chunks;
	string audioRecieve;

	AudioClip recording;
	bool sendingAudio=false;

	/// <summary>
	/// Cached voice clips keyed by user id as a string. OnPointerDown clears the local user's entry
	/// before a new recording.
	/// </summary>
	Dictionary<string, string> audios = new Dictionary<string, string>();

	int chunksize = 500;

	bool sendMore=false;
	public AudioSource chatAudioSource;

	public static List<Player> playerList = new List<Player>();

	/// <summary>
	/// Shared spectator flag. For slot 2 it selects the "vdealCard" animator parameter while
	/// watching and "dealCard" while seated.
	/// </summary>
	public static bool isVisitor = true;
	float startRecordingTime=0;

	/// <summary>
	/// Set when a turn timer starts. getRoomDetails requires it before stopping the timer at
	/// showdown.
	/// </summary>
	public static bool turnChanged=false;

	bool animationends=false;
	bool animationstarts=false;
	/// <summary>
	/// Seconds elapsed on the current turn timer. Timerwait adds frame time until it reaches 30,
	/// and a new turn resets it to 0.
	/// </summary>
	float animationTime=0f;

	/// <summary>
	/// Pot size when the board was last dealt. On the turn, river and showdown streets the
	/// bet-collect animation replays only if the pot has grown since then.
	/// </summary>
	public static int currentpot=0;

	/// <summary>
	/// Slot whose raise image was shown last, so repeated updates in the "bet" state do not restart
	/// its 3-second display. Each new street and the showdown reset it to -1.
	/// </summary>
	public int betPlayer = -1;

	void update(){
		Debug.Log("ROUND STATUS " + json.rounds.id);
		if(mySeat >= 0){
			GameObject.Find("btnStandUp").GetComponent<Button>().interactable = true;
		}else{
			GameObject.Find("btnStandUp").GetComponent<Button>().interactable = false;
		}
	}
	
	/// <summary>
	/// The AudioSource is fetched first because startWinner plays the win sound through it. The
	/// static round flags are cleared here because they outlive the scene.
	/// </summary>
	void Start () {
        //Setting the audio clip
        audioSource = GetComponent<AudioSource>();
		checkSocket();
		instance = this;
		currentCard4="card";
		currentCard2="card";
		if(PlayerPrefs.GetInt("portrait", 1) == 1){
			Screen.orientation = ScreenOrientation.Portrait;
		}else if(PlayerPrefs.GetInt("portrait", 1) == 0){
			Screen.orientation = ScreenOrientation.Portrait;
		}
		
		myTime=Time.time;
		cardsAssigned = false;
		flopBool=false;
		turnBool=false;
		riverBool=false;
		showdownBool=false;
		roomPlayerId = 0;
		seatNumber = 0;
		// An empty array rather than null, so readers of hand see zero cards before any deal.
		hand = new string[0];
		playerState = string.Empty;
		started=false;
		mySeat=-1;
		// The view starts on pre-flop, so the first showCommonCards call resets the board instead
		// of dealing.
		GameState.currentRound = GameState.Rounds.isPreFlop;
		blindText.text="Blind "+GameState.smallBlindAmount+" / "+GameState.bigBlindAmount;

		// Builds the auth header value as "<type> <token>".
		accessToken=AppSharedPreferences.getTokenType() + " " + AppSharedPreferences.getAccessToken();
		
		// joinRoom is sent after 0.1 s and the room-info request after 1.25 s, so the join reaches
		// the server before the first state request.
		StartCoroutine(AddPlayer());
		StartCoroutine(Wait());
		pot.SetActive(false);
		chatList=new List<Messages>();
	}
	/// <summary>
	/// Works on the last digit, with the last two digits catching the teens. Examples: 1 gives
	/// "1st", 22 gives "22nd", 11 gives "11th" because k is 11, 113 gives "113th", and 4 gives
	/// "4th". For negative numbers C# % gives a negative remainder, so the result ends in "th".
	/// </summary>
	public string ordinal_suffix_of(int i)
    {
        int j = i % 10;
        int k = i % 100;
        if (j == 1 && k != 11)
        {
            return i + "st";
        }
        if (j == 2 && k != 12)
        {
            return i + "nd";
        }
        if (j == 3 && k != 13)
        {
            return i + "rd";
        }
        return i + "th";
    }
	/// <summary>
	/// Picks a format by threshold, from largest to smallest. Examples: 150,000,000 gives "150.0M",
	/// 12,345,678 gives "12.35M", 250,000 gives "250.0K", 12,345 gives "12.3K" and 9,999 gives
	/// "9,999". Values from 1,000,000 to 9,999,999 fall into the K branch, so 2,500,000 gives
	/// "2,500.0K". Separators follow the current culture.
	/// </summary>
	public string kiloFormat(int num){
		if(num>=100000000){
			return (num/1000000f).ToString("#,0.0M");
		}
		if(num>=10000000){
			return (num/1000000f).ToString("0.0#")+"M";
		}
		if(num>=100000){
			return(num/1000f).ToString("#,0.0K");
		}
		if(num>=10000){
			return (num/1000f).ToString("0.#")+"K";
		}
		
		return num.ToString("#,0");
	}

	/// <summary>
	/// Asks the server for the full table state. The string overload below applies a reply of this
	/// kind.
	/// </summary>
	public static void getRoomDetails(){
		AppConst.sendData("getRoomInfo|"+AppSharedPreferences.getAccessToken()+"|"+GameState.currentRoom);
	}

	/// <summary>
	/// Applies one full room snapshot to the view. It refreshes visitors, clears the table when no
	/// hand is running, fills tournament data, applies the round (pot, side pots, street), then
	/// walks every player to place seats, deal cards, drive the timer and set labels. Finally it
	/// offers sit buttons to a watching user and clears slots that emptied. The one-frame yield at
	/// the start moves this work off the caller's frame.
	/// </summary>
	public IEnumerator getRoomDetails(string response){
		myTime=Time.time;
		yield return null;
		// Getting json response and parse it, finally save the response as RootObject		
		String jsonString = response;

		// Parsing to get Json object format which is "RootObject"

		try { 
			// If parsing throws, the exception is only logged and json keeps the previous
			// snapshot, so the rest of the method works on that older state.
			json = JsonUtility.FromJson<RootObject>(jsonString);
			} catch (Exception e) {
			Debug.Log("JSON Exception " + e.Message);
		}
		Debug.Log("Json String for Room Details: " + jsonString);
		
		if (json != null){
			
			// The visitor list panel is emptied before PopulateVisitors, because that method only
			// adds items.
			visitorsList=new List<Visitor>();
			visitorsList=json.visitors;
			
			foreach (Transform child in visitorcontentPanel){
			GameObject.Destroy(child.gameObject);
			}
			
			PopulateVisitors();
			
			// Round id 0 means no hand is running. Each slot still listed from the previous update
			// gets its four cards turned to the back, its deal and flip animator flags cleared,
			// and its name, timer, bet and chip objects hidden.
			if (json.rounds.id==0){
				
				for (int i=0;i<5;i++){
					if(currentRound.Contains(i)){
						if(cardsDeck.activeInHierarchy){
						GameObject.Find("card"+i).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject.Find("cards"+i).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject.Find("cardss"+i).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject.Find("cardsss"+i).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						// Slot 2 is the local seat position, whose deal animation uses "vdealCard"
						// while watching, so the matching parameter is reset there.
						if(i!=2){
							GameObject.Find("cardsss"+i).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("card"+i).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("cards"+i).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("cardss"+i).GetComponent<Animator>().SetBool("dealCard",false);

						}else if(isVisitor){
							GameObject.Find("cardsss"+i).GetComponent<Animator>().SetBool("vdealCard",false);
							GameObject.Find("card"+i).GetComponent<Animator>().SetBool("vdealCard",false);
							GameObject.Find("cards"+i).GetComponent<Animator>().SetBool("vdealCard",false);
							GameObject.Find("cardss"+i).GetComponent<Animator>().SetBool("vdealCard",false);
						}else{
							GameObject.Find("cardsss"+i).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("card"+i).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("cards"+i).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("cardss"+i).GetComponent<Animator>().SetBool("dealCard",false);

						}
						GameObject.Find("cardsss"+i).GetComponent<Animator>().SetBool("flipCard",false);
						GameObject.Find("card"+i).GetComponent<Animator>().SetBool("flipCard",false);
						GameObject.Find("cards"+i).GetComponent<Animator>().SetBool("flipCard",false);
						GameObject.Find("cardss"+i).GetComponent<Animator>().SetBool("flipCard",false);
						name[i].gameObject.SetActive(false);
						slider[i].gameObject.SetActive(false);
						bet[i].gameObject.SetActive(false);
						Betchips[i].gameObject.SetActive(false);
						}
					}
					
				}
				
				pot.SetActive(false);
				
				
				// A Unity object converts to true while it has not been destroyed, so the board
				// reset runs whenever ComCard[0] exists, even with the deck hidden.
				if(cardsDeck.activeInHierarchy || ComCard[0]){
				ComCard[0].GetComponent<Animator>().SetBool("dealComCard",false);
				ComCard[1].GetComponent<Animator>().SetBool("dealComCard",false);
				ComCard[2].GetComponent<Animator>().SetBool("dealComCard",false);
				ComCard[3].GetComponent<Animator>().SetBool("dealComCard",false);
				ComCard[4].GetComponent<Animator>().SetBool("dealComCard",false);
				ComCard[0].SetActive(false);
				ComCard[1].SetActive(false);
				ComCard[2].SetActive(false);
				ComCard[3].SetActive(false);
				ComCard[4].SetActive(false);
				}
				
				// Zeroes the last timer bar, so a stale countdown does not stay visible between
				// hands.
				if(currentSlider != null){
				currentSlider.value = 0f;
				}
				
				Player player = GameObject.Find("player").GetComponent<Player>();
			}
			// Room type 2 is the tournament layout. It fills the rank list and prize labels and
			// shows the local player's rank; for example, position 3 is shown as "3rd".
			if(GameState.currentRoomType == 2){
				tournamentPanel.SetActive(true);
				tPlayerList=new List<TPlayer>();
				tPlayerList=json.tournament.players;
				tPlayerRankPanel.SetActive(true);
				string firstPrize=kiloFormat(json.tournament.details.first_prize);
				string secondPrize=kiloFormat(json.tournament.details.second_prize);
				string thirdPrize=kiloFormat(json.tournament.details.third_prize);
				
				firstPrizeTxt.text=firstPrize;
				secondPrizeTxt.text=secondPrize;
				thirdPrizeTxt.text=thirdPrize;
				
				PopulateTournamentPlayers();
				playerName.text=json.tournament.my.name.ToString();
				string myRank=ordinal_suffix_of(json.tournament.my.position);
				position.text=myRank;
				if(AppSharedPreferences.getProfilePic()!=string.Empty ){
					StartCoroutine(setTournamentImage (AppSharedPreferences.getProfilePic ()));
				}
				
			}else{
				tournamentPanel.SetActive(false);
			}
			// A hand is running, so the round's current bet, state, pot and active player are
			// copied into GameState before the street logic reads them.
			if (json.rounds.id!=0){
				cardsDeck.SetActive(true);
				roundId = json.rounds.id;
				GameState.lastBetAmount =json.rounds.current_bet_amount;
				GameState.currentRoomStats = json.rounds.game_state;
				GameState.potAmount = json.rounds.pot_amount;
				GameState.currentPlayerID = json.rounds.active_room_player_id;
				commonCards = json.rounds.common_cards;

				pot.SetActive(true);

				potTxt.text = GameState.potAmount.ToString();
				var Unique = json.rounds.sidePot.ToList().Distinct().ToList();
				// Side pots are shown only when the server lists more than one. Each positive
				// entry that differs from the main pot is shown at its list index. Example:
				// sidePot ["300","120"] with pot_amount 300 shows only badge 1 with "120".
				// Int32.Parse throws on an entry that is not a number.
				if(json.rounds.sidePot.Count>1){
				for(int i=0;i<json.rounds.sidePot.Count;i++){
					if(Int32.Parse(json.rounds.sidePot[i])>0 && Int32.Parse(json.rounds.sidePot[i])!=json.rounds.pot_amount){
						sidePot[i].SetActive(true);
						sidePot[i].GetComponentInChildren<Text>().text=json.rounds.sidePot[i];
					}
				}
				}else{
					for(int i=0;i<3;i++){
						sidePot[i].SetActive(false);
						sidePot[i].GetComponentInChildren<Text>().text=string.Empty;
					}
				}
				
				// Maps the server's round name onto GameState.Rounds, then lets showCommonCards
				// draw the board. A name not listed here leaves the street and board as they were.
				// Showdown also runs the full reveal.
				switch (json.rounds.round_type){
					case "isPreFlop":
					GameState.currentRound= GameState.Rounds.isPreFlop;
						showCommonCards();
					break;
					case "isFlop":
					GameState.currentRound = GameState.Rounds.isFlop;
						showCommonCards();
					break;
					case "isPreDeal":
					GameState.currentRound = GameState.Rounds.isPreDeal;
					showCommonCards();
					break;
					case "isTurn":
					GameState.currentRound = GameState.Rounds.isTurn;
						showCommonCards();
					break;
					case "isRiver":
					GameState.currentRound = GameState.Rounds.isRiver;
						showCommonCards();
					break;
					case "isShowdown":
					GameState.currentRound = GameState.Rounds.isShowdown;
						showCommonCards();
						showDownForAll();
					break;
				}	
			}
			int index = 0;
			// Rebuilt here, after the reset above has used the previous update's slot list.
			currentRound=new List<int>();
			playerstats=new List<playerStats>();
			// When only one player remains while a timer runs, the countdown, the turn animation,
			// the action controls and the slot 2 bet label are all shut down.
			if (cardsAssigned && started && json.players.Count==1 ){
				turnAlert.Stop();
				timeends=false;
					animationTime=16f;
					started=false;
					StopCoroutine(TIE);
					CurrentAnimator.SetBool("turnNow",false);
					FindObjectOfType<Player>().postControlsPanel.SetActive(false);
				bet[2].SetActive(false);
					if(currentSlider != null){
					currentSlider.value = 0f;
					}
			}
			// Each player record is processed in turn: seat mapping, timer control, cards, then
			// the per-seat widgets.
			GameState.totalPlayers = json.players.Count;
			foreach(Players player in json.players){
				// The server's copy of the local player's seat replaces mySeat, so the rotation
				// follows the seat the server actually holds.
				if(!isVisitor && player.id==roomPlayerId)
				{
					mySeat = player.seat_number;
				}
				
				
				playerstats.Add( new playerStats(player.user.name,player.buy_in,player.winnings));
				
				
				Debug.Log("My seat = "+mySeat);
				int nextSeatIndex;
				// A watcher sees raw seat numbers. A seated player sees them rotated so their own
				// seat is slot 2.
				if (mySeat==-1){
					nextSeatIndex = player.seat_number;
				}else{
					nextSeatIndex = getNewSeatIndex(player.seat_number);
				}
				currentRound.Add(nextSeatIndex);
				
				// The active player changed while a timer was running. The old timer is stopped
				// and started is cleared, so the next block can start the new player's timer in
				// the same pass.
				if (cardsAssigned && started && lastActivePlayerId != json.rounds.active_room_player_id && (player.id == json.rounds.active_room_player_id)){
					turnAlert.Stop();
					timeends=false;
					animationTime=16f;
					started=false;
					StopCoroutine(TIE);
					CurrentAnimator.SetBool("turnNow",false);
					if(currentSlider != null){
					currentSlider.value = 0f;
					}
				}
				
				// Starts the turn timer on the active player's slot, unless the hand is at
				// showdown. TIE keeps the coroutine so later updates can stop it.
				if(player.id == json.rounds.active_room_player_id && started == false && !showdownBool){
					
					lastActivePlayerId = json.rounds.active_room_player_id;
					
					started=true;
					timeends=false;
					animationTime=0;

					currentSlider = slider[nextSeatIndex];
					CurrentAnimator=name[nextSeatIndex].GetComponent<Animator>();
					CurrentAnimator.SetBool("turnNow",true);
					TIE = Timerwait(currentSlider);
					StartCoroutine(TIE);
					
				}

				Debug.Log(turnChanged + " " + GameState.currentRound + " == " + GameState.Rounds.isShowdown+" && "+ json.rounds.winner_id.Count +" != 0  &&"+(!showdownBool));
				
				
				// At a showdown with winners known, the running turn timer is stopped before the
				// reveal.
				if(turnChanged && GameState.currentRound == GameState.Rounds.isShowdown && json.rounds.winner_id.Count != 0 && showdownBool==false){
					turnAlert.Stop();
					timeends=false;
					animationTime=16f;
					started=false;
					StopCoroutine(TIE);
					if(currentSlider != null){
					currentSlider.value = 0f;
					}
				}
				
				// Runs the reveal when a showdown with winners arrives. showDownForAll sets
				// showdownBool, so later players in this loop do not trigger it again.
				if(GameState.currentRound == GameState.Rounds.isShowdown && json.rounds.winner_id.Count != 0 && showdownBool==false){
					
					turnAlert.Stop();

					started=false;
					
					showDownForAll();
				}
				else
				{
					GameObject.Find("winnerText").GetComponent<Text>().text = string.Empty;
				}

				// For the local player's own record, the sit buttons are hidden and the server's
				// chip totals are stored.
				if(player.id == roomPlayerId){
					
					for(int i=0;i<5;i++){
						if(sitBtns[i])
						sitBtns[i].gameObject.SetActive(false);
					}
					AppSharedPreferences.setTotalChips(player.user.chips);
					GameState.personalChips = player.player_money;
				}
				
				// Card dealing and bet state need at least two players at the table.
				if(json.players.Count > 1){
					
					if(player.id == roomPlayerId){
						GameState.myBetAmount = player.bet_amount;
						GameState.myState = player.player_state;
					}
					
					
					// First sighting of the local hand this deal. The deal sound is skipped during
					// showdown, and the cards are drawn face up only once cardsavailable is set.
					// Card strings from the server are used directly as sprite names under
					// Textures/PlayingCards.
					if(player.id == roomPlayerId && !cardsAssigned && player.hand.Count > 1){

						if(!showdownBool){
						cardsAssignAudio.Play();
						}
						if(cardsavailable){
							GameObject firstCard = GameObject.Find("card"+nextSeatIndex);
							Image f = firstCard.GetComponent<Image>();
							f.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
							GameObject first = GameObject.Find("cards"+nextSeatIndex);
							Image fs = first.GetComponent<Image>();
							fs.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
							if(player.hand.Count == 4){
							GameObject scond = GameObject.Find("cardss"+nextSeatIndex);
							Image s = scond.GetComponent<Image>();
							s.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[2]);
							GameObject scons = GameObject.Find("cardsss"+nextSeatIndex);
							Image ss = scons.GetComponent<Image>();
							ss.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[3]);
							}
						}			
					}
					
					// Only players still in the hand, and only before showdown, get cards dealt.
					if (player.player_state != "fold" && player.player_state != "idle" && GameState.currentRound != GameState.Rounds.isShowdown) {
						
						// All 20 hand-card objects under "Cards" get scale 1 and are activated,
						// which undoes the zero scale standupPlayer gives slot 2's cards.
						for(int i=0;i<20;i++){
							GameObject.Find("Cards").transform.GetChild(i).localScale=new Vector3(1,1,1);
							GameObject.Find("Cards").transform.GetChild(i).gameObject.SetActive(true);
						}
						cardsavailable=true;
						
						
						// The local hand is drawn face up. Four-card and two-card hands use four
						// or two card objects, and any other count larger than one deals nothing.
						if(player.id == roomPlayerId){
						GameState.myState = player.player_state;
							if(player.hand.Count > 1){
								if(player.hand.Count == 4 ){
							GameObject firstCard = GameObject.Find("card"+nextSeatIndex);
							Image f = firstCard.GetComponent<Image>();
							f.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
							GameObject first = GameObject.Find("cards"+nextSeatIndex);
							Image fs = first.GetComponent<Image>();
							fs.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
							
							GameObject scond = GameObject.Find("cardss"+nextSeatIndex);
							Image s = scond.GetComponent<Image>();
							s.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[2]);
							GameObject scons = GameObject.Find("cardsss"+nextSeatIndex);
							Image ss = scons.GetComponent<Image>();
							ss.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[3]);
							// Only one of the two deal parameters is left true, so the slot 2
							// animator plays either the watcher or the seated deal.
							if(nextSeatIndex != 2){
							GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							}else if (isVisitor){
							GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
							GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
							GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
							}else{
							GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
							GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);	
							}
								}else if(player.hand.Count == 2){
							GameObject firstCard = GameObject.Find("card"+nextSeatIndex);
							Image f = firstCard.GetComponent<Image>();
							f.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
							GameObject first = GameObject.Find("cards"+nextSeatIndex);
							Image fs = first.GetComponent<Image>();
							fs.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
							
							if(nextSeatIndex != 2){
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							}else if(isVisitor){
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
							}else{
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
							GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
							GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
							
							}
								}
							}
						}else if (player.id != roomPlayerId){
							if(player.hand.Count == 4 ){
								if(nextSeatIndex != 2){
								GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								}else if (isVisitor){
								GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
								GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
								GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
								GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);	
								}else{
								GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
								GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
								}
								GameObject.Find("card"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject.Find("cards"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject.Find("cardss"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject C5= GameObject.Find("card"+nextSeatIndex);
						GameObject C6= GameObject.Find("cards"+nextSeatIndex);
						GameObject C7= GameObject.Find("cardss"+nextSeatIndex);
						GameObject C8= GameObject.Find("cardsss"+nextSeatIndex);
							}else if(player.hand.Count == 2){
								if(nextSeatIndex != 2){
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								}else if(isVisitor){
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",true);
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
								}else{
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",true);
								GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
								GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
								}
								GameObject.Find("card"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject.Find("cards"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						GameObject C5= GameObject.Find("card"+nextSeatIndex);
						GameObject C6= GameObject.Find("cards"+nextSeatIndex);
							}
						}
						// Set after the first dealt player. It only gates the one-time block for
						// the local hand, so later players in this loop are still dealt.
						cardsAssigned = true;
					}
				}
					// Every player, in or out of the hand, gets their seat shown and their sit
					// button hidden.
					if(GameObject.Find("sitBtn"+nextSeatIndex)){
					GameObject.Find("sitBtn"+nextSeatIndex).SetActive(false);
					}
					name[nextSeatIndex].gameObject.SetActive(true);
					slider[nextSeatIndex].gameObject.SetActive(true);
					
					Betchips[nextSeatIndex].gameObject.SetActive(true);
					Transform roundImage = null;
					Transform imageTransform=null;
					// The child indexes 5, 1, 2, 3 and 0 follow the order of objects in the seat
					// prefab. Reordering that prefab breaks these lookups.
					Transform player_info =name[nextSeatIndex].gameObject.transform.GetChild(5);
					Transform playerName=player_info.gameObject.transform.GetChild(1);
					playerName.GetComponent<Text>().text = player.user.name;
					Transform playerMoney=player_info.gameObject.transform.GetChild(2);

					roundImage = name[nextSeatIndex].gameObject.transform.GetChild(1);
					imageTransform = roundImage.gameObject.transform.GetChild(0);
					Transform flagImage=player_info.gameObject.transform.GetChild(3);
					// The flag sprite is loaded from Resources/flags by the user's country value.
					flagImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("flags/"+player.user.country);
					
					// Cash rooms (type 1) show the room balance in short form. Otherwise the stack
					// comes from the tournament list matched by user id, and the local user's
					// tournament chips are stored along the way.
					if(GameState.currentRoomType == 1){
					playerMoney.GetComponent<Text>().text = kiloFormat(player.player_money);
					} else {
						foreach(TPlayer tplr in json.tournament.players){
							if(tplr.user_id==player.user.id){
								playerMoney.GetComponent<Text>().text = tplr.player_money.ToString();
							}
							if(tplr.user_id==AppSharedPreferences.getId()){
							AppSharedPreferences.setTChips(tplr.player_money);
							}
						}
					}
					
					// An empty profile_pic falls back to the image named "0.png" on the upload
					// server.
					if(player.user.profile_pic != string.Empty){
						StartCoroutine(setImage(player.user.profile_pic, imageTransform.GetComponent<Image>()));
					}else{
						StartCoroutine(setImage("0.png", imageTransform.GetComponent<Image>()));
					}
					
					// The bet label shows state and amount once cards are out. Example: state
					// "raise" with bet_amount 25000 shows "raise 25K". A player with no bet but a
					// non-idle state shows the state alone.
					if(player.bet_amount != 0 && json.players.Count > 1 && cardsAssigned && player.player_state != "idle"){
						bet[nextSeatIndex].gameObject.SetActive(true);
						string lastBetAmount=kiloFormat(player.bet_amount);
						bet[nextSeatIndex].gameObject.GetComponentInChildren<Text>().text=player.player_state+" "+lastBetAmount;
					}else if(player.player_state != "idle" && player.player_state != string.Empty && cardsAssigned){
					bet[nextSeatIndex].gameObject.SetActive(true);
					bet[nextSeatIndex].gameObject.GetComponentInChildren<Text>().text=player.player_state;
					Debug.LogError("Player state "+player.player_state);
					}
					
					// A player in the "bet" state gets the raise image for 3 seconds, once per
					// slot until betPlayer is reset.
					if(player.player_state=="bet"){
					if(betPlayer!=nextSeatIndex){
					raisImage[nextSeatIndex].SetActive(true);
					StartCoroutine(hideraise(nextSeatIndex));
					betPlayer=nextSeatIndex;
					}
					}else{
						raisImage[nextSeatIndex].SetActive(false);
					}
					// The fold image appears only after cards were dealt, so a fold state left
					// from a previous hand is not shown before the new deal.
					if (player.player_state == "fold" && cardsAssigned) { 
						foldImage[nextSeatIndex].SetActive(true);
					}
					else {
						foldImage[nextSeatIndex].SetActive(false);
					}

				index++;
			}

			// The stats panel is rebuilt from the name, buy-in and winnings collected in the loop
			// above.
			PopulatePlayerStats();
			// If the local user is among the visitors, sit buttons are offered on every free slot
			// and the client switches to spectator mode.
			foreach (Visitor visitor in json.visitors){
				if(visitor.user.id == AppSharedPreferences.getId()){
					for(int i=0;i<5;i++){
						if(!currentRound.Contains(i)){
							sitBtns[i].gameObject.SetActive(true);		
						}else{
							sitBtns[i].gameObject.SetActive(false);
						}
					}
					this.visitor=true;
					isVisitor=true;
					
				}
			} 
		}
		// Runs whether or not parsing succeeded. Any slot whose seat panel is still visible but
		// had no player in this update is reset and hidden, which clears seats that players left.
		for (int i=0;i<5;i++){
		if(currentRound.Contains(i)==false &&  name[i].gameObject.active && cardsDeck.activeInHierarchy)
		{
					GameObject.Find("card"+i).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
					GameObject.Find("cards"+i).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
					GameObject.Find("cardss"+i).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
					GameObject.Find("cardsss"+i).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
					if(i!=2){
						GameObject.Find("cardsss"+i).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("card"+i).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("cards"+i).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("cardss"+i).GetComponent<Animator>().SetBool("dealCard",false);

					}else if(isVisitor){
						GameObject.Find("cardsss"+i).GetComponent<Animator>().SetBool("vdealCard",false);
						GameObject.Find("card"+i).GetComponent<Animator>().SetBool("vdealCard",false);
						GameObject.Find("cards"+i).GetComponent<Animator>().SetBool("vdealCard",false);
						GameObject.Find("cardss"+i).GetComponent<Animator>().SetBool("vdealCard",false);
					}else{
						GameObject.Find("cardsss"+i).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("card"+i).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("cards"+i).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("cardss"+i).GetComponent<Animator>().SetBool("dealCard",false);

					}
					GameObject.Find("cardsss"+i).GetComponent<Animator>().SetBool("flipCard",false);
					GameObject.Find("card"+i).GetComponent<Animator>().SetBool("flipCard",false);
					GameObject.Find("cards"+i).GetComponent<Animator>().SetBool("flipCard",false);
					GameObject.Find("cardss"+i).GetComponent<Animator>().SetBool("flipCard",false);
					name[i].gameObject.SetActive(false);
					slider[i].gameObject.SetActive(false);
					bet[i].gameObject.SetActive(false);
					Betchips[i].gameObject.SetActive(false);
		}
		}
	}
	/// <summary>
	/// Hides a raise image 3 seconds after getRoomDetails showed it.
	/// </summary>
	private IEnumerator hideraise(int seat){
        yield return new WaitForSeconds(3f);
		raisImage[seat].SetActive(false);                
	}
	/// <summary>
	/// Downloads the local profile picture for the tournament rank panel and builds a sprite from
	/// the full texture with its pivot at the bottom-left.
	/// </summary>
	private IEnumerator setTournamentImage(string imageUrl){
		WWW www = new WWW(AppConst.baseURLLiveUploadsU+imageUrl);
		yield return www;
		playerPic.sprite=Sprite.Create(www.texture,new Rect(0,0,www.texture.width,www.texture.height),new Vector2(0,0));
	}
	public void openTournamentPanel(){
		GameObject.Find("tournamentStacks").GetComponent<Animator>().SetBool("openPanel",true);
	}
	public void closeTournamentPanel(){
		GameObject.Find("tournamentStacks").GetComponent<Animator>().SetBool("openPanel",false);
	}
	/// <summary>
	/// Rebuilds the chat list from scratch. The list is walked from its end, so the newest message
	/// becomes the first child. The scroll is then set to the bottom.
	/// </summary>
	private void PopulateChat(){
		foreach (Transform child in contentPanel){
			GameObject.Destroy(child.gameObject);
		}
		
		for(int i=chatList.Count-1; i>=0;i--)
		{
			Messages msg = chatList[i];
			GameObject newButton = buttonObjectPool.GetObject();
			newButton.transform.SetParent(contentPanel,false);
			chatMessges listMessage = newButton.GetComponent<chatMessges>();
			listMessage.Setup(msg,this);
		}
		chatScroll.GetComponent<ScrollRect> ().verticalNormalizedPosition = 0f;
	}
	/// <summary>
	/// Adds visitor items without clearing first, so the caller must empty visitorcontentPanel
	/// beforehand.
	/// </summary>
	private void PopulateVisitors(){
		for(int i=visitorsList.Count-1; i>=0;i--)
		{
			Visitor visit = visitorsList[i];
			GameObject newButton = visitorsObjectPool.GetObject();
			newButton.transform.SetParent(visitorcontentPanel,false);
			visitorListItem listMessage = newButton.GetComponent<visitorListItem>();
			listMessage.Setup(visit,this);
		}
		chatScroll.GetComponent<ScrollRect> ().verticalNormalizedPosition = 0f;
	}
	
	/// <summary>
	/// Clears and refills the profit and loss list in the order playerstats was filled, which is
	/// the server's player order.
	/// </summary>
	private void PopulatePlayerStats(){
		foreach (Transform child in profitlosscontentPanel){
			GameObject.Destroy(child.gameObject);
		}
		for(int i=0; i<playerstats.Count;i++)
		{
			playerStats stats = playerstats[i];
			GameObject newButton = ProfitLossPool.GetObject();
			newButton.transform.SetParent(profitlosscontentPanel,false);
			profitlossListItem listMessage = newButton.GetComponent<profitlossListItem>();
			listMessage.Setup(stats,this);
		}
		chatScroll.GetComponent<ScrollRect> ().verticalNormalizedPosition = 0f;
	}
	
	/// <summary>
	/// Ranks are assigned from list order, so the server's list order decides each shown rank
	/// (first entry is rank 1).
	/// </summary>
	private void PopulateTournamentPlayers(){
		foreach (Transform child in tcontentPanel){
			GameObject.Destroy(child.gameObject);
		}
		
		for(int i=0; i<tPlayerList.Count;i++)
		{
			TPlayer player = tPlayerList[i];
			GameObject newButton = tPlayerObjectPool.GetObject();
			newButton.transform.SetParent(tcontentPanel,false);
			TPlayerRank listMessage = newButton.GetComponent<TPlayerRank>();
			listMessage.Setup(i+1,player,this);
		}
	}
	/// <summary>
	/// Does nothing if the input field is empty.
	/// </summary>
	public void send_Message(){
		if(msgTextField.text!=string.Empty){
			sendMsg(msgTextField.text);
		}
	}
	/// <summary>
	/// The picture is requested from the upload server base joined with "/" and the file name. The
	/// sprite is replaced only when a texture came back.
	/// </summary>
	private IEnumerator setImage (string imageUrl, Image profileImage) {
		WWW www = new WWW(AppConst.baseURLLiveUploadsU + "/" + imageUrl);
		yield return www;
		if(www.texture!=null){
			profileImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
		}
	}
	/// <summary>
	/// The chat text goes out as a field of a pipe-separated command, after the token and the room
	/// id, followed by a trailing "1".
	/// </summary>
	public void sendMsg(string msg){
		AppConst.sendData("sendMessage|"+AppSharedPreferences.getAccessToken()+"|"+GameState.currentRoom+"|"+msg+"|1");
		Debug.Log("sendMessage|"+GameState.currentRoom+"|"+msg+"|1");
	}
	
	/// <summary>
	/// Handles a chat message broadcast: it clears the input field, shows a speech bubble over the
	/// sender's seat, and appends the message to the chat list.
	/// </summary>
	public IEnumerator sendMessageResponse(string response){
		yield return null;
		msgTextField.text = string.Empty;
		Debug.Log(response);
		Messages json = JsonUtility.FromJson<Messages> (response);
		Debug.Log(json.message);
		Debug.Log(json.seat_id);
		// A seat_id of -1 means the sender has no seat, so no bubble is shown.
		if(json.seat_id != -1){
		generatechathead(json.message, json.seat_id);
		}
		Messages msg = new Messages(json.message,json.messageType,json.seat_id,string.Empty,json.user_name,1,string.Empty,null);
		chatList.Add(msg);
		PopulateChat();
		msgTextField.text=string.Empty;
	}
	
	/// <summary>
	/// The buy-in check is strict: chips must exceed currentRoomBuying, and an equal balance opens
	/// the error panel. mySeat is set before the server confirms, so getNewSeatIndex rotates around
	/// the requested seat right away.
	/// </summary>
	public void sitToPlayWrapper(int seatid){
		
		if (AppSharedPreferences.getChips()>GameState.currentRoomBuying){
			mySeat = seatid;
			sitToPlay(seatid);
			for(int i=0;i<5;i++){
				if(GameObject.Find("sitBtn"+i)){
				GameObject.Find("sitBtn"+i).SetActive(false);
				standupBtn.interactable = true;
				topupBtn.interactable = true;
				standupBtn.transform.GetChild(1).GetComponent<Text>().color = Color.white;
				topupBtn.transform.GetChild(1).GetComponent<Text>().color = Color.white;
				}
			}
		}else{
			errorPanel.SetActive(true);
		}
	}

	public void removePlayerWrapper(){
		removePlayer();
	}
	
	private void sitToPlay(int seatID){
		AppConst.sendData("sitInRoom|"+AppSharedPreferences.getAccessToken()+"|"+GameState.currentRoom+"|"+seatID);
	}
	
	/// <summary>
	/// The room player id is stored before the response code is checked. On code 200 the client
	/// leaves spectator mode, shows chat, and requests a fresh room snapshot to draw itself seated.
	/// </summary>
	public IEnumerator sitToPlayResponse(string response){
		yield return null;
		RootObject json = JsonUtility.FromJson<RootObject> (response);
		Debug.LogError("My room id "+json.room_player_id);
		roomPlayerId = json.room_player_id;
		if(json.responseCode == 200){
			buttonPanel.gameObject.SetActive(true);
			getRoomDetails();
			isVisitor=false;
			ChatField.gameObject.SetActive(true);
			chatBtn.gameObject.SetActive(true);		
		}
	}

	/// <summary>
	/// Stands up without waiting for the server. The client reverts to spectator state at once,
	/// hides slot 2, and shrinks slot 2's four card objects to zero scale if a hand is running.
	/// </summary>
	public void standupPlayer(){
		standupBtn.interactable = false;
		topupBtn.interactable = false;
		standupBtn.transform.GetChild(1).GetComponent<Text>().color = Color.grey;
		topupBtn.transform.GetChild(1).GetComponent<Text>().color = Color.grey;
		AppConst.sendData("standUp|"+AppSharedPreferences.getAccessToken());
		name[2].SetActive(false);
		if(turnAlert.isPlaying){
			turnAlert.Stop();
		}
		if(currentSlider != null){
		currentSlider.value=0;
		}
		GameState.myState="idle";
		mySeat = -1;
		visitor=true;
		isVisitor = true;
		// Zero scale hides the cards while keeping the objects active and findable by
		// GameObject.Find. getRoomDetails restores scale 1 on the next active deal.
		if(cardsAssigned && started){
			GameObject.Find("cardsss"+2).transform.localScale=new Vector3(0,0,0);
			GameObject.Find("card"+2).transform.localScale=new Vector3(0,0,0);
			GameObject.Find("cards"+2).transform.localScale=new Vector3(0,0,0);
			GameObject.Find("cardss"+2).transform.localScale=new Vector3(0,0,0);
			GameObject.Find("cardsss"+2).GetComponent<Animator>().SetBool("dealCard",false);
			GameObject.Find("card"+2).GetComponent<Animator>().SetBool("dealCard",false);
			GameObject.Find("cards"+2).GetComponent<Animator>().SetBool("dealCard",false);
			GameObject.Find("cardss"+2).GetComponent<Animator>().SetBool("dealCard",false);
		}
		Player player = GameObject.Find("player").GetComponent<Player>();
		
	}

	/// <summary>
	/// Handles the stand-up reply. It offers sit buttons on free slots and always on slot 2, which
	/// the local player just left, clears slot 2's picture and hides its cards. On code 200 it
	/// confirms spectator mode.
	/// </summary>
	public IEnumerator standupPlayer(string response){
		yield return null;
		String jsonString = response;
		mySeat=-1;
		json = JsonUtility.FromJson<RootObject>(jsonString);
		// Uses the slot list from the last room update. The extra SetActive on slot 2 below then
		// overrides it for the seat just vacated.
		for (int i=0;i<5;i++){
					if(currentRound.Contains(i)){
						sitBtns[i].gameObject.SetActive(false);
					}else if(!currentRound.Contains(i)){
						sitBtns[i].gameObject.SetActive(true);
					}						
		}
		sitBtns[2].gameObject.SetActive(true);
		Transform player_info=name[2].gameObject.transform.GetChild(2);
		Transform imageTransform=player_info.gameObject.transform.GetChild(0);
		imageTransform.GetComponent<Image>().sprite = null;
		GameObject.Find("cardsss"+2).transform.localScale=new Vector3(0,0,0);
		GameObject.Find("card"+2).transform.localScale=new Vector3(0,0,0);
		GameObject.Find("cards"+2).transform.localScale=new Vector3(0,0,0);
		GameObject.Find("cardss"+2).transform.localScale=new Vector3(0,0,0);
		if (json.responseCode == 200) {
			visitor=true;
			isVisitor = true;
			name[2].gameObject.SetActive(false);
			sitBtns[2].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Rotates server seat numbers so the local player always appears at visual index 2, and the
	/// other seats keep their order around the table. skip is 2 minus mySeat, and the result wraps
	/// within 0 to 4. Example with mySeat 4: skip is -2, so seat 4 maps to 2, seat 0 maps to -2 and
	/// wraps to 3, and seat 1 maps to -1 and wraps to 4. Example with mySeat 0: skip is 2, so seat
	/// 3 maps to 5 and wraps to 0, and seat 4 maps to 6 and wraps to 1. Only offsets from -2 to 6
	/// are folded back, so this holds for five seats numbered 0 to 4. A spectator (mySeat -1) sees
	/// the raw seat numbers.
	/// </summary>
	private int getNewSeatIndex(int index){
		if(mySeat == -1) return index;
		int skip = 2 - mySeat;
		index = index + skip;
		if(index == -1){
			index = 4;			
		}
		if(index == -2){
			index = 3;
		}
		if(index == 5){
			index = 0;
		}
		if(index == 6){
			index = 1;
		}
		return index;
	}

	/// <summary>
	/// SceneManager.LoadScene takes effect at the end of the frame, so the leaveRoom command and
	/// the connection flag below still run in this call.
	/// </summary>
	private void removePlayer(){
		
		SceneManager.LoadScene("GameType");
		 AppConst.sendData("leaveRoom|"+AppSharedPreferences.getAccessToken());
		 FindObjectOfType<Client>().isConnected = false;
		 GameState.inRoom=false;
	}

	/// <summary>
	/// On a 200 reply the client returns to the GameType scene.
	/// </summary>
	public IEnumerator removePlayerResponse(string response){
		yield return null;
		RootObject json = JsonUtility.FromJson<RootObject>(response);
		if (json.responseCode == 200) {
			if(PlayerPrefs.GetInt("portrait", 1) == 1){
			SceneManager.LoadScene("GameType");
			}else if(PlayerPrefs.GetInt("portrait", 1) == 0){
			SceneManager.LoadScene("GameType");
			}
		}
	}

	/// <summary>
	/// The delay gives the joinRoom request from AddPlayer time to be handled before the first
	/// room-info request.
	/// </summary>
	IEnumerator Wait(){
		yield return new WaitForSeconds(1.25f);
		getRoomDetails();
	}
	IEnumerator WaitForRound(){
		
		yield return new WaitForSeconds(6f);
		started = true;
		
	}

	/// <summary>
	/// Runs 3 seconds after a showdown. It turns every listed player's cards back to the back
	/// sprite, clears deal, flip and outline states, zeroes the timer bar, and then clears and
	/// hides the five board cards.
	/// </summary>
	IEnumerator WaitForNextRound(){


		yield return new WaitForSeconds(3f);
		
		// Slots are computed with the same rotation as getRoomDetails, so the reset hits the slots
		// that were dealt.
		foreach (Players player in json.players){
			int nextSeatIndex;
			if (mySeat==-1){
				nextSeatIndex = player.seat_number;
			}else{
				nextSeatIndex = getNewSeatIndex(player.seat_number);
			}
					if(GameObject.Find("card"+nextSeatIndex)){
					GameObject.Find("card"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
					GameObject.Find("cards"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
					GameObject.Find("cardss"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
					GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
						if(nextSeatIndex != 2){
						GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
						}else if(isVisitor){
						GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
						GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
						GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
						GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("vdealCard",false);
						}else{
						GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);
						GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("dealCard",false);

						}
						GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",false);
						GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",false);
						GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",false);
						GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",false);
					GameObject C5= GameObject.Find("card"+nextSeatIndex);
					GameObject C6= GameObject.Find("cards"+nextSeatIndex);
					GameObject C7= GameObject.Find("cardss"+nextSeatIndex);
					GameObject C8= GameObject.Find("cardsss"+nextSeatIndex);
					// Each card object must carry an Outline component, or these lines throw.
					C5.GetComponent<Outline>().enabled = false;
					C6.GetComponent<Outline>().enabled = false;
					C7.GetComponent<Outline>().enabled = false;
					C8.GetComponent<Outline>().enabled = false;
					if(currentSlider != null){
					currentSlider.value = 0f;
					}
					}
		}
		disableButtonPanel();
		
		GameObject comm1 = ComCard[0];
		GameObject comm2 = ComCard[1];
		GameObject comm3 = ComCard[2];
		GameObject comm4 = ComCard[3];
		GameObject comm5 = ComCard[4];
		comm1.GetComponent<Outline>().enabled = false;
		comm2.GetComponent<Outline>().enabled = false;
		comm3.GetComponent<Outline>().enabled = false;
		comm4.GetComponent<Outline>().enabled = false;
		comm5.GetComponent<Outline>().enabled = false;
		ComCard[0].GetComponent<Animator>().SetBool("dealComCard",false);
		ComCard[1].GetComponent<Animator>().SetBool("dealComCard",false);
		ComCard[2].GetComponent<Animator>().SetBool("dealComCard",false);
		ComCard[3].GetComponent<Animator>().SetBool("dealComCard",false);
		ComCard[4].GetComponent<Animator>().SetBool("dealComCard",false);

		ComCard[0].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
		ComCard[1].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
		ComCard[2].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
		ComCard[3].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
		ComCard[4].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
		ComCard[0].SetActive(false);
		ComCard[1].SetActive(false);
		ComCard[2].SetActive(false);
		ComCard[3].SetActive(false);
		ComCard[4].SetActive(false);
	}

	IEnumerator hidehandcards(){
	yield return new WaitForSeconds(2f);
	cardsavailable=false;
	for(int i=0;i<20;i++){
		GameObject.Find("Cards").transform.GetChild(i).gameObject.SetActive(false);
		}

	}
	IEnumerator hidehandcardsprot(int seat){
	yield return new WaitForSeconds(4.2f);
		GameObject.Find("cardsss"+seat).gameObject.SetActive(false);
		GameObject.Find("card"+seat).gameObject.SetActive(false);
		GameObject.Find("cards"+seat).gameObject.SetActive(false);
		GameObject.Find("cardss"+seat).gameObject.SetActive(false);
}
	/// <summary>
	/// Reveals the hand. It clears bets and the timer, applies a pending top-up, shows every live
	/// hand face up on the table and in the hands panel, outlines the winning cards, deals all five
	/// board cards and logs the hand into the history list. It then stops the turn timer and resets
	/// the street flags. Because it needs five common cards, it must only run once the server has
	/// sent the full board.
	/// </summary>
	public void showDownForAll() {

		for (int i=0;i<=4;i++){
			bet[i].gameObject.GetComponentInChildren<Text>().text=string.Empty;
			bet[i].SetActive(false);
		}
		assistText.text=string.Empty;
		betPlayer=-1;
		if(currentSlider != null){
		currentSlider.value = 0f;
		}
		currentSlider=null;
		// A top-up requested during the hand is applied now, between hands, through the Lobby on
		// the HUD object.
		if(Lobby.toppedup){
			Lobby topupHud=GameObject.Find("HUD").GetComponent<Lobby>();
			topupHud.topUp(topupHud.newcalcValue);
			Lobby.toppedup=false;
			topupHud.newcalcValue=0;
		}
		assistText.text=string.Empty;
		Debug.Log("##### Round is show down #####");
		HandsPanelDetails.SetActive(true);
		// Both flags change before delaypotwinner starts. The coroutine runs up to its first yield
		// inside StartCoroutine, so it already sees showdown state.
		cardsAssigned = false;
		showdownBool=true;
		StartCoroutine(delaypotwinner());
		
		// Every player is revealed, not only the winners.
		foreach (Players player in json.players) {
			int nextSeatIndex;
			if (mySeat==-1){
				nextSeatIndex = player.seat_number;
			}else{
				nextSeatIndex = getNewSeatIndex(player.seat_number);
			}
			bet[nextSeatIndex].gameObject.SetActive(false);

			// A player is revealed only with a non-empty state and at least two cards.
			if(player.player_state != string.Empty && player.hand.Count > 1){
				Debug.Log("GONE WRONG Player State "+ playerState);
					GameObject firstCard = GameObject.Find("card"+nextSeatIndex);
					Image f = firstCard.GetComponent<Image>();
					f.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
					GameObject first = GameObject.Find("cards"+nextSeatIndex);
					Image fs = first.GetComponent<Image>();
					fs.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
					GameObject scond = GameObject.Find("cardss"+nextSeatIndex);
					GameObject scons = GameObject.Find("cardsss"+nextSeatIndex);
					Image ss = scons.GetComponent<Image>();
					Image s = scond.GetComponent<Image>();
					if(player.hand.Count == 4){
					
					s.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[2]);
					ss.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[3]);
					}
					// The local hand goes into handCards with the name in playerNames[4].
					// Opponents fill the row for their screen slot. For two-card hands the third
					// and fourth card images are hidden.
					if(player.id == roomPlayerId){
						playerNames[4].text=player.user.name;
						handCards[0].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
						handCards[1].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
						if(player.hand.Count == 4){
						handCards[2].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[2]);
						handCards[3].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[3]);
						}else {
							handCards[2].gameObject.SetActive(false);
							handCards[3].gameObject.SetActive(false);
						}
					}else{
					switch(nextSeatIndex){
						case 0: 
						playersStat[nextSeatIndex].SetActive(true);
						playerNames[0].text=player.user.name;
							player1HandCards[0].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
							player1HandCards[1].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
							 if(player.hand.Count == 4){
							player1HandCards[2].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[2]);
							player1HandCards[3].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[3]);
							 }else {
							 	player1HandCards[2].gameObject.SetActive(false);
							player1HandCards[3].gameObject.SetActive(false);
							}
						break;
						case 1: 
						playersStat[nextSeatIndex].SetActive(true);
						playerNames[1].text=player.user.name;
							player2HandCards[0].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
							player2HandCards[1].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
							if(player.hand.Count == 4){
							player2HandCards[2].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[2]);
							player2HandCards[3].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[3]);
							}else{
								player2HandCards[2].gameObject.SetActive(false);
							player2HandCards[3].gameObject.SetActive(false);
							}
						break;
						case 2:
						playersStat[nextSeatIndex].SetActive(true);
						playerNames[2].text=player.user.name;
							player3HandCards[0].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
							player3HandCards[1].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
							if(player.hand.Count == 4){
							player3HandCards[2].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[2]);
							player3HandCards[3].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[3]);
							}else{
								player3HandCards[2].gameObject.SetActive(false);
							player3HandCards[3].gameObject.SetActive(false);
							}
						break;
						case 3: 
						playersStat[nextSeatIndex].SetActive(true);
						playerNames[3].text=player.user.name;
							player4HandCards[0].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[0]);
							player4HandCards[1].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[1]);
							if(player.hand.Count == 4){
							player4HandCards[2].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[2]);
							player4HandCards[3].sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + player.hand[3]);
							}else{
								player4HandCards[2].gameObject.SetActive(false);
							player4HandCards[3].gameObject.SetActive(false);
							}
						break;
					}
					}
						// The flip animation uses four or two card objects to match the hand size.
						if(player.hand.Count == 4){
							GameObject.Find("cardsss"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",true);
						GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",true);
						GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",true);
						GameObject.Find("cardss"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",true);
						}else if (player.hand.Count == 2){
						GameObject.Find("card"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",true);
						GameObject.Find("cards"+nextSeatIndex).GetComponent<Animator>().SetBool("flipCard",true);
						}

					// Outlines every card among the first 25 children of "Cards" whose sprite name
					// is in the winning-card list. Names must match exactly, because sprites are
					// loaded by the same card strings.
					List<string> _winningCards = new List<string>();
							_winningCards = json.Kicker.winningCards;

							int Isupp = 0;

							for (int l = 0; l < _winningCards.Count; l++){
							for(int k=0;k<25;k++){
								string imagex=GameObject.Find("Cards").transform.GetChild(k).GetComponent<Image>().sprite.name;
								var o = GameObject.Find("Cards").transform.GetChild(k).transform.gameObject;
								if(imagex==_winningCards[l]){
								Debug.Log("Winning card "+k+" "+imagex+" "+_winningCards[l]);
								o.GetComponent<Outline>().enabled = true;

								}
							}
							}
				
			}

		}
		Debug.Log("##### Round is show down #####");
		// The board objects are reactivated before their sprites are set, so a board hidden during
		// the hand is visible for the reveal.
		ComCard[0].SetActive(true);
		ComCard[1].SetActive(true);
		ComCard[2].SetActive(true);
		ComCard[3].SetActive(true);
		ComCard[4].SetActive(true);

		Debug.Log("Common card 1 "+ json.rounds.common_cards[0]);
		Debug.Log("Common card 2 "+ json.rounds.common_cards[1]);
		Debug.Log("Common card 3 "+ json.rounds.common_cards[2]);
		Debug.Log("Common card 4 "+ json.rounds.common_cards[3]);
		Debug.Log("Common card 5 "+ json.rounds.common_cards[4]);
		
		GameObject comCard1 = ComCard[0];
		GameObject comCard2 = ComCard[1];
		GameObject second = ComCard[2];
		GameObject third = ComCard[3];
		GameObject forth = ComCard[4];
		Image C1= comCard1.GetComponent<Image>();
		Image C2= comCard2.GetComponent<Image>();
		Image C3= second.GetComponent<Image>();
		Image C4= third.GetComponent<Image>();
		Image C5= forth.GetComponent<Image>();
		Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[2]);
		// Board slot n gets common_cards[n]. Fewer than five entries throw an index error here.
		C1.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[0]);
		C2.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[1]);
		C3.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[2]);
		C4.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[3]);
		C5.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[4]);
		
		
		ComCard[0].GetComponent<Animator>().SetBool("dealComCard",true);
		ComCard[1].GetComponent<Animator>().SetBool("dealComCard",true);
		ComCard[2].GetComponent<Animator>().SetBool("dealComCard",true);
		ComCard[3].GetComponent<Animator>().SetBool("dealComCard",true);
		ComCard[4].GetComponent<Animator>().SetBool("dealComCard",true);
		// The table reset is scheduled 3 seconds out, which leaves time for the reveal and pot
		// animations.
		StartCoroutine(WaitForNextRound());
		Lobby hud=GameObject.Find("HUD").GetComponent<Lobby>();
		// A copy of the first entry of handDetail1 is inserted at the top of handDetail2's nested
		// list, so the newest hand is listed first.
		Transform account_lol=hud.handDetail2.transform.GetChild(0).GetChild(0).GetChild(0);
		GameObject gObj = GameObject.Instantiate(hud.handDetail1.transform.GetChild(0).gameObject) ;
		gObj.transform.parent=account_lol;
		gObj.transform.SetSiblingIndex(0);
		disableButtonPanel();
		// The local bet is cleared, so the next hand starts from zero.
		GameState.myBetAmount = 0;
		StopCoroutine(TIE);
		if(currentSlider != null){
			currentSlider.value = 0f;
		}
		
		if(started){
			animationTime=16f;
			started = false;
			StopCoroutine(TIE);
			if(currentSlider != null){
			currentSlider.value = 0f;
			}
		}
		// The street flags are reset, so the next hand's flop, turn and river deal again.
		// showdownBool stays true until a pre-flop update clears it.
		flopBool = false;
		turnBool = false;
		riverBool = false;
		showdownBool=true;
		GameState.myBetAmount = 0;
		GameState.currentPlayerID = -1;
		animationTime=16f;
		StopCoroutine(TIE);
		if(currentSlider != null){
			currentSlider.value = 0f;
		}
		if(started){
			started = false;
			StopCoroutine(TIE);
			if(currentSlider != null){
			currentSlider.value = 0f;
			}
		}
		// The current card names go back to "card".
		GamePlayManager.gameStarted = false;
		currentCard4="card";
		currentCard2="card";
	}
	/// <summary>
	/// Shows each side-pot win in turn. For every player found in sidePotWinners it sets the
	/// "+amount" badge, flashes it and plays the win animation, then waits 2 seconds before the
	/// next award. A player who won several pots is shown once per pot.
	/// </summary>
	private IEnumerator delaypotwinner()
	{
		foreach (Players player in json.players) {
			for(int i=0; i<json.sidePotWinners.Count;i++){
				if(player.id==json.sidePotWinners[i].id){
					int seat=0;
					if (mySeat==-1){
					seat = player.seat_number;
					}else{
					seat = getNewSeatIndex(player.seat_number);
					}
					potwin[seat].transform.GetChild(0).GetComponent<Text>().text="+"+json.sidePotWinners[i].pot_amount;
					StartCoroutine(startpotwin(seat));
					StartCoroutine(startWinner(name[seat]));
					// The 2-second pause between awards keeps the badges and sounds from
					// overlapping.
					yield return new WaitForSeconds(2f);
				}
			}
		}
		yield return new WaitForSeconds(2f);
	}
	/// <summary>
	/// Shows the winner badge right away and schedules it to hide after 1 second.
	/// </summary>
	IEnumerator startpotwin(int seat){
		animationstarts = true;
					yield return new WaitForSeconds(0f);
					potwin[seat].SetActive(true);
					StartCoroutine(stoppotwin(seat));
	}

	/// <summary>
	/// Hides the badge and records that the pot animation finished.
	/// </summary>
	IEnumerator stoppotwin(int seat){
		yield return new WaitForSeconds(1f);
		animationends=true;
		animationstarts=false;
		potwin[seat].SetActive(false);
	}

	/// <summary>
	/// After half a second, sets "hasWin" on the seat's avatar animator and plays the win sound at
	/// volume 0.7. removeWinner clears the flag when the next pre-flop arrives.
	/// </summary>
	IEnumerator startWinner(GameObject seat){
		//hasWin
		yield return new WaitForSeconds(0.5f);
		seat.transform.GetChild(0).transform.GetChild(0).GetComponent<Animator>().SetBool("hasWin",true);
					audioSource.PlayOneShot(haswin, 0.7f);
	}

	/// <summary>
	/// Clears the win animation on all five slots 2 seconds after it is called from the pre-flop
	/// board reset.
	/// </summary>
	IEnumerator removeWinner(){
		yield return new WaitForSeconds(2f);
		for(int i=0;i<5;i++){
			name[i].transform.GetChild(0).transform.GetChild(0).GetComponent<Animator>().SetBool("hasWin",false);
		}
		
	}

	private void disableButtonPanel() {
	}

	/// <summary>
	/// The short delay lets the scene finish starting before joinRoom is sent.
	/// </summary>
	private IEnumerator AddPlayer(){
		yield return new WaitForSeconds(0.1f);
		Debug.Log("joinRoom|"+GameState.currentRoom);
		AppConst.sendData("joinRoom|"+AppSharedPreferences.getAccessToken()+"|"+GameState.currentRoom);
	}

	/// <summary>
	/// A non-zero room_player_id means the server already holds a seat for this user, so the client
	/// starts seated at that seat instead of as a spectator.
	/// </summary>
	public IEnumerator joinRoomResponse(string response){
		yield return null;
		RootObject json = JsonUtility.FromJson<RootObject>(response);
		roomPlayerId = json.room_player_id;
		if(roomPlayerId != 0){
			isVisitor = false;
			visitor=false;
			mySeat = json.seat_number;
		}
	}

	/// <summary>
	/// Draws the board for the current street. Each call first resets per-slot bet-chip animations.
	/// Then, outside showdown, it either clears the board (pre-flop) or deals the cards for the
	/// flop, turn or river once per street, guarded by the street flags. It then outlines the local
	/// player's best-hand cards and shows the hand description.
	/// </summary>
	public void showCommonCards(){
		// Each occupied slot's bet animation is switched off and its chips are moved back to their
		// target position before any new collect animation.
		for (int i=0;i<5;i++){
			if(currentRound.Contains(i)){	
			animators[i].SetBool("Bet"+(i+1),false);
			Betchips[i].transform.position=BetchipsTarget[i].transform.position;
			}
			PotChipsanimator.SetBool("winner"+i,false);
			PotChipsanimator.SetBool("winner"+i,false);
			PotChipsanimator.SetBool("winner"+i,false);
			PotChipsanimator.SetBool("winner"+i,false);
			PotChipsanimator.SetBool("winner"+i,false);
		}
		// Showdown visuals come from showDownForAll, so this branch handles only the streets
		// before it.
		if(GameState.currentRound != GameState.Rounds.isShowdown){
		// On pre-flop the street flags and showdownBool are cleared and the board is turned back,
		// so a new hand deals from a blank table.
		if(GameState.currentRound == GameState.Rounds.isPreFlop){
			flopBool = false;
			turnBool = false;
			riverBool = false;
			StartCoroutine(removeWinner());
			showdownBool=false;
			ComCard[0].GetComponent<Animator>().SetBool("dealComCard",false);
			ComCard[1].GetComponent<Animator>().SetBool("dealComCard",false);
			ComCard[2].GetComponent<Animator>().SetBool("dealComCard",false);
			ComCard[3].GetComponent<Animator>().SetBool("dealComCard",false);
			ComCard[4].GetComponent<Animator>().SetBool("dealComCard",false);	
			
			ComCard[0].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
			ComCard[1].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
			ComCard[2].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
			ComCard[3].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
			ComCard[4].GetComponent<Image>().sprite= Resources.Load<Sprite>("Textures/PlayingCards/Back");
			ComCard[0].SetActive(false);
			ComCard[1].SetActive(false);
			ComCard[2].SetActive(false);
			ComCard[3].SetActive(false);
			ComCard[4].SetActive(false);
			
		}else if(GameState.currentRound == GameState.Rounds.isFlop && flopBool==false){
			// A new street clears all five bet labels, because bets are collected into the pot.
			for (int i=0;i<=4;i++){
				bet[i].gameObject.GetComponentInChildren<Text>().text=string.Empty;
				bet[i].SetActive(false);
			}
			betPlayer=-1;
			ComCard[0].SetActive(true);
			ComCard[1].SetActive(true);
			ComCard[2].SetActive(true);
			// On the flop the collect animation always runs. Later streets run it only when the
			// pot grew.
			checkbettingPlayers();
			// Records the pot, so later streets can tell whether any betting happened.
			currentpot=GameState.potAmount;
			GameObject thirdCard = ComCard[0];
			Image t = thirdCard.GetComponent<Image>();
			t.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[0]);
			GameObject FirstCard = ComCard[1];
			Image F = FirstCard.GetComponent<Image>();
			F.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[1]);
			GameObject secondCard = ComCard[2];
			Image s = secondCard.GetComponent<Image>();
			s.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[2]);
			
			ComCard[0].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[1].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[2].GetComponent<Animator>().SetBool("dealComCard",true);
			cardsAssignAudio.Play();
			
			
			// The bet chips fly to the pot only when there is a pot and a positive current bet.
			if(json.rounds.pot_amount>0){
				for (int i=0;i<5;i++){
					if(currentRound.Contains(i)){
					if(GameState.lastBetAmount>0){
					Betchips[i].SetActive(true);
					animators[i].SetBool("Bet"+(i+1),true);
					Betchips[i].transform.position=BetchipsTarget[i].transform.position;
					}}
				}
				allBetchips.SetActive(true);
				}else{
				allBetchips.SetActive(false);
				}
			// Set after dealing, so repeated flop updates skip this branch.
			flopBool = true;
			GameState.myBetAmount = 0;
		}else if(GameState.currentRound == GameState.Rounds.isTurn && turnBool==false){
			// The turn redraws all four board cards, so a client that joins mid-hand still sees
			// the earlier three.
			for (int i=0;i<=4;i++){
				bet[i].gameObject.GetComponentInChildren<Text>().text=string.Empty;
				bet[i].SetActive(false);
			}
			betPlayer=-1;
			ComCard[0].SetActive(true);
			ComCard[1].SetActive(true);
			ComCard[2].SetActive(true);
			ComCard[3].SetActive(true);
			// Example: pot 400 at the flop and still 400 at the turn (everyone checked) shows no
			// collect animation, while 900 would show it.
			if(currentpot<GameState.potAmount){
			checkbettingPlayers();
			}
			currentpot=GameState.potAmount;
			GameObject thirdCard = ComCard[0];
			Image t = thirdCard.GetComponent<Image>();
			t.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[0]);
			GameObject FirstCard = ComCard[1];
			Image F = FirstCard.GetComponent<Image>();
			F.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[1]);
			GameObject secondCard = ComCard[2];
			Image s = secondCard.GetComponent<Image>();
			s.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[2]);
			GameObject fourthCard = ComCard[3];
			Image fo = fourthCard.GetComponent<Image>();
			fo.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[3]);
			ComCard[0].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[1].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[2].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[3].GetComponent<Animator>().SetBool("dealComCard",true);
			cardsAssignAudio.Play();
			
			
			if(json.rounds.pot_amount>0){
				for (int i=0;i<5;i++){
					if(currentRound.Contains(i)){
					if(GameState.lastBetAmount>0){
					Betchips[i].SetActive(true);
					animators[i].SetBool("Bet"+(i+1),true);
					Betchips[i].transform.position=BetchipsTarget[i].transform.position;
					}}
				}
				allBetchips.SetActive(true);
				}else{
				allBetchips.SetActive(false);
				}
			turnBool = true;
			GameState.myBetAmount = 0;
		}else if(GameState.currentRound == GameState.Rounds.isRiver && riverBool==false){
			// The river redraws all five board cards.
			for (int i=0;i<=4;i++){
				Debug.Log("NOOOOOOOT "+bet[i].gameObject.GetComponentInChildren<Text>().text);
				bet[i].gameObject.GetComponentInChildren<Text>().text=string.Empty;
				bet[i].SetActive(false);
				Debug.Log("DONEEEEEEEE "+bet[i].gameObject.GetComponentInChildren<Text>().text);
			}
			
			betPlayer=-1;
			ComCard[0].SetActive(true);
			ComCard[1].SetActive(true);
			ComCard[2].SetActive(true);
			ComCard[3].SetActive(true);
			ComCard[4].SetActive(true);
			if(currentpot<GameState.potAmount){
			checkbettingPlayers();
			}
			currentpot=GameState.potAmount;
			GameObject last = ComCard[4];
			Image C6 = last.GetComponent<Image>();
			C6.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[4]);
			GameObject thirdCard = ComCard[0];
			Image t = thirdCard.GetComponent<Image>();
			t.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[0]);
			GameObject FirstCard = ComCard[1];
			Image F = FirstCard.GetComponent<Image>();
			F.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[1]);
			GameObject secondCard = ComCard[2];
			Image s = secondCard.GetComponent<Image>();
			s.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[2]);
			GameObject fourthCard = ComCard[3];
			Image fo = fourthCard.GetComponent<Image>();
			fo.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[3]);
			ComCard[0].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[1].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[2].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[3].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[4].GetComponent<Animator>().SetBool("dealComCard",true);
			cardsAssignAudio.Play();
			
			if(json.rounds.pot_amount>0){
				for (int i=0;i<5;i++){
					if(currentRound.Contains(i)){
					if(GameState.lastBetAmount>0){
					Betchips[i].SetActive(true);
					animators[i].SetBool("Bet"+(i+1),true);
					Betchips[i].transform.position=BetchipsTarget[i].transform.position;
					}}
				}
				allBetchips.SetActive(true);
				}else{
				allBetchips.SetActive(false);
				}
			riverBool = true;
			GameState.myBetAmount = 0;
		}else if(GameState.currentRound == GameState.Rounds.isShowdown && showdownBool==false){
			// This branch cannot run from here, because the outer condition already excludes
			// showdown.
			for (int i=0;i<=4;i++){
				Debug.Log("NOOOOOOOT "+bet[i].gameObject.GetComponentInChildren<Text>().text);
				bet[i].gameObject.GetComponentInChildren<Text>().text=string.Empty;
				bet[i].SetActive(false);
				Debug.Log("DONEEEEEEEE "+bet[i].gameObject.GetComponentInChildren<Text>().text);
			}
			
			betPlayer=-1;
			ComCard[0].SetActive(true);
			ComCard[1].SetActive(true);
			ComCard[2].SetActive(true);
			ComCard[3].SetActive(true);
			ComCard[4].SetActive(true);
			if(currentpot<GameState.potAmount){
			checkbettingPlayers();
			}
			currentpot=GameState.potAmount;
			GameObject last = ComCard[4];
			Image C6 = last.GetComponent<Image>();
			C6.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[4]);
			GameObject thirdCard = ComCard[0];
			Image t = thirdCard.GetComponent<Image>();
			t.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[0]);
			GameObject FirstCard = ComCard[1];
			Image F = FirstCard.GetComponent<Image>();
			F.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[1]);
			GameObject secondCard = ComCard[2];
			Image s = secondCard.GetComponent<Image>();
			s.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[2]);
			GameObject fourthCard = ComCard[3];
			Image fo = fourthCard.GetComponent<Image>();
			fo.sprite = Resources.Load<Sprite>("Textures/PlayingCards/" + json.rounds.common_cards[3]);
			ComCard[0].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[1].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[2].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[3].GetComponent<Animator>().SetBool("dealComCard",true);
			ComCard[4].GetComponent<Animator>().SetBool("dealComCard",true);
			cardsAssignAudio.Play();
			
			if(json.rounds.pot_amount>0){
				for (int i=0;i<5;i++){
					if(currentRound.Contains(i)){
					if(GameState.lastBetAmount>0){
					Betchips[i].SetActive(true);
					animators[i].SetBool("Bet"+(i+1),true);
					Betchips[i].transform.position=BetchipsTarget[i].transform.position;
					}}
				}
				allBetchips.SetActive(true);
				}else{
				allBetchips.SetActive(false);
				}
			riverBool = true;
			GameState.myBetAmount = 0;
		
		
		}
		
		// All 25 outlines are cleared, then the cards in this client's slots at children 8 to 11
		// and 20 to 24 that appear in its best hand are outlined again.
		for(int i=0; i<=24 ;i++){
				if(cardsDeck.transform.GetChild(i)){
				cardsDeck.transform.GetChild(i).GetComponent<Outline>().enabled = false;
				}
			}
		// Only the local player's roundKicker entry is used. The server's roundWinningHand card
		// names are matched against the sprite names on the table.
		foreach (RoundKicker playerKickerLst in json.roundKicker){
				if(playerKickerLst.id==roomPlayerId){
					for(int i=8; i<=11 ;i++){
						if(cardsDeck.transform.GetChild(i)){
							for(int j=0;j<playerKickerLst.roundWinningHand.Count;j++){
								if(cardsDeck.transform.GetChild(i).GetComponent<Image>().sprite.name==playerKickerLst.roundWinningHand[j]){
									cardsDeck.transform.GetChild(i).GetComponent<Outline>().enabled = true;
								}
							}
						}
					}

					for(int i=20; i<=24 ;i++){
						if(cardsDeck.transform.GetChild(i)){
							for(int j=0;j<playerKickerLst.roundWinningHand.Count;j++){
								if(cardsDeck.transform.GetChild(i).GetComponent<Image>().sprite.name==playerKickerLst.roundWinningHand[j]){
									cardsDeck.transform.GetChild(i).GetComponent<Outline>().enabled = true;
								}
							}
						}
					}
					// The server's hand description is shown from the flop onward. On pre-flop the
					// previous text is left in place.
					if(GameState.currentRound != GameState.Rounds.isPreFlop){
					assistText.text=playerKickerLst.details;
					}
				}
			}
		
		}
		else
		{
			// At showdown only the local bet is reset. showDownForAll handles the visuals.
			GameState.myBetAmount=0;
		}
	}
	/// <summary>
	/// Plays the bet-collect animation on every seat, at the seat getNewSeatIndex gives. Each panel
	/// is hidden again after 1.5 s.
	/// </summary>
	public void checkbettingPlayers(){
		foreach (Players player in json.players) {

			Debug.Log("BetAmmount "+player.bet_amount);
			
					int nextSeatIndex = getNewSeatIndex(player.seat_number);

					Transform player_info=name[nextSeatIndex].transform.GetChild(6);
					player_info.GetComponent<Animator>().SetBool("betted",true);
					StartCoroutine(hideBetpanel(player_info));
			
		}
		}
		/// <summary>
		/// Resets the betted flag, then deactivates the panel 1.5 seconds after checkbettingPlayers
		/// started it.
		/// </summary>
		private IEnumerator hideBetpanel(Transform Target){
			yield return new WaitForSeconds(1.5F);
			Target.GetComponent<Animator>().SetBool("betted",false);
			Target.gameObject.SetActive(false);
		}
	
	/// <summary>
	/// Leaving the app sends leaveRoom and returns to the game type scene through removePlayer.
	/// </summary>
	public void OnApplicationQuit() {
		removePlayerWrapper();
	}

	public void OnApplicationPause(){
	}
	/// <summary>
	/// Fills the slider by frame time over 30 seconds. Lerp(0, 30, t/30) equals the elapsed
	/// seconds, so the slider value is the seconds used. The loop ends at 30 without taking any
	/// action.
	/// </summary>
	private IEnumerator Timerwait(Slider slider)
	{
		
		turnChanged = true;
		while (animationTime < 30f)
			
			{
				animationTime += Time.deltaTime;
				float lerpValue = animationTime / 30f;
				slider.value = Mathf.Lerp(0f, 30f, lerpValue);
			// The alert plays once, when the bar passes 9 seconds and the active player is the
			// local one. Example: it fires on the first frame after 9.0 s, and timeends blocks
			// repeats.
			if(slider.value>9f && timeends==false && GameState.currentPlayerID == roomPlayerId){
				turnAlert.Play();
				timeends=true;
			}
				yield return null;
			}
	}

	public void exituponerror(){
		errorPanel.SetActive(false);
	}
	public void ShowprofitlossPanel(){
		profitlossPanel.SetActive(true);
	}
	public void HideprofitlossPanel(){
		profitlossPanel.SetActive(false);
	}
		public void ShowplayerStatsPanel(){
		playerStatsPanel.SetActive(true);
	}
	public void HideplayerStatsPanel(){
		playerStatsPanel.SetActive(false);
	}
		/// <summary>
		/// The sender's server seat is rotated to a screen slot. The bubble text is set and its
		/// animator enabled, and waitchathead collapses it after 4 seconds.
		/// </summary>
		public void generatechathead(string message, int seat){
		seat = getNewSeatIndex(seat);
		chathead[seat].transform.Find("chathead").GetChild(0).GetComponent<Text>().text = message;
		chathead[seat].transform.Find("chathead").GetComponent<Animator>().enabled=true;
		StartCoroutine(waitchathead(seat));
		}

		/// <summary>
		/// A seat of -1 shows the shared voice icon at index 5 with the sender's name. Any other
		/// seat is rotated and shows that slot's icon. audioResponse passes the number parsed from
		/// user_id as the seat.
		/// </summary>
		public void generateVoiceHead(string message, int seat){
		// generate voice head for other players
		if(seat != -1){
		seat = getNewSeatIndex(seat);
		voicehead[seat].SetActive(true);
		StartCoroutine(waitVoicehead(seat));
		}else{
		// generate voice head for spectetors.
		voicehead[5].SetActive(true);
		voicehead[5].transform.GetChild(0).GetComponent<Text>().text = message;
		StartCoroutine(waitVoicehead(5));
		}
		}
	/// <summary>
	/// Collapses the bubble to zero scale and stops its animator 4 seconds after it appeared.
	/// </summary>
	private IEnumerator waitchathead(int seat){
		yield return new WaitForSeconds(4f);
		chathead[seat].transform.Find("chathead").localScale=new Vector3(0f, 0f, 0f);
		chathead[seat].transform.Find("chathead").GetComponent<Animator>().enabled=false;
	}

		/// <summary>
		/// The wait uses the length of chatAudioSource.clip at the moment this starts, so the icon
		/// stays for the length of the clip being played.
		/// </summary>
		private IEnumerator waitVoicehead(int seat){
		yield return new WaitForSeconds(chatAudioSource.clip.length);
		voicehead[seat].SetActive(false);
		}
	    private void checkSocket (){
		}
		private IEnumerator isConnectedToRoom(){
			FindObjectOfType<Client>().send("connected");
			if(!FindObjectOfType<Client>().isConnected){
				Debug.Log("CLient in Room");
				StartCoroutine(MainMenu.instance.connectToServer(GameState.roomPort));
			}
			yield return new WaitForSeconds(2f);
			checkSocket();
		}
		/// <summary>
		/// seatIndex is a screen slot, so each player's seat is rotated the same way before
		/// comparing. The default picture is set first, so a previous player's photo does not
		/// linger if this one has none.
		/// </summary>
		public void showPlayerCareer(int seatIndex){
			CareeruserImage.sprite=Resources.Load<Sprite>("Textures/Lobby/profile-image");
			foreach(Players player in json.players){
				int nextSeatIndex=getNewSeatIndex(player.seat_number);
				if(nextSeatIndex == seatIndex){
					ExactID=player.id;
					Debug.Log("PLAYER ID "+player.id);
				   toggleCareer(player);
				}
			}
			CareerPanel.SetActive(true);
		}
		/// <summary>
		/// Fills the career panel from the player's user record. The same games_played value fills
		/// the games, hands played and total hands fields, and wins fills both win fields.
		/// </summary>
		public void toggleCareer(Players player){
			CareernameText.text=player.user.name;
			CareerjoinDateText.text=player.user.updated_at;
			CareerTotalGamesText.text=player.user.games_played.ToString();
			CareerhandsPlayedText.text=player.user.games_played.ToString();
			CareerTotalhandsText.text=player.user.games_played.ToString();
			string highest=kiloFormat(player.user.highest_chips);
			CareerchipsText.text=highest;
			CareerlevelText.text="LEVEL "+player.user.level;
			CareerbigPotText.text=player.user.biggest_pot.ToString();
			Careertotalwins.text=player.user.wins.ToString();
			CareerWinner.text=player.user.wins.ToString();
			if(player.user.profile_pic!=string.Empty){
				StartCoroutine(setImage (player.user.profile_pic,CareeruserImage));
			}
		}
		public void hidePlayerCareer(){
			CareerPanel.SetActive(false);
		}

		/// <summary>
		/// Deals three extra boards 3 seconds apart after a 1-second pause. The street decides
		/// which cards deal: all five on pre-flop, children 3 and 4 on the flop, only child 4 on
		/// the turn, and none on other streets.
		/// </summary>
		IEnumerator allinMSthree(){
			yield return new WaitForSeconds(1f);
			ComCardPair1.SetActive(true);
			ComCardPair1.GetComponent<Animator>().SetBool("multipleshowdown",true);
			if(GameState.currentRound == GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=0;i<5;i++){
				ComCardPair1.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound==GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=3;i<5;i++){
				ComCardPair1.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound==GameState.Rounds.isTurn){
					ComCardPair1.transform.GetChild(4).GetComponent<Animator>().SetBool("dealComCard",true);
			}
			yield return new WaitForSeconds(3f);
			ComCardPair2.SetActive(true);
			ComCardPair2.GetComponent<Animator>().SetBool("multipleshowdown",true);
			if(GameState.currentRound == GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=0;i<5;i++){
				ComCardPair2.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound==GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=3;i<5;i++){
				ComCardPair2.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound==GameState.Rounds.isTurn){
					ComCardPair2.transform.GetChild(4).GetComponent<Animator>().SetBool("dealComCard",true);
			}
			yield return new WaitForSeconds(3f);
			ComCardPair3.SetActive(true);
			ComCardPair3.GetComponent<Animator>().SetBool("multipleshowdown",true);
			if(GameState.currentRound == GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=0;i<5;i++){
				ComCardPair3.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound==GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=3;i<5;i++){
				ComCardPair3.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound==GameState.Rounds.isTurn){
					ComCardPair3.transform.GetChild(4).GetComponent<Animator>().SetBool("dealComCard",true);
			}

		}
		/// <summary>
		/// The same dealing as allinMSthree, for two extra boards.
		/// </summary>
		IEnumerator allinMStwo(){
			yield return new WaitForSeconds(1f);
			ComCardPair2.SetActive(true);
			ComCardPair2.GetComponent<Animator>().SetBool("multipleshowdown",true);
			if(GameState.currentRound == GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=0;i<5;i++){
				ComCardPair2.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound==GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=3;i<5;i++){
				ComCardPair2.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound==GameState.Rounds.isTurn){
					ComCardPair2.transform.GetChild(4).GetComponent<Animator>().SetBool("dealComCard",true);
			}
			yield return new WaitForSeconds(3f);
			ComCardPair3.SetActive(true);
			ComCardPair3.GetComponent<Animator>().SetBool("multipleshowdown",true);
			if(GameState.currentRound == GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=0;i<5;i++){
				ComCardPair3.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound==GameState.Rounds.isFlop && GameState.currentRound!=GameState.Rounds.isTurn){
				for(int i=3;i<5;i++){
				ComCardPair3.transform.GetChild(i).GetComponent<Animator>().SetBool("dealComCard",true);
				}
			}else if(GameState.currentRound != GameState.Rounds.isPreFlop && GameState.currentRound!=GameState.Rounds.isFlop && GameState.currentRound==GameState.Rounds.isTurn){
					ComCardPair3.transform.GetChild(4).GetComponent<Animator>().SetBool("dealComCard",true);
			}
		}
		/// <summary>
		/// Finishes a voice message. It stops the microphone and copies only the recorded part into
		/// a new clip, sized as seconds held times sample rate (3.5 s at 22100 Hz gives 77350
		/// samples). It then writes a WAV, converts it to MP3, encodes it as base64 and uploads it
		/// if it lasted 1 to 10 seconds.
		/// </summary>
		public void OnPointerUp(){
			Lobby.instance.toggleChat();
			Microphone.End(string.Empty);
			// The recording buffer holds 10 seconds, so trimming to the time held keeps silence
			// out of the upload.
			AudioClip clipNew = AudioClip.Create(recording.name, (int)((Time.time-startRecordingTime)*recording.frequency), recording.channels, recording.frequency, false);
			Debug.Log(" Audio Duration " + ((Time.time-startRecordingTime)*recording.frequency));

			float[] soundData=new float[(int)((Time.time-startRecordingTime)*recording.frequency)];
			recording.GetData(soundData, 0);
			clipNew.SetData(soundData, 0);

			recording = clipNew;
			 SavWav save = new SavWav();

        	save.Save(Application.persistentDataPath+ "/Recording.wav", recording);

			 // The MP3 is encoded at LAME's ABR 128 preset.
			 LAMEPreset preset = LAMEPreset.ABR_128;
			WaveToMP3(Application.persistentDataPath+ "/Recording.wav", Application.persistentDataPath+"/RecordingMP3.mp3",preset);
			byte[] fileData = File.ReadAllBytes(Application.persistentDataPath+"/RecordingMP3.mp3");
						string audioString = Convert.ToBase64String(fileData);
						
						Debug.Log("Recorded Bytes legth = " + audioString.Length);
						
						audioRecieve = string.Empty;
						
						sendMore = true;
						
						// recording.length is the trimmed clip's length in seconds. Clips shorter
						// than 1 s or longer than 10 s are encoded but never uploaded.
						if(sendingAudio==false && recording.length>=1f && recording.length<=10f){
							StartCoroutine(uploadAudio("data:audio/mp3;base64,"+audioString));
						}
		}

		/// <summary>
		/// Reads the WAV and writes an MP3 with the same wave format. The using blocks close both
		/// files before the caller reads the MP3 back.
		/// </summary>
		public static void WaveToMP3(string waveFileName, string mp3FileName,LAMEPreset bitRate = LAMEPreset.ABR_128)
			{
				using (var reader = new WaveFileReader(waveFileName))
				using (var writer = new LameMP3FileWriter(mp3FileName, reader.WaveFormat, bitRate))
				ExtendUtility.CopyTo(reader, writer);
			}

		/// <summary>
		/// Starts a non-looping 10-second recording on the default microphone and notes the start
		/// time, which OnPointerUp uses to trim the clip.
		/// </summary>
		public void OnPointerDown(){
			int freq = 22100;
			
			if(audios.ContainsKey(AppSharedPreferences.getId().ToString())){
				audios[AppSharedPreferences.getId().ToString()]=null;
			}
			recording = Microphone.Start(string.Empty, false, 10, freq);
			startRecordingTime=Time.time;
		}

		/// <summary>
		/// Posts the audio as a JSON body, with the token sent both in the Authorization header and
		/// in the body. It reads the returned audioUrl and announces it to the table with the
		/// sender's server seat (or -1) and name.
		/// </summary>
		private IEnumerator uploadAudio(string audio) {
						Dictionary<string, string> headers = new Dictionary<string, string>();
						headers.Add("Authorization", AppSharedPreferences.getToken());
						string data = "{\"audio\":\"" + audio + "\",\"token\":\"" + AppSharedPreferences.getToken() + "\"}";
						Debug.Log("Uploading audio :  " + audio.Length);
						// ASCII encoding keeps the body intact, because the data URI and JSON
						// punctuation are ASCII.
						byte[] pData = Encoding.ASCII.GetBytes(data.ToCharArray());
						WWW output = new WWW(AppConst.uploadAudio, pData, headers);
						yield return output;
						string outputString = output.text;
						Debug.Log(outputString);
						Audio audioresponse = JsonUtility.FromJson<Audio> (outputString);

						Debug.Log(audioresponse.audioUrl);
						// mySeat is sent unrotated. Each receiving client rotates it for its own
						// view.
						AppConst.sendData("audio|"+audioresponse.audioUrl+"|"+mySeat + "|"+AppSharedPreferences.getName());
		}

		/// <summary>
		/// Downloads a clip announced by another client, makes it the chat audio source's clip,
		/// adds it to the chat as message type "2", shows the voice icon and plays it.
		/// </summary>
		public IEnumerator audioResponse(string user_id,string user_name,string audiourl){

			using(WWW www = new WWW(audiourl))
        	{
            yield return www;
           	AudioClip audioClip = www.GetAudioClip();
			chatAudioSource.clip=audioClip;
			// user_id must be numeric, or Int32.Parse throws and the message is not added.
			Messages msg = new Messages (string.Empty, "2",Int32.Parse(user_id), string.Empty, user_name, 1,string.Empty,audioClip);
			Debug.Log("Audio Duration**"+audioClip.length);
			
			generateVoiceHead(user_name, Int32.Parse(user_id));

			
			chatList.Add(msg);
			PopulateChat();
			chatAudioSource.Play();
        }
        
		}
}
