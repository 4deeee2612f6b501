/*
 * Stores one tournament entrant as a serializable record, with user and room ids, rank, money and
 * name.
 */
using System;

[Serializable]
public class TPlayer
{
    public int id;
    public int user_id;
    public int room_id;
    public int player_rank;
    public int player_money;
    public string name;
    public string created_at;
    public string updated_at;
}
