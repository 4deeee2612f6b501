/*
 * Fills one profit-and-loss row from a playerStats entry with name, buy-in and winnings, showing
 * positive winnings in green with a plus sign and negative ones in red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;

public class profitlossListItem : MonoBehaviour {


    public Text userName;
    public Text buyin;
    public Text winnings;

    public profitlossListItem () {
    }

    public void Setup(playerStats item, MyGameManager manager)
    {
        this.userName.text = item.name;
        this.buyin.text =   item.buyIn.ToString();

        // Zero keeps the text's current colour, which may be left over from an earlier Setup on
        // the same row.
        if (item.winning > 0)
        {
            winnings.text = "+" + item.winning;
            winnings.color = new Color32(43, 181, 0, 255);
        }
        else if(item.winning < 0)
        {
            winnings.text = "" + item.winning;
            winnings.color = new Color32(203, 0, 0, 255);
        }
        else
        {
            winnings.text = "" + item.winning;

        }
    }


    /// <summary>
    /// Downloads an image from the uploads base URL plus the given path, then builds a sprite from
    /// the whole texture with its pivot at the bottom-left corner.
    /// </summary>
    IEnumerator setImage(string imageUrl, Image profileImage)
    {
        WWW www = new WWW(AppConst.baseURLLiveUploadsU + "/" + imageUrl);
        yield return www;
        profileImage.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
    }
}
