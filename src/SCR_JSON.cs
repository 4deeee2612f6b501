/*
 * Serializable shapes that JsonUtility fills from the login reply: JSON holds the token, its type,
 * its expiry and the responseCode, with a nested User1 profile. Keys map by field name, and absent
 * keys keep defaults such as 0 or null.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class JSON
{
    public string token;
    public string token_type;
    public string responseMessage;
    public int expires_at;
    public User1 user;
    public int responseCode;
}

[Serializable]
public class User1
{
    public int id;
    public string name;
    public string email;
    public string profile_pic;
    public int games_played;
    public int chips;
    public int level;
    public int wins;
    public int biggestPot;
    public string country;
    public string created_at;
    public string updated_at;
}
