/*
 * Tournament groups the caller's own position and name with the tournament players and details.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class My
{
    public int position;
    public string name;
}

[Serializable]
public class Tournament
{
    public My my;
    public List<TPlayer> players;
    public Details details;
}
