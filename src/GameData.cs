using UnityEngine;
using System.IO;

/// <summary>
/// The save: settings, name, bests, counts and cards, kept in one file under persistentDataPath.
/// </summary>
public class GameData
{
	public const int NumCards = 60;
	// Half the view height of the 9:16 screen that is 6.4 units wide.
	public const float DefaultCamHeight = 3.2f * 16f / 9f;

	static GameData instance;
	public static GameData Instance {
		get {
			if(instance==null) {
				instance = new GameData();
				instance.LoadData();
			}
			return instance;
		}
	}

	public int HasBonus;
	public int EnableSound;
	public int EnableBGM;
	public float LocalHiScore;
	public int LocalHiScoreNumber;
	public int LocalHiScoreReported;
	public float LocalHiScoreWeekly;
	public int LocalHiScoreWeeklyReported;
	public int LocalHiScoreWeeklyDate;
	public string NickName;
	public int AutoLogin;
	// The backend account of this install, made at its first sign-up; the password is kept only here.
	public string UserName;
	public string Password;
	// Cards are numbered 1 to NumCards; index 0 is unused.
	public bool[] HasCard;
	public bool[] IsNewCard;
	public int CntPlay;
	public int CntWebSite;
	public int CntLeaderboard;
	public int CntCollection;
	public int CntTweetGetCard;
	public int LastBonusDay;
	// Totals of the counts of every game played.
	public int TotalSerifOMG;
	public int TotalSerifOhNo;
	public int TotalSerifYeah;
	public int TotalSerifGood;
	public int TotalSerifCool;
	public int TotalSPeople;
	public int TotalMPeople;
	public int TotalLPeople;
	public int TotalBeatEnemy;

	static string FilePath {
		get { return Application.persistentDataPath + "/savedata.dat"; }
	}

	void SetDefaults() {
		HasBonus = 0;
		EnableSound = 1;
		EnableBGM = 1;
		LocalHiScore = 0f;
		LocalHiScoreNumber = 0;
		LocalHiScoreReported = 0;
		LocalHiScoreWeekly = 0f;
		LocalHiScoreWeeklyReported = 0;
		LocalHiScoreWeeklyDate = 0;
		NickName = string.Empty;
		AutoLogin = 0;
		UserName = Password = string.Empty;
		HasCard = new bool[NumCards+1];
		IsNewCard = new bool[NumCards+1];
		CntPlay = CntWebSite = CntLeaderboard = CntCollection = CntTweetGetCard = LastBonusDay = 0;
		TotalSerifOMG = TotalSerifOhNo = TotalSerifYeah = TotalSerifGood = TotalSerifCool = 0;
		TotalSPeople = TotalMPeople = TotalLPeople = TotalBeatEnemy = 0;
	}

	public void SaveData() {
		FileStream fs = File.Open(FilePath, FileMode.Create);
		BinaryWriter w = new BinaryWriter(fs);
		w.Write(HasBonus);
		w.Write(EnableSound);
		w.Write(EnableBGM);
		w.Write(LocalHiScore);
		w.Write(LocalHiScoreNumber);
		w.Write(LocalHiScoreReported);
		w.Write(LocalHiScoreWeekly);
		w.Write(LocalHiScoreWeeklyReported);
		w.Write(LocalHiScoreWeeklyDate);
		w.Write(NickName);
		w.Write(AutoLogin);
		for(int i=1; i<=NumCards; i++) {
			w.Write(HasCard[i]);
			w.Write(IsNewCard[i]);
		}
		foreach(int cnt in new int[] { CntPlay, CntWebSite, CntLeaderboard, CntCollection, CntTweetGetCard, LastBonusDay,
				TotalSerifOMG, TotalSerifOhNo, TotalSerifYeah, TotalSerifGood, TotalSerifCool,
				TotalSPeople, TotalMPeople, TotalLPeople, TotalBeatEnemy }) {
			w.Write(cnt);
		}
		w.Write(UserName);
		w.Write(Password);
		w.Close();
	}

	/// <summary>
	/// Reads the save file, or sets the defaults when there is none.
	/// </summary>
	public void LoadData() {
		SetDefaults();
		if(!File.Exists(FilePath)) {
			return;
		}
		FileStream fs = File.Open(FilePath, FileMode.Open);
		BinaryReader r = new BinaryReader(fs);
		HasBonus = r.ReadInt32();
		EnableSound = r.ReadInt32();
		EnableBGM = r.ReadInt32();
		LocalHiScore = r.ReadSingle();
		LocalHiScoreNumber = r.ReadInt32();
		LocalHiScoreReported = r.ReadInt32();
		LocalHiScoreWeekly = r.ReadSingle();
		LocalHiScoreWeeklyReported = r.ReadInt32();
		LocalHiScoreWeeklyDate = r.ReadInt32();
		NickName = r.ReadString();
		AutoLogin = r.ReadInt32();
		for(int i=1; i<=NumCards; i++) {
			HasCard[i] = r.ReadBoolean();
			IsNewCard[i] = r.ReadBoolean();
		}
		CntPlay = r.ReadInt32();
		CntWebSite = r.ReadInt32();
		CntLeaderboard = r.ReadInt32();
		CntCollection = r.ReadInt32();
		CntTweetGetCard = r.ReadInt32();
		LastBonusDay = r.ReadInt32();
		TotalSerifOMG = r.ReadInt32();
		TotalSerifOhNo = r.ReadInt32();
		TotalSerifYeah = r.ReadInt32();
		TotalSerifGood = r.ReadInt32();
		TotalSerifCool = r.ReadInt32();
		TotalSPeople = r.ReadInt32();
		TotalMPeople = r.ReadInt32();
		TotalLPeople = r.ReadInt32();
		TotalBeatEnemy = r.ReadInt32();
		// A save written before the account was kept ends here.
		if(fs.Position < fs.Length) {
			UserName = r.ReadString();
			Password = r.ReadString();
		}
		r.Close();
	}

	public void DeleteSaveData() {
		if(File.Exists(FilePath)) {
			File.Delete(FilePath);
		}
	}

	public bool ExistNewCard() {
		for(int i=1; i<=NumCards; i++) {
			if(IsNewCard[i]) {
				return true;
			}
		}
		return false;
	}

	public void AllCardsOn() {
		for(int i=1; i<=NumCards; i++) {
			HasCard[i] = true;
		}
		SaveData();
	}

	/// <summary>
	/// Stores a better best with its number and the week's best, adds the game's counts to the
	/// totals and saves. While logged in, the new bests are uploaded at once.
	/// </summary>
	public void UpdateGameEnd(float score, int number, int omg, int ohno, int yeah, int good, int cool,
			int speople, int mpeople, int lpeople, int beatenemy) {
		if(score>LocalHiScore) {
			LocalHiScore = score;
			LocalHiScoreNumber = number;
			LocalHiScoreReported = 0;
		}
		// 週が変わったら週間ベストをやり直す
		int week = GetSundayNumber(9);
		if(LocalHiScoreWeeklyDate!=week) {
			LocalHiScoreWeeklyDate = week;
			LocalHiScoreWeekly = 0f;
		}
		if(score>LocalHiScoreWeekly) {
			LocalHiScoreWeekly = score;
			LocalHiScoreWeeklyReported = 0;
		}
		TotalSerifOMG += omg;
		TotalSerifOhNo += ohno;
		TotalSerifYeah += yeah;
		TotalSerifGood += good;
		TotalSerifCool += cool;
		TotalSPeople += speople;
		TotalMPeople += mpeople;
		TotalLPeople += lpeople;
		TotalBeatEnemy += beatenemy;
		SaveData();

		if(LoginCtrl.LogIn) {
			if(LocalHiScoreReported==0) {
				LeaderboardCtrl.UploadScore(LocalHiScore);
			}
			if(LocalHiScoreWeeklyReported==0) {
				LeaderboardCtrl.UploadScoreWeekly(LocalHiScoreWeekly);
			}
		}
	}

	/// <summary>
	/// yyyymmdd of the Sunday on or before the present UTC time moved by the given hours.
	/// </summary>
	public static int GetSundayNumber(int hours) {
		System.DateTime t = System.DateTime.UtcNow.AddHours(hours);
		System.DateTime sunday = t.Date.AddDays(-(int)t.DayOfWeek);
		return sunday.Year*10000 + sunday.Month*100 + sunday.Day;
	}

	public static int GetTodayNumber() {
		System.DateTime t = System.DateTime.Now;
		return t.Year*10000 + t.Month*100 + t.Day;
	}
}
