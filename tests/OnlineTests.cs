/*
 * Checks sign-up, login, score upload, leaderboard display and renaming against the file-backed
 * NCMB store in the test folder. The helpers write rows straight into a board and read them back
 * through a query, so a test can seed the store before the game runs and inspect it afterwards.
 * This device's row is found by matching deviceId against SystemInfo.deviceUniqueIdentifier, and
 * the tests expect exactly one such row per board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using NCMB;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest
{
	/// <summary>
	/// Writes one board row with the fields the game itself reads: name, deviceId and score.
	/// </summary>
	static void Row(string board, string name, string device, float score)
	{
		var row = new NCMBObject(board);
		row["name"] = name;
		row["deviceId"] = device;
		row["score"] = score;
		row.Save();
	}

	static List<NCMBObject> Rows(string board)
	{
		List<NCMBObject> rows = null;
		// rows is read right after FindAsync returns, which relies on the store calling back
		// before it returns.
		new NCMBQuery<NCMBObject>(board).FindAsync((list, e) => rows = list);
		return rows;
	}

	/// <summary>
	/// Single throws when this device has no row or more than one, so every use also checks there
	/// is exactly one.
	/// </summary>
	static NCMBObject Mine(string board) => Rows(board).Single(r => (string)r["deviceId"] == SystemInfo.deviceUniqueIdentifier);

	/// <summary>
	/// Each cell clone becomes one line of its rank, score, name and star texts joined by spaces.
	/// An empty star leaves a trailing space, as in "3. 003m25cm Bob ".
	/// </summary>
	string[] BoardLines() => UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == "Cell(Clone)")
		.Select(t => string.Join(" ", new[] { "TextRank", "TextScore", "TextName", "TextStar" }.Select(n => t.FindChild(n).GetComponent<UnityEngine.UI.Text>().text))).ToArray();

	[Fact]
	public void LoginSignsUpThenLogsInAndUploadsWhatWasScoredOffline()
	{
		// An offline best set before login should be uploaded by the login.
		GameData.Instance.LocalHiScore = 5f;
		Run("frames 2", "press MenuCtrl.GotoLeaderboard", "frames 2", "press LoginCtrl.StartLogin", "frames 2");
		// Starting login with an empty nickname shows an alert and does not log in.
		Assert.Equal("名前を入れてください", Shown("TextMessage"));
		Assert.False(LoginCtrl.LogIn);
		Run("press AlertDialog.Close", "type LoginCtrl.textNickName Taro", "frames 1");
		Assert.Contains("Signup Succeeded", Run("press LoginCtrl.StartLogin", "frames 2"));
		Assert.True(LoginCtrl.LogIn);
		Assert.Null(Find<LoginCtrl>());
		GameData.Instance.LoadData();
		Assert.Equal(1, GameData.Instance.AutoLogin);
		Assert.Equal(1, GameData.Instance.LocalHiScoreReported);
		Assert.Equal("Taro", Mine("Leaderboard00")["name"]);
		Assert.Equal(5.0, Mine("Leaderboard00")["score"]);
		NCMBException refused = null;
		// The store refuses a login that uses the device id as both name and password.
		NCMBUser.LogInAsync(SystemInfo.deviceUniqueIdentifier, SystemInfo.deviceUniqueIdentifier, e => refused = e);
		Assert.NotNull(refused);

		// Logout clears AutoLogin. The next login takes the login path instead of sign-up and
		// renames the existing row to the new nickname.
		LoginCtrl.Logout();
		Assert.Equal(0, GameData.Instance.AutoLogin);
		Run("press MenuCtrl.GotoLeaderboard", "frames 2", "type LoginCtrl.textNickName Jiro");
		Assert.Contains("Login Succeeded", Run("press LoginCtrl.StartLogin", "frames 2"));
		Assert.Equal("Jiro", Mine("Leaderboard00")["name"]);
	}

	[Fact]
	public void FailedSignUpShowsAlertUnlessLoggingInAtOnce()
	{
		// Another user takes the saved name first, so the game's own sign-up under that name
		// fails.
		GameData.Instance.UserName = "taken";
		var other = new NCMBUser { UserName = "taken", Password = "another" };
		other.SignUpAsync(e => { });
		// With LogInImmediately set, the failure is only printed and no alert opens. A later login
		// from the panel shows the failure alert and sets LogInCanceled.
		LoginCtrl.LogInImmediately = true;
		Application.LoadLevelAdditive("Login");
		Assert.Contains("Signup Failed", Run("frames 2"));
		Assert.Null(Find<AlertDialog>());
		Run("frames 2", "press MenuCtrl.GotoLeaderboard", "frames 2", "type LoginCtrl.textNickName Taro", "press LoginCtrl.StartLogin", "frames 2");
		Assert.Equal("ログインできませんでした", Shown("TextMessage"));
		Assert.True(LoginCtrl.LogInCanceled);
		Assert.False(LoginCtrl.LogIn);
	}

	[Fact]
	public void BoardShowsTopScoresWithStarAndRankAndWeeklyLeavesOutOldRows()
	{
		// Scores are shown in metres and centimetres, with the centimetres truncated: 11.048749
		// shows as 011m04cm. Only rows with this device's id get the star.
		Row("Leaderboard00", "Alice", "other-1", 11.048749f);
		Row("Leaderboard00", "Bob", "other-2", 3.2573f);
		Row("Leaderboard00", "Me", SystemInfo.deviceUniqueIdentifier, 5.8749f);
		Row("LeaderboardWeekly", "Old", "other-3", 20f);
		Row("LeaderboardWeekly", "Me", SystemInfo.deviceUniqueIdentifier, 4.048749f);
		// The weekly Old row is backdated eight days in the store's JSON, which keeps it off the
		// weekly board even though its score is the highest.
		JsonNode db = JsonNode.Parse(File.ReadAllText(NCMBStore.FilePath));
		db["LeaderboardWeekly"][0]["updateDate"] = DateTime.UtcNow.AddDays(-8).ToString("o");
		File.WriteAllText(NCMBStore.FilePath, db.ToJsonString());
		LoginCtrl.LogIn = true;
		Run("frames 2", "press MenuCtrl.GotoLeaderboard", "frames 2");
		// The board starts below y 0. After ten more frames its cells are filled in.
		Assert.True(Find<LeaderboardCtrl>().transform.position.y < 0f);
		Run("frames 10");
		Assert.Equal(new[] { "1. 011m04cm Alice ", "2. 005m87cm Me ★", "3. 003m25cm Bob " }, BoardLines());
		Assert.Equal("あなたのランクは2位です!", Shown("TextYourRank"));
		Run("press LeaderboardCtrl.ChangeWeekly");
		Assert.Equal(new[] { "1. 004m04cm Me ★" }, BoardLines());
		Assert.Equal("あなたのランクは1位です!", Shown("TextYourRank"));
		Run("press LeaderboardCtrl.ChangeName", "frames 2");
		Assert.NotNull(Find<ChangeNameCtrl>());
		// Close needs eleven frames before the board is gone.
		Run("press LeaderboardCtrl.Close", "frames 11");
		Assert.Null(Find<LeaderboardCtrl>());
	}

	[Fact]
	public void GameEndWhileLoggedInUploadsTheNewBests()
	{
		LoginCtrl.LogIn = true;
		Run("frames 2", "press MenuCtrl.GotoGame", "frames 30");
		Find<GameController>().GetLastObject().transform.position = new Vector3(0f, -3f, 0f);
		// Score is set just after the last object is pushed off, so 4.5 is the final score
		// uploaded to both boards when the game ends.
		GameController.Score = 4.5f;
		Run("frames 310");
		Assert.Equal(4.5, Mine("Leaderboard00")["score"]);
		Assert.Equal(4.5, Mine("LeaderboardWeekly")["score"]);
		Assert.Equal(1, GameData.Instance.LocalHiScoreReported);
		Assert.Equal(1, GameData.Instance.LocalHiScoreWeeklyReported);
	}

	[Fact]
	public void AllTimeBestIsNeverLoweredWeeklyIsOverwrittenAndNothingGoesOffline()
	{
		// An upload made while logged out writes nothing.
		LeaderboardCtrl.UploadScore(9f);
		Assert.Empty(Rows("Leaderboard00"));
		LoginCtrl.LogIn = true;
		// The all-time board keeps the higher score: 5 then 3 leaves 5, and 8 replaces it. The
		// weekly board takes the latest value, 3 after 5, and keeps a single row.
		LeaderboardCtrl.UploadScore(5f);
		LeaderboardCtrl.UploadScore(3f);
		Assert.Equal(5.0, Mine("Leaderboard00")["score"]);
		LeaderboardCtrl.UploadScore(8f);
		Assert.Equal(8.0, Mine("Leaderboard00")["score"]);
		LeaderboardCtrl.UploadScoreWeekly(5f);
		LeaderboardCtrl.UploadScoreWeekly(3f);
		Assert.Equal(3.0, Mine("LeaderboardWeekly")["score"]);
		Assert.Single(Rows("LeaderboardWeekly"));
	}

	[Fact]
	public void ChangeNameRenamesBothBoardsAndRefreshesTheBoard()
	{
		Row("Leaderboard00", "Me", SystemInfo.deviceUniqueIdentifier, 7f);
		Row("LeaderboardWeekly", "Me", SystemInfo.deviceUniqueIdentifier, 4f);
		LoginCtrl.LogIn = true;
		// Changing to an empty name shows the alert and keeps the dialog open.
		Run("frames 2", "press MenuCtrl.GotoLeaderboard", "frames 12", "press LeaderboardCtrl.ChangeName", "frames 2", "type ChangeNameCtrl.textNickName", "press ChangeNameCtrl.Change", "frames 2");
		Assert.Equal("名前を入れてください", Shown("TextMessage"));
		Run("press AlertDialog.Close", "type ChangeNameCtrl.textNickName Hanako", "press ChangeNameCtrl.Change", "frames 2");
		Assert.Null(Find<ChangeNameCtrl>());
		Assert.Equal("Hanako", GameData.Instance.NickName);
		Assert.Equal("Hanako", Mine("Leaderboard00")["name"]);
		Assert.Equal("Hanako", Mine("LeaderboardWeekly")["name"]);
		Assert.Equal(new[] { "1. 007m00cm Hanako ★" }, BoardLines());

		// An unreadable store file makes the rename fail. The alert shows and the dialog still
		// closes.
		File.WriteAllText(NCMBStore.FilePath, "{");
		Run("press LeaderboardCtrl.ChangeName", "frames 2", "type ChangeNameCtrl.textNickName Jiro", "press ChangeNameCtrl.Change", "frames 2");
		Assert.Equal("名前を変更できませんでした", Shown("TextMessage"));
		Assert.Null(Find<ChangeNameCtrl>());
	}
}
