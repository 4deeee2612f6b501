/*
 * Holds a single URL string for an audio resource as a serializable record.
 */
using System;

[Serializable]
public class Audio
{
    public string audioUrl;
}
