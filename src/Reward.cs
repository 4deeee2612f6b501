/*
 * Holds a day count and a response message, both stored as integers.
 */
using System;

[Serializable]
public class Reward
{
    public int days;
    public int responseMessage;
}
