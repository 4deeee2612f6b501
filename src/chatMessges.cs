using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the table chat: the sender's name and the text.
/// </summary>
public class chatMessges : MonoBehaviour
{
    public Text userName;
    public Text message;
    public Messages item;

    public void Setup(Messages item, MyGameManager manager)
    {
        this.item = item;
        this.userName.text = item.user_name;
        this.message.text = item.message;
    }
}
