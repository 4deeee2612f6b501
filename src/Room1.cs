/*
 * One record type serves both cash rooms and tournaments, so tournament fields such as start and
 * end times and time left sit beside the buy-in, blind and seat limits; Item carries a reply's
 * rooms together with its response code.
 */
using System;

/// <summary>
/// A cash room or tournament as listed by getRooms and getTournaments.
/// </summary>
[Serializable]
public class Room1
{
    public int id;
    public string name;
    public int min_buying;
    public int max_buying;
    public int min_blind;
    public int max_blind;
    public int seat_limit;
    public int numberOfPlayers;
    public string picture;
    public string start_time;
    public string end_time;
    public string time_left;
    public int is_start;
    public string country_code;
    public string game_type;

    /// <summary>
    /// Parameters follow field order one for one, so positional calls must keep that order.
    /// </summary>
    public Room1(int id, string name, int min_buying, int max_buying, int min_blind, int max_blind, int seat_limit, int numberOfPlayers,
        string picture, string start_time, string end_time, string time_left, int is_start, string country_code, string game_type)
    {
        this.id = id;
        this.name = name;
        this.min_buying = min_buying;
        this.max_buying = max_buying;
        this.min_blind = min_blind;
        this.max_blind = max_blind;
        this.seat_limit = seat_limit;
        this.numberOfPlayers = numberOfPlayers;
        this.picture = picture;
        this.start_time = start_time;
        this.end_time = end_time;
        this.time_left = time_left;
        this.is_start = is_start;
        this.country_code = country_code;
        this.game_type = game_type;
    }
}

[Serializable]
public class Item
{
    /// <summary>
    /// The rooms array and responseCode come from the same reply.
    /// </summary>
    public Room1[] rooms;
    public int responseCode;
}
