using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the tournament list: name, blinds, buy-in and players.
/// </summary>
public class tournamentItem : MonoBehaviour
{
    public Text tournamentName;
    public Text stakes;
    public Text buyin;
    public Text players;
    public Room1 item;

    public void Setup(Room1 item)
    {
        this.item = item;
        this.tournamentName.text = item.name;
        this.stakes.text = item.min_blind + " / " + item.max_blind;
        this.buyin.text = item.min_buying.ToString();
        this.players.text = item.numberOfPlayers + " / " + item.seat_limit;
    }
}
