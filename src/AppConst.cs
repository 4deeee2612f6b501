/*
 * Reads the host, port and HTTP base from environment variables once, when the class is first
 * used, falling back to local defaults; each HTTP endpoint is the base with a path appended.
 * sendData hands a line to whichever Client is in the scene.
 */
using System;
using UnityEngine;

/// <summary>
/// Server addresses, from GAME_HOST, GAME_PORT and GAME_HTTP, and the socket send used by every
/// script.
/// </summary>
public static class AppConst
{
    public static string hostAddress = setting("GAME_HOST", "127.0.0.1");
    public static int port = int.Parse(setting("GAME_PORT", "9000"));
    static string http = setting("GAME_HTTP", "http://127.0.0.1:8080/");
    public static string leaderboard = http + "leaderboard";
    public static string updateNotices = http + "updateNotices";
    public static string updateChips = http + "updateChips";
    public static string uploadAudio = http + "uploadAudio";
    public static string baseURLLiveUploadsU = http + "uploads/";

    /// <summary>
    /// An empty variable counts as unset.
    /// </summary>
    static string setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    public static void sendData(string data)
    {
        UnityEngine.Object.FindObjectOfType<Client>().send(data);
    }
}
