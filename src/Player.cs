/*
 * Drives the local seat's betting controls at a poker table. Every frame, Update reads the shared
 * static GameState and MyGameManager values to show either the pre-action panel, while another
 * player acts, or the action panel, on this player's turn. It also sizes the bet slider and keeps
 * each button's label colour in step with whether the button is interactable. The action methods
 * (call, check, Bet, Fold) lock the controls and pass an amount to updateActivePlayer, which sends
 * one pipe-delimited message through AppConst.sendData. A pre-action picked with prebuttons is
 * stored in the statics precontrollsIndex and preControls, and WaitForPreTurn plays it
 * automatically one second after the turn arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;
public class Player : MonoBehaviour
{
    /// <summary>
    /// Seat data set by the eight-argument constructor; the methods in this class read GameState
    /// instead of these fields.
    /// </summary>
    public int ID;
    public int myChipAmount;
    public int myBetAmount;
    public List<string> hand;
    public string[] handCards;
    public int points;
    public int wins;
    public int losses;
    public string state;

    public Button callBtn;
    public Button foldBtn;
    public Button checkBtn;
    public Button confirmBtn;
    public Button allInBtn;
    public Button halfInBtn;
    public Button betAmountBtn;
    public Button plusbet;
    public Button lessbet;
    public Text chipsText;

    public Slider betSlider;
    public GameObject raisePanel;
    public GameObject buttonPanel;

    public Animator betAnimator1;
    public Animator betAnimator2;
    public Animator betAnimator3;
    public Animator betAnimator4;
    public Animator betAnimator5;

    public static bool roundEnds;


    public Text updatedBetText;

    /// <summary>
    /// Assigned in Start, so it stays null until this component has started.
    /// </summary>
    public static Player instance;

    [Header("Pre Actions Buttons COntroller")]
    public GameObject precall;
    public GameObject preCheckfold;
    public GameObject precallany;
    public GameObject preControlsPanel;
    public GameObject postControlsPanel;

    public Text myPrecallAmount;

    /// <summary>
    /// Together these hold the queued pre-action: precontrollsIndex is -1 for none, 0 for
    /// check/fold, 1 for call and 2 for call any, and preControls says one is pending.
    /// </summary>
    public static bool preControls = false;
    public static int precontrollsIndex = 0;
    /// <summary>
    /// Chips still needed to match the last bet, refreshed only while another player is acting.
    /// </summary>
    int mycallAmount = 0;
    /// <summary>
    /// Handle of the running WaitForPreTurn coroutine; while it is non-null, Update will not start
    /// a second one.
    /// </summary>
    Coroutine preTurn;
    /// <summary>
    /// Set by updateActivePlayer and cleared once the turn moves to someone else; while it is set,
    /// Update stops forcing the short-stack button layout.
    /// </summary>
    bool actionSent;

    private string URLRoundUpdate = "http://demo.example/hpoker/round/update.php?id=";

    public Player()
    {
    }

    public Player(int id, int chips, int betAmount, List<string> hand, string state, int points, int wins, int losses)
    {
        this.ID = id;
        this.myChipAmount = chips;
        this.myBetAmount = betAmount;
        this.hand = hand;
        this.state = state;
        this.points = points;
        this.wins = wins;
        this.losses = losses;
    }
    private void Start()
    {
        instance = this;
        // Begins with no pre-action queued and the pre-action panel hidden until
        // MyGameManager.turnChanged reopens it.
        precontrollsIndex = -1;
        preControlsPanel.SetActive(false);
    }

    void Update()
    {
        // Idle players and visitors get neither panel, though later steps in this frame can still
        // show the action panel on this player's turn.
        if (GameState.myState == "idle" || MyGameManager.isVisitor)
        {
            preControlsPanel.SetActive(false);
            postControlsPanel.SetActive(false);
        }
        // For plo on this player's turn, confirm is disabled when personal chips are below the
        // last bet and enabled only when they exceed the minimum raise; between the two, the
        // previous state is kept. For nhl it is only ever disabled here, when the slider is at
        // zero.
        if (GameState.currentGameType == "plo" && GameState.currentPlayerID == MyGameManager.roomPlayerId)
        {
            if (GameState.personalChips < GameState.lastBetAmount)
            {
                confirmBtn.interactable = false;
            }
            else if (GameState.personalChips > GameState.currentMinRaise)
            {
                confirmBtn.interactable = true;
            }
        }
        else if (GameState.currentGameType == "nhl" && GameState.currentPlayerID == MyGameManager.roomPlayerId && betSlider.value == 0)
        {
            confirmBtn.interactable = false;
        }
        // Pot-limit range runs from the big blind up to the smaller of personal chips and the pot,
        // so 500 chips with a 300 pot give a maximum of 300. The minimum is replaced further down
        // in the same frame.
        if (GameState.currentGameType == "plo")
        {
            betSlider.minValue = GameState.bigBlindAmount;
            if (GameState.personalChips < GameState.potAmount)
            {
                betSlider.maxValue = GameState.personalChips;
            }
            else
            {
                betSlider.maxValue = GameState.potAmount;
            }
        }

        if (MyGameManager.isVisitor || GameState.totalPlayers == 1)
        {
            postControlsPanel.SetActive(false);
        }
        chipsText.text = AppSharedPreferences.getChips().ToString("#,##0");
        // While someone else acts, actionSent is reset and the call amount is shown on the
        // pre-call button: a last bet of 200 with 50 already in shows 150, and zero or less shows
        // nothing.
        if (GameState.currentPlayerID != MyGameManager.roomPlayerId)
        {
            actionSent = false;
            mycallAmount = GameState.lastBetAmount - GameState.myBetAmount;
            if (mycallAmount > 0)
            {
                myPrecallAmount.text = "" + mycallAmount;
            }
            else
            {
                myPrecallAmount.text = string.Empty;
            }
        }



        // turnChanged is consumed here, so the pre-action panel reopens once per turn change
        // rather than every frame.
        if (MyGameManager.turnChanged && GameState.myState != "idle" && !MyGameManager.isVisitor)
        {
            preControlsPanel.SetActive(true);
            postControlsPanel.SetActive(false);
            MyGameManager.turnChanged = false;
        }

        // Each label is drawn grey when its button is not interactable and white when it is; the
        // same pattern repeats for check, call and fold.
        if (!betAmountBtn.interactable)
        {
            Color newCol = new Color();
            ColorUtility.TryParseHtmlString("#858585FF", out newCol);
            betAmountBtn.transform.GetChild(0).GetComponent<Text>().color = newCol;
        }
        else
        {
            Color newCol = new Color();
            ColorUtility.TryParseHtmlString("#FFFFFFFF", out newCol);
            betAmountBtn.transform.GetChild(0).GetComponent<Text>().color = newCol;
        }

        if (!checkBtn.interactable)
        {
            Color newCol = new Color();
            ColorUtility.TryParseHtmlString("#858585FF", out newCol);
            checkBtn.transform.GetChild(0).GetComponent<Text>().color = newCol;
        }
        else
        {
            Color newCol = new Color();
            ColorUtility.TryParseHtmlString("#FFFFFFFF", out newCol);
            checkBtn.transform.GetChild(0).GetComponent<Text>().color = newCol;
        }
        if (!callBtn.interactable)
        {
            Color newCol = new Color();
            ColorUtility.TryParseHtmlString("#858585FF", out newCol);
            callBtn.transform.GetChild(0).GetComponent<Text>().color = newCol;
        }
        else
        {
            Color newCol = new Color();
            ColorUtility.TryParseHtmlString("#FFFFFFFF", out newCol);
            callBtn.transform.GetChild(0).GetComponent<Text>().color = newCol;
        }
        if (!foldBtn.interactable)
        {
            Color newCol = new Color();
            ColorUtility.TryParseHtmlString("#858585FF", out newCol);
            foldBtn.transform.GetChild(0).GetComponent<Text>().color = newCol;
        }
        else
        {
            Color newCol = new Color();
            ColorUtility.TryParseHtmlString("#FFFFFFFF", out newCol);
            foldBtn.transform.GetChild(0).GetComponent<Text>().color = newCol;
        }
        // On this player's turn a queued pre-action takes over; otherwise the action panel is
        // shown to non-visitors.
        if (GameState.currentPlayerID == MyGameManager.roomPlayerId)
        {
            preControlsPanel.SetActive(false);
            if (preControls)
            {
                // Checked every frame while it is this player's turn and preControls is set; one
                // coroutine runs until delayPreControlsfalse clears it.
                if (preTurn == null) preTurn = StartCoroutine(WaitForPreTurn());
            }
            else if (!MyGameManager.isVisitor)
            {
                postControlsPanel.SetActive(true);
            }

        }
        // At showdown any queued pre-action is dropped, and with none queued all three check marks
        // are hidden.
        if (MyGameManager.showdownBool)
        {
            precontrollsIndex = -1;
        }
        if (precontrollsIndex == -1)
        {
            preCheckfold.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precall.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precallany.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            preCheckfold.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precall.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precallany.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);

            preCheckfold.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precall.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precallany.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }

        // Check replaces call when this player's bet already matches the last bet.
        if (GameState.myBetAmount == GameState.lastBetAmount)
        {
            callBtn.gameObject.SetActive(false);
            checkBtn.gameObject.SetActive(true);
        }
        else
        {
            callBtn.gameObject.SetActive(true);
            checkBtn.gameObject.SetActive(false);
        }



        // Any exception in this block, such as one from a failed GameObject.Find lookup, is caught
        // and ignored, so the remaining steps are skipped for that frame.
        try
        {
            if (GameState.currentGameType == "nhl")
            {
                // The nhl maximum is personal chips when the room type is 1, and otherwise the
                // value from AppSharedPreferences.getTChips.
                if (GameState.currentRoomType == 1)
                    betSlider.maxValue = GameState.personalChips;
                else
                    betSlider.maxValue = AppSharedPreferences.getTChips();
            }
            // The minimum is the amount still owed to match the last bet; for plo this overrides
            // the big-blind minimum set above.
            betSlider.minValue = GameState.lastBetAmount - GameState.myBetAmount;

            GameObject obj = GameObject.Find("MyBetAmountText");
            Text mytext = obj.GetComponent<Text>();
            // The slider value is truncated to an int and formatted with thousands separators, so
            // 12345.6 shows as 12,345.
            mytext.text = ((int)betSlider.value).ToString("#,##0");

            // When nothing is owed, the minimum becomes this player's current bet instead of the
            // owed amount.
            if (GameState.currentPlayerID == MyGameManager.roomPlayerId && GameState.myBetAmount == GameState.lastBetAmount)
            {
                betSlider.minValue = GameState.myBetAmount;
                callBtn.gameObject.SetActive(false);
                checkBtn.gameObject.SetActive(true);
            }
            else if (GameState.currentPlayerID == MyGameManager.roomPlayerId && GameState.myBetAmount != GameState.lastBetAmount)
            {
                betSlider.minValue = GameState.lastBetAmount - GameState.myBetAmount;
                buttonPanel.gameObject.SetActive(true);
                callBtn.gameObject.SetActive(true);
                checkBtn.gameObject.SetActive(false);
            }

            // If this player's chips for the room type do not exceed the last bet and nothing has
            // been sent yet, the slider is set to all of them and only call and fold stay enabled.
            // This is reapplied every frame until updateActivePlayer sets actionSent.
            if (GameState.currentRoomType == 1)
            {
                if (GameState.currentPlayerID == MyGameManager.roomPlayerId && !actionSent && AppSharedPreferences.getChips() <= GameState.lastBetAmount)
                {
                    betSlider.value = AppSharedPreferences.getChips();
                    betAmountBtn.interactable = false;
                    checkBtn.interactable = false;
                    callBtn.interactable = true;
                    foldBtn.interactable = true;
                }
            }
            else
            {
                if (GameState.currentPlayerID == MyGameManager.roomPlayerId && !actionSent && AppSharedPreferences.getTChips() <= GameState.lastBetAmount)
                {
                    betSlider.value = AppSharedPreferences.getTChips();
                    betAmountBtn.interactable = false;
                    checkBtn.interactable = false;
                    callBtn.interactable = true;
                    foldBtn.interactable = true;
                }
            }
        }
        catch (Exception)
        { }
    }
    private IEnumerator WaitForPreTurn()
    {
        // After the one-second wait the queued choice is played: index 0 folds when facing a
        // larger bet and checks when bets are level, while indexes 1 and 2 both call. Each branch
        // clears the index; with index -1 nothing is sent.
        yield return new WaitForSeconds(1f);
        postControlsPanel.SetActive(false);


        if (precontrollsIndex == 0 && GameState.lastBetAmount > GameState.myBetAmount)// fold
        {
            Fold();

            precontrollsIndex = -1;
        }
        else if (precontrollsIndex == 0 && GameState.lastBetAmount == GameState.myBetAmount)// check
        {
            check();
            precontrollsIndex = -1;
        }
        else if (precontrollsIndex == 1) // call
        {
            call();
            precontrollsIndex = -1;
        }
        else if (precontrollsIndex == 2) //call any
        {
            call();
            precontrollsIndex = -1;
        }
        // preControls is cleared only after this, so Update keeps the normal controls hidden until then.
        this.StartCoroutine(delayPreControlsfalse());


    }
    /// <summary>
    /// Locks every control, then works out the amount to send. With a last bet of 200, 50 already
    /// in and 1000 personal chips, it sends 150; when the last bet reaches or exceeds personal
    /// chips, it sends all personal chips. GameState.myBetAmount is overwritten with the sent
    /// amount.
    /// </summary>
    public void call()
    {
        callBtn.interactable = false;
        checkBtn.interactable = false;
        foldBtn.interactable = false;
        betAmountBtn.interactable = false;
        confirmBtn.interactable = false;
        betSlider.interactable = false;
        lessbet.interactable = false;
        plusbet.interactable = false;

        Debug.Log("Call() called");
        GameState.currentRoomStats = "call";
        if (GameState.currentRoomType == 1)
        {
            if (AppSharedPreferences.getChips() <= GameState.lastBetAmount)
            {
                GameState.myBetAmount = AppSharedPreferences.getChips();
            }
        }
        else
        {
            if (GameState.lastBetAmount >= GameState.personalChips)
            {
                GameState.myBetAmount = GameState.personalChips;
            }
        }

        // The else branch subtracts whatever myBetAmount holds at this point, including a value
        // set by the room-type check just above.
        if (GameState.lastBetAmount >= GameState.personalChips)
        {
            GameState.myBetAmount = GameState.personalChips;
        }
        else
        {
            GameState.myBetAmount = GameState.lastBetAmount - GameState.myBetAmount;
        }



        updateActivePlayer(GameState.myBetAmount);
    }
    private IEnumerator delayPreControlsfalse()
    {
        yield return new WaitForSeconds(0f);

        preControls = false;
        // Clearing preTurn lets a later turn start a fresh WaitForPreTurn.
        preTurn = null;
    }
    public void BetsliderValueChange()
    {
        // Shows the raw float value, unlike the formatted MyBetAmountText label that Update
        // writes.
        updatedBetText.text = betSlider.value.ToString();
    }
    public void check()
    {
        callBtn.interactable = false;
        checkBtn.interactable = false;
        foldBtn.interactable = false;
        betAmountBtn.interactable = false;
        confirmBtn.interactable = false;
        betSlider.interactable = false;
        lessbet.interactable = false;
        plusbet.interactable = false;
        Debug.Log("Call() called");
        GameState.currentRoomStats = "check";




        // A check always sends an amount of 0.
        updateActivePlayer(0);
    }
    /// <summary>
    /// Sends the slider value as the bet, or all personal chips when the last bet already reaches
    /// them. The raise panel then closes, the button panel returns to full scale, and the slider
    /// and its label reset to 0 after sending.
    /// </summary>
    public void Bet()
    {
        callBtn.interactable = false;
        checkBtn.interactable = false;
        foldBtn.interactable = false;
        betAmountBtn.interactable = false;
        confirmBtn.interactable = false;
        betSlider.interactable = false;
        lessbet.interactable = false;
        plusbet.interactable = false;
        Debug.Log("Call() called");
        GameState.currentRoomStats = "bet";

        if (GameState.lastBetAmount >= GameState.personalChips)
        {
            GameState.myBetAmount = GameState.personalChips;
        }
        else
        {
            GameState.myBetAmount = (int)betSlider.value;
        }
        raisePanel.SetActive(false);
        buttonPanel.gameObject.SetActive(true);
        buttonPanel.transform.localScale = new Vector3(1, 1, 1);
        updateActivePlayer(GameState.myBetAmount);
        betSlider.value = 0;
        updatedBetText.text = "0";

    }
    /// <summary>
    /// Closes the raise panel without sending anything, undoing both steps of riase.
    /// </summary>
    public void terminateBet()
    {
        raisePanel.SetActive(false);
        buttonPanel.gameObject.SetActive(true);
        buttonPanel.transform.localScale = new Vector3(1, 1, 1);
    }
    public void Fold()
    {
        callBtn.interactable = false;
        checkBtn.interactable = false;
        foldBtn.interactable = false;
        betAmountBtn.interactable = false;
        confirmBtn.interactable = false;
        betSlider.interactable = false;
        lessbet.interactable = false;
        plusbet.interactable = false;

        // The slider owned by MyGameManager on the Main Camera object is reset before the fold is
        // sent.
        MyGameManager go = GameObject.Find("Main Camera").GetComponent<MyGameManager>();
        go.currentSlider.value = 0;
        Debug.Log("Call() called");
        GameState.currentRoomStats = "fold";
        updateActivePlayer(0);


    }
    /// <summary>
    /// Sets the status to allin and moves the slider to all chips for the room type, but sends
    /// nothing itself, and the controls stay locked.
    /// </summary>
    public void all_In()
    {
        callBtn.interactable = false;
        checkBtn.interactable = false;
        foldBtn.interactable = false;
        betAmountBtn.interactable = false;
        confirmBtn.interactable = false;
        betSlider.interactable = false;
        lessbet.interactable = false;
        plusbet.interactable = false;
        Debug.Log("Call() called");
        GameState.currentRoomStats = "allin";
        if (GameState.currentRoomType == 1)
        {
            betSlider.value = AppSharedPreferences.getChips();
        }
        else
        {
            betSlider.value = AppSharedPreferences.getTChips();
        }

    }
    /// <summary>
    /// Moves the slider to half of the player's chips for the room type using integer division, so
    /// 1001 becomes 500; like all_In, it sends nothing.
    /// </summary>
    public void half_Pot()
    {

        callBtn.interactable = false;
        checkBtn.interactable = false;
        foldBtn.interactable = false;
        betAmountBtn.interactable = false;
        confirmBtn.interactable = false;
        betSlider.interactable = false;
        lessbet.interactable = false;
        plusbet.interactable = false;
        Debug.Log("Call() called");
        GameState.currentRoomStats = "halfpot";
        if (GameState.currentRoomType == 1)
        {
            betSlider.value = AppSharedPreferences.getChips() / 2;
        }
        else
        {
            betSlider.value = AppSharedPreferences.getTChips() / 2;
        }

    }

    public void addBet()
    {

        // Steps by one hundredth of personal chips with integer division: 2500 chips move it by
        // 25, and below 100 chips the step is 0. The slider clamps the result to its range.
        betSlider.value += GameState.personalChips / 100;
    }
    public void subtrectBet()
    {
        betSlider.value -= GameState.personalChips / 100;
    }

    public void riase()
    {
        // Hides the button panel both by deactivating it and by scaling it to zero; Bet and
        // terminateBet undo both.
        buttonPanel.gameObject.SetActive(false);
        buttonPanel.transform.localScale = new Vector3(0, 0, 0);
        raisePanel.SetActive(true);
    }

    /// <summary>
    /// With a last bet, sets the slider to a multiple of it, so 200 and 3 give 600. With no last
    /// bet, an empty slider becomes the multiple itself and a non-zero one is scaled. The slider
    /// clamps values outside its range.
    /// </summary>
    public void multplyBy(int multiple)
    {
        if (GameState.lastBetAmount != 0)
        {
            betSlider.value = GameState.lastBetAmount * multiple;
        }
        else
        {
            if (betSlider.value == 0)
            {
                betSlider.value = (betSlider.value + 1) * multiple;
            }
            else if (betSlider.value > 0)
            {
                betSlider.value = betSlider.value * multiple;
            }
        }
    }


    /// <summary>
    /// Message fields in order: command, access token, status, room player id, amount. Setting
    /// actionSent first stops Update from re-enabling the short-stack buttons for the rest of the
    /// turn.
    /// </summary>
    private void updateActivePlayer(int betAmount)
    {
        actionSent = true;
        Debug.Log("updateRoomPlayer|" + GameState.currentRoomStats + "|" + MyGameManager.roomPlayerId + "|" + betAmount);
        AppConst.sendData("updateRoomPlayer|" + AppSharedPreferences.getAccessToken() + "|" + GameState.currentRoomStats + "|" + MyGameManager.roomPlayerId + "|" + betAmount);
    }


    /// <summary>
    /// Overload that takes the server reply and logs it one frame later.
    /// </summary>
    public IEnumerator updateActivePlayer(String response)
    {
        yield return null;
        Debug.Log("Updated Active Player: " + response);
        string jsonString = response;
    }
    /// <summary>
    /// Shows the chosen pre-action's check mark and hides the others. Choosing the index that is
    /// already queued hides every mark and clears the queue, so a second press on the same button
    /// turns it off. It also hides the button panel's third child.
    /// </summary>
    public void prebuttons(int index)
    {
        buttonPanel.transform.GetChild(2).gameObject.SetActive(false);
        if (index == 0)
        {
            preCheckfold.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            precall.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precallany.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }
        else if (index == 1)
        {
            preCheckfold.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precall.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            precallany.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }
        else if(index == 2)
        {
            preCheckfold.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precall.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precallany.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        }

        if (index == precontrollsIndex)
        {
            preCheckfold.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precall.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            precallany.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            preControls = false;
            precontrollsIndex = -1;
        }
        else
        {
            precontrollsIndex = index;
            preControls = true;
        }
    }
}
