using System;
using System.Collections.Generic;

/// <summary>
/// The hand in progress as the room snapshot gives it; id 0 means no hand.
/// </summary>
[Serializable]
public class Rounds
{
    public int id;
    public string round_type;
    public string game_state;
    public int pot_amount;
    public int current_bet_amount;
    public int active_room_player_id;
    public List<string> common_cards;
    public List<string> sidePot;
    public List<int> winner_id;
}

[Serializable]
public class Kicker
{
    public List<string> winningCards;
}

[Serializable]
public class RoundKicker
{
    public int id;
    public List<string> roundWinningHand;
    public string details;
}

[Serializable]
public class SidePotWinners
{
    public int id;
    public int pot_amount;
}

[Serializable]
public class Details
{
    public int first_prize;
    public int second_prize;
    public int third_prize;
}

[Serializable]
public class ProfitLoss
{
}

/// <summary>
/// A seated player's session figures for the profit and loss list.
/// </summary>
[Serializable]
public class playerStats
{
    public string name;
    public int buyIn;
    public int winning;

    public playerStats(string name, int buyIn, int winning)
    {
        this.name = name;
        this.buyIn = buyIn;
        this.winning = winning;
    }
}

[Serializable]
public class updateChips
{
    public int responseCode;
    public string chips;
    public int player_money;
}
