/// <summary>
/// Table state shared by the lobby, the game manager and the betting controls.
/// </summary>
public static class GameState
{
    public enum Rounds { isPreFlop, isFlop, isPreDeal, isTurn, isRiver, isShowdown }

    /// <summary>
    /// Static fields outlive scene loads, and every script sees the same values.
    /// </summary>
    public static Rounds currentRound;
    public static bool inRoom;
    /// <summary>
    /// Set from the server's getPort reply in Client before the room connection starts.
    /// </summary>
    public static int roomPort;
    public static int currentRoom;
    public static int currentRoomType;
    /// <summary>
    /// String fields start empty rather than null.
    /// </summary>
    public static string currentGameType = string.Empty;
    public static int currentRoomBuying;
    public static int maxCurrentRoomBuying;
    public static int smallBlindAmount;
    public static int bigBlindAmount;
    public static int currentMinRaise;
    public static string currentRoomStats = string.Empty;
    public static int currentPlayerID;
    public static int lastBetAmount;
    public static int myBetAmount;
    public static string myState = string.Empty;
    public static int personalChips;
    public static int potAmount;
    public static int totalPlayers;
}

public static class GamePlayManager
{
    public static bool gameStarted;
}
