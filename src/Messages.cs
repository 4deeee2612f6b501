using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A notice, a chat line or a voice message; the clip is set only for voice messages.
/// </summary>
[Serializable]
public class Messages
{
    public string message;
    public string messageType;
    public int id;
    public string title;
    public string user_name;
    public int is_read;
    public string created_at;
    public int seat_id;
    public AudioClip audioClip;

    public Messages(string message, string messageType, int id, string title, string user_name, int is_read, string created_at, AudioClip audioClip)
    {
        this.message = message;
        this.messageType = messageType;
        this.id = id;
        this.title = title;
        this.user_name = user_name;
        this.is_read = is_read;
        this.created_at = created_at;
        this.audioClip = audioClip;
    }
}

[Serializable]
public class Notices
{
    public List<Messages> notices;
}
