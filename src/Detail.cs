/*
 * Stores a person's profile and play statistics, such as identity, level, country, picture, chip
 * counts, pot records, games played and wins.
 */
using System;

[Serializable]
public class Detail
{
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
