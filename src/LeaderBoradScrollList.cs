/*
 * Requests the leaderboard with the stored token as the Authorization header, parses the JSON
 * reply, and adds one pooled row per entry to the scroll panel. The shared busy flag is raised at
 * start and cleared once the reply arrives, even on error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoradScrollList : MonoBehaviour
{
    public List<LB> itemList;
    public Transform contentPanel;
    public SimpleObjectPool buttonObjectPool;
	public WWWForm form;
	public Dictionary<string,string>headers;
	public byte[] rawData;

    void Start()
    {
        itemList = new List<LB>();
        // Raising the shared busy flag keeps the loading screen visible until getLB clears it.
        Login.isBusy = true;
        StartCoroutine(getLB());  
    }
	public static LeaderBoradScrollList getInstence(){
		return new LeaderBoradScrollList();
	}
	public float positionY = -42;
    IEnumerator getLB()
	{
		headers = new Dictionary<string,string>();
		headers.Add("Authorization", AppSharedPreferences.getToken());
		WWW roomsData = new WWW (AppConst.leaderboard, null, headers);
		yield return roomsData;

		string  roomDataString = roomsData.text;
		Login.isBusy = false;
		// On a request error, no rows are built.
		if (!string.IsNullOrEmpty(roomsData.error)) yield break;

		LBoard lb = JsonUtility.FromJson<LBoard> (roomDataString);

		// An empty leaderboard array leaves itemList empty, so AddData adds no rows.
		for (int i = 0; i < lb.leaderBoard.Length; i++) {
			itemList.Add (new LB (lb.leaderBoard [i].name, lb.leaderBoard [i].level, lb.leaderBoard [i].profile_pic, lb.leaderBoard [i].games_played, lb.leaderBoard [i].wins, lb.leaderBoard [i].win_percentage, lb.leaderBoard [i].position));
		}
		AddData ();
	}
	void AddData(){
		for (int i = 0; i < itemList.Count; i++) {
			
			LB item = itemList [i];

			GameObject newObj = buttonObjectPool.GetObject ();
			// Passing false makes the row follow the panel's layout instead of keeping its world
			// position.
			newObj.transform.SetParent (contentPanel, false);

			LeaderBoard rankItemObj = newObj.GetComponent<LeaderBoard> ();
			rankItemObj.Setup (item);
		
		}
	}
}
