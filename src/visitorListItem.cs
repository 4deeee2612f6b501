using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the table's watchers list.
/// </summary>
public class visitorListItem : MonoBehaviour
{
    public Text userName;

    public void Setup(Visitor item, MyGameManager manager)
    {
        this.userName.text = item.user.name;
    }
}
