/*
 * Wraps one card, stored as a string, as a serializable record.
 */
using System;

[Serializable]
public class PlayerHand
{
    public string card;
}
