/*
 * Defines the serializable records for a room's state. RootObject describes a room with its
 * blinds, buy-in limits, seat limit, flags and response status. It nests the seated Players, the
 * Visitors, the tournament, round, kicker, message and side-pot winner data. Players and Visitor
 * share most fields, but a player's hand is a list of strings while a visitor's hand is a single
 * string. Only Players carry money, buy-in and winnings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Players
{
    public int id;
    public int room_id;
    public int user_id;
    public bool player_type;
    public List<string> hand;
    public int seat_number;
    public string player_state;
    public int bet_amount;
    public int player_money;
    public int buy_in;
    public int winnings;
    /// <summary>
    /// Typed as object rather than string, unlike updated_at, so this field can hold a value of any
    /// type.
    /// </summary>
    public object created_at;
    public string updated_at;
    public User user;
}

[Serializable]
public class Visitor
{
    public int id;
    public int room_id;
    public int user_id;
    public bool player_type;
    public string hand;
    public int seat_number;
    public string player_state;
    public int bet_amount;
    public object created_at;
    public string updated_at;
    public User user;
}

[Serializable]
public class RootObject
{
    public int id;
    public string name;
    public int min_blind;
    public int max_blind;
    public int min_buying;
    public int max_buying;
    public int seat_limit;
    public int room_type;
    public bool status;
    public bool first_round;
    public string created_at;
    public string updated_at;
    public string responseMessage;
    public int responseCode;
    public int room_player_id;
    public int seat_number;
    public Tournament tournament;
    public List<Players> players;
    public List<Visitor> visitors;
    public Rounds rounds;
    public Kicker Kicker;
    public List<RoundKicker> roundKicker;
    public List<Messages> messages;
    public List<SidePotWinners> sidePotWinners;
}
