/*
 * Fills one notice row and handles a click on it. Setup copies the notice's title and creation
 * time into the row, and also into the static title and message, so those statics hold whichever
 * row was set up last. A click shows the shared message panel, found by object name, then posts
 * the notice id to AppConst.updateNotices with the stored token as the Authorization header.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class noticeItem : MonoBehaviour
{
    public Text txt_email;
    public Text txt_date;
    public Messages item;
    public static string title;
    public static string message;


    LeaderBoradScrollList scrollList;

    public GameObject messagePanel;
    public Dictionary<string, string> headers;
    public noticeItem()
    {
    }

    public void Setup(Messages item)
    {
        this.item = item;
        this.txt_email.text = item.title;
        this.txt_date.text = item.created_at;
        title = item.title;
        message = item.message;
    }

    public void onNoticeClick()
    {
        // Setting alpha and blocksRaycasts makes the panel visible and clickable without changing
        // its active state.
        GameObject.Find("emailMessagePanel").GetComponent<CanvasGroup>().alpha = 1;
        GameObject.Find("emailMessagePanel").GetComponent<CanvasGroup>().blocksRaycasts = true;
        GameObject.Find("subject").GetComponent<Text>().text = item.title;
        GameObject.Find("subject (1)").GetComponent<Text>().text = item.message;
        StartCoroutine(changestatus(item.id));
    }

    IEnumerator changestatus(int id)
    {
        headers = new Dictionary<string, string>();
        headers.Add("Authorization", AppSharedPreferences.getToken());

        // The body carries the id as a JSON string, so id 7 produces {"notice_id":"7"}, which is
        // ASCII-encoded and sent as POST data.
        string data = "{\"notice_id\":\"" + id + "\"}";
        Debug.Log("change status :  " + data);
        byte[] pData = Encoding.ASCII.GetBytes(data.ToCharArray());

        WWW output = new WWW(AppConst.updateNotices, pData, headers);

        yield return output;
        string outputString = output.text;
        Debug.Log(outputString);
        JSON lb = JsonUtility.FromJson<JSON>(outputString);
    }
}
