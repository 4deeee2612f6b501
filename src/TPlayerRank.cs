using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the tournament standings: rank, name and stack.
/// </summary>
public class TPlayerRank : MonoBehaviour
{
    public Text rank;
    public Text userName;
    public Text money;

    public void Setup(int rank, TPlayer player, MyGameManager manager)
    {
        this.rank.text = rank.ToString();
        this.userName.text = player.name;
        this.money.text = manager.kiloFormat(player.player_money);
    }
}
