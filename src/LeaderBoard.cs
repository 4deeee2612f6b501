using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the leaderboard: rank, name, level, games and wins.
/// </summary>
public class LeaderBoard : MonoBehaviour
{
    public Text position;
    public Text userName;
    public Text level;
    public Text gamesPlayed;
    public Text wins;

    public void Setup(LB item)
    {
        this.position.text = item.position.ToString();
        this.userName.text = item.name;
        this.level.text = item.level.ToString();
        this.gamesPlayed.text = item.games_played.ToString();
        this.wins.text = item.wins.ToString();
    }
}
