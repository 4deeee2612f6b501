/*
 * Stores an account's id, identity fields and play statistics. It has Detail's fields plus an id,
 * and Players, Visitor and UserDetail embed it.
 */
using System;

[Serializable]
public class User
{
    public int id;
    public string name;
    public string email;
    public int level;
    public string country;
    public string profile_pic;
    public int chips;
    public int biggest_pot;
    public int highest_chips;
    public int games_played;
    public int wins;
    public string created_at;
    public string updated_at;
}
