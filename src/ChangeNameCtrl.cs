using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using NCMB;

public class ChangeNameCtrl : MonoBehaviour
{
	public InputField textNickName;
	public Text textChanging;
	public GameObject panelDialog;
	
	/// <summary>
	/// Each flag stays true until its leaderboard lookup answers; the dialog closes only when both
	/// are false.
	/// </summary>
	public static bool Changing;
	public static bool ChangingWeekly;

	// Use this for initialization
	void Start ()
	{
		Changing = true;
		ChangingWeekly = true;
		textNickName.text = GameData.Instance.NickName;
		textChanging.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!Changing && !ChangingWeekly) {
			LeaderboardCtrl.Refresh = true;
			this.Close ();
		}
	}
	
	public void Change()
	{
		// An empty name is refused with an alert and nothing is saved.
		if (textNickName.text.Length == 0) {
			AlertDialog.Message = "名前を入れてください";
			Application.LoadLevelAdditive ("AlertDialog");
			return;
		}
		// The local name is saved before either online update, so it stays changed even if the
		// server calls fail.
		GameData.Instance.NickName = textNickName.text;
		GameData.Instance.SaveData ();
		panelDialog.SetActive (false);
		textChanging.gameObject.SetActive(true);
		
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> ("Leaderboard00");
		query.WhereEqualTo("deviceId", SystemInfo.deviceUniqueIdentifier);
		query.FindAsync ((List<NCMBObject> objList ,NCMBException e) => {
			if (e == null) {
				// With no entry for this device there is nothing to rename, but the flag still
				// clears.
				if (objList.Count == 0) {
				} else {
					objList[0]["name"] = GameData.Instance.NickName;
					objList[0].Save();
				}
			} else {
				// On a lookup error an alert says so, and the flag still clears.
				AlertDialog.Message = "名前を変更できませんでした";
				Application.LoadLevelAdditive ("AlertDialog");
			}
			Changing = false;
		});

		NCMBQuery<NCMBObject> query2 = new NCMBQuery<NCMBObject> ("LeaderboardWeekly");
		query2.WhereEqualTo("deviceId", SystemInfo.deviceUniqueIdentifier);
		query2.FindAsync ((List<NCMBObject> objList ,NCMBException e) => {
			if (e == null) {
				if (objList.Count == 0) {
				} else {
					objList[0]["name"] = GameData.Instance.NickName;
					objList[0].Save();
				}
			} else {
				AlertDialog.Message = "名前を変更できませんでした";
				Application.LoadLevelAdditive ("AlertDialog");
			}
			ChangingWeekly = false;
		});
	}
	
	public void Close()
	{
		Destroy (this.gameObject);
	}
}
