/*
 * LB holds one leaderboard entry with the rank the server assigns, and LBoard holds the full list
 * as an array under leaderBoard; a leaderboard row shows rank, name, level, games and wins from
 * each entry.
 */
using System;

/// <summary>
/// One leaderboard entry; position is the rank the server gives.
/// </summary>
[Serializable]
public class LB
{
    public string name;
    public int level;
    public string profile_pic;
    public int games_played;
    public int wins;
    public float win_percentage;
    public int position;

    public LB(string name, int level, string profile_pic, int games_played, int wins, float win_percentage, int position)
    {
        this.name = name;
        this.level = level;
        this.profile_pic = profile_pic;
        this.games_played = games_played;
        this.wins = wins;
        this.win_percentage = win_percentage;
        this.position = position;
    }
}

[Serializable]
public class LBoard
{
    public LB[] leaderBoard;
}
