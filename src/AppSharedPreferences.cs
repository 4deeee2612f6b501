/*
 * Keeps the signed-in user's details under fixed PlayerPrefs keys and reads them back one by one;
 * the full set is written together and saved in one call, while chips, tournament chips and nhl
 * can be changed on their own later.
 */
using UnityEngine;

/// <summary>
/// The signed-in user's details, kept in PlayerPrefs so they outlive the scene and the session.
/// </summary>
public static class AppSharedPreferences
{
    public static void userFromPreferences(string response, string token, string tokenType, int id, int biggestPot, string name, int level,
        string email, string profilePic, int gamesPlayed, int chips, int wins, string country, string createdAt, string updatedAt)
    {
        PlayerPrefs.SetString("response", response);
        PlayerPrefs.SetString("token", token);
        PlayerPrefs.SetString("token_type", tokenType);
        PlayerPrefs.SetInt("id", id);
        PlayerPrefs.SetInt("biggest_pot", biggestPot);
        PlayerPrefs.SetString("name", name);
        PlayerPrefs.SetInt("level", level);
        PlayerPrefs.SetString("email", email);
        PlayerPrefs.SetString("profile_pic", profilePic);
        PlayerPrefs.SetInt("games_played", gamesPlayed);
        PlayerPrefs.SetInt("chips", chips);
        PlayerPrefs.SetInt("wins", wins);
        PlayerPrefs.SetString("country", country);
        PlayerPrefs.SetString("created_at", createdAt);
        PlayerPrefs.SetString("updated_at", updatedAt);
        // Save writes the whole set to disk now instead of waiting for a later save.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Joins type and token with a space: type Bearer and token abc give Bearer abc; with nothing
    /// stored both read as empty, giving a single space.
    /// </summary>
    public static string getToken() { return getTokenType() + " " + getAccessToken(); }
    public static string getAccessToken() { return PlayerPrefs.GetString("token"); }
    public static string getTokenType() { return PlayerPrefs.GetString("token_type"); }
    public static int getId() { return PlayerPrefs.GetInt("id"); }
    public static string getName() { return PlayerPrefs.GetString("name"); }
    public static int getlevel() { return PlayerPrefs.GetInt("level"); }
    public static int getChips() { return PlayerPrefs.GetInt("chips"); }
    /// <summary>
    /// Unlike userFromPreferences, these setters don't call Save, so the value stays in memory
    /// until a later save.
    /// </summary>
    public static void setTotalChips(int chips) { PlayerPrefs.SetInt("chips", chips); }
    /// <summary>
    /// Tournament chips use their own tchips key, apart from the chips total.
    /// </summary>
    public static int getTChips() { return PlayerPrefs.GetInt("tchips"); }
    public static void setTChips(int chips) { PlayerPrefs.SetInt("tchips", chips); }
    public static int getNHL() { return PlayerPrefs.GetInt("nhl"); }
    public static void setNHL(int nhl) { PlayerPrefs.SetInt("nhl", nhl); }
    public static int getBiggestPot() { return PlayerPrefs.GetInt("biggest_pot"); }
    public static int getGamesPlayed() { return PlayerPrefs.GetInt("games_played"); }
    public static int getWins() { return PlayerPrefs.GetInt("wins"); }
    public static string getProfilePic() { return PlayerPrefs.GetString("profile_pic"); }
    public static string getCountry() { return PlayerPrefs.GetString("country"); }
    public static string getCreatedAt() { return PlayerPrefs.GetString("created_at"); }
}
