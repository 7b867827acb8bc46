/*
 * Drives the menu through the shared harness: each test sends frame, press and type commands to
 * the running program, then checks the printed log, live scene objects and the save read back from
 * disk. Every test starts on the Parent level in a fresh folder, with the login flags cleared and
 * the random seed fixed, so the frame counts used here depend on that start. Values re-read with
 * LoadData show what the menu wrote to the file, not just what is in memory.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void StartOpensTopMenuWithBgmAndBannerAndLogsInAtOnce()
	{
		// AutoLogin is saved before any frame runs, so startup reads it as 1 and logs in with no
		// button press.
		GameData.Instance.AutoLogin = 1;
		GameData.Instance.SaveData();
		string printed = Run("frames 3");
		Assert.Contains("ad: banner shown", printed);
		Assert.Contains("sound: bgm_menu", printed);
		Assert.NotNull(GameObject.Find("Scene01Top"));
		Assert.Contains("Signup Succeeded", printed);
		Assert.True(LoginCtrl.LogIn);
		// Logging in at once leaves no login panel open, unlike the leaderboard path below.
		Assert.Null(Find<LoginCtrl>());
	}

	[Fact]
	public void GotoButtonsFadeOutAndLoadTheirScene()
	{
		Run("frames 12");
		foreach (string scene in new[] { "Info", "Setting", "Credit", "HowTo" })
		{
			Run("press MenuCtrl.Goto" + scene, "frames 5");
			// Five frames after a press the menu's canvas group is part way through its fade,
			// neither fully shown nor hidden. Six more frames end it, and the new scene's title
			// contains the scene name.
			Assert.InRange(Find<MenuCtrl>().GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
			Run("frames 6");
			Assert.Null(GameObject.Find("Scene01Top"));
			Assert.Contains(scene, Shown("TextTitle"));
			Run("press MenuCtrl.GotoTop", "frames 12");
			Assert.NotNull(GameObject.Find("Scene01Top"));
		}
	}

	[Fact]
	public void CollectionAndLeaderboardOpenOnTopAndWebCountsTheVisit()
	{
		// While LogIn is false, asking for the leaderboard opens the login panel instead of the
		// board.
		Run("frames 2", "press MenuCtrl.GotoLeaderboard", "frames 2");
		Assert.NotNull(Find<LoginCtrl>());
		// Setting the flag directly skips the login exchange, so the next press opens the board
		// itself.
		LoginCtrl.LogIn = true;
		Run("press MenuCtrl.GotoLeaderboard", "press MenuCtrl.GotoCollection", "frames 2");
		Assert.NotNull(Find<LeaderboardCtrl>());
		Assert.NotNull(Find<CollectionCtrl>());
		Assert.NotNull(GameObject.Find("Scene01Top"));
		Assert.Contains("open url: http://gamestudio.example", Run("press MenuCtrl.GotoWeb"));
		// The visit counters are checked after reloading, so they must have been saved, not only
		// counted in memory.
		GameData.Instance.LoadData();
		Assert.Equal(1, GameData.Instance.CntWebSite);
		Assert.Equal(1, GameData.Instance.CntLeaderboard);
		// These visits also set the result screen's card-check flag.
		Assert.True(ResultCtrl.CheckCards);
	}

	[Fact]
	public void TopFromGameDeletesScreenshotAndReloadsParent()
	{
		// Moving the last object to y -3, below the stage, ends the game. 310 frames cover the
		// game-over sequence, after which the screenshot file exists.
		Run("frames 2", "press MenuCtrl.GotoGame", "frames 30");
		Find<GameController>().GetLastObject().transform.position = new Vector3(0f, -3f, 0f);
		Run("frames 310");
		Assert.True(File.Exists(Path.Combine(Dir, "ss.png")));
		// Returning to top from a game deletes that screenshot, shows the banner again and leaves
		// no result screen.
		string printed = Run("press MenuCtrl.GotoTopFromGame", "frames 2");
		Assert.False(File.Exists(Path.Combine(Dir, "ss.png")));
		Assert.Contains("ad: banner shown", printed);
		Assert.Null(Find<ResultCtrl>());
		Assert.NotNull(GameObject.Find("Scene01Top"));
	}

	[Fact]
	public void NewLabelBlinksOnlyWhileACardIsNew()
	{
		Run("frames 1");
		GameObject label = GameObject.Find("TextExistNewCollection");
		Run("frames 1");
		bool seen = false;
		// The label is sampled on forty single frames. With no new card it is never active.
		for (int i = 0; i < 40; i++) { Run("frames 1"); seen |= label.activeSelf; }
		Assert.False(seen);
		// Marking one card new makes the label blink, so over forty frames it must be seen both on
		// and off.
		GameData.Instance.IsNewCard[7] = true;
		bool on = false, off = false;
		for (int i = 0; i < 40; i++) { Run("frames 1"); on |= label.activeSelf; off |= !label.activeSelf; }
		Assert.True(on && off);
	}

	[Fact]
	public void DebugButtonsOwnEveryCardAndResetTheSave()
	{
		Run("frames 2", "press MenuCtrl.DebugAllOn");
		GameData.Instance.LoadData();
		// Index 0 is left out of the check. Every other card slot must be owned after DebugAllOn.
		Assert.All(GameData.Instance.HasCard[1..], Assert.True);
		GameData.Instance.EnableSound = 0;
		GameData.Instance.SaveData();
		Run("press MenuCtrl.DebugDelSaveData");
		// Deleting the save restores defaults in memory at once: sound is back on and card 1 is no
		// longer owned.
		Assert.Equal(1, GameData.Instance.EnableSound);
		Assert.False(GameData.Instance.HasCard[1]);
	}

	[Fact]
	public void LocalizeTakesTheTextFileOfTheKey()
	{
		Run("frames 1");
		// A text whose key has no entry keeps its raw key, while known keys such as the title are
		// replaced.
		var unknown = new GameObject("TextUnknown", typeof(RectTransform), typeof(Text));
		unknown.transform.SetParent(GameObject.Find("Scene01Top").transform);
		unknown.GetComponent<Text>().text = "_STR_unknown";
		Run("frames 1");
		Assert.Equal("TOWER", Shown("TextTitle"));
		Assert.Equal("START", Shown("TextStart"));
		Assert.Equal("_STR_unknown", Shown("TextUnknown"));
		Application.systemLanguage = SystemLanguage.Japanese;
		// The language is reset in finally so later tests see English. Test parallelization is
		// disabled, so this static change cannot reach a test running at the same time.
		try
		{
			// Reloading the top menu makes its texts localize again under the new language.
			Run("press MenuCtrl.GotoTop", "frames 12");
			Assert.Equal("タワー", Shown("TextTitle"));
		}
		finally { Application.systemLanguage = SystemLanguage.English; }
	}

	[Fact]
	public void SoundsPlayByKeyOnlyWhileSoundIsOn()
	{
		// Within sixty frames, entering a game plays the tap sound, the start sound and the game
		// music.
		string printed = Run("frames 2", "press MenuCtrl.GotoGame", "frames 60");
		Assert.Contains("sound: se_tap", printed);
		Assert.Contains("sound: 01_start", printed);
		Assert.Contains("sound: bgm_game", printed);
		GameController game = Find<GameController>();
		game.PlaySound("10jin_kita_b11");
		// Run with no commands returns only what was printed since the last call, which here is
		// the single direct sound.
		Assert.Equal("sound: 10jin_kita_b11", Run().Trim());
		// With sound off, neither the game's keyed sound nor the shared tap sound prints anything.
		GameData.Instance.EnableSound = 0;
		game.PlaySound("start");
		ParentCtrl.PlayTapSound();
		Assert.Equal("", Run());
	}

	[Fact]
	public void BgmOffKeepsMenuAndGameSilent()
	{
		// With BGM off, no bgm_ key plays, while effects such as the start sound still do.
		GameData.Instance.EnableBGM = 0;
		string printed = Run("frames 2", "press MenuCtrl.GotoGame", "frames 60");
		Assert.DoesNotContain("bgm_", printed);
		Assert.Contains("sound: 01_start", printed);
	}

	[Fact]
	public void AlertShowsItsMessageAndCloses()
	{
		// The message is set before the dialog level is added, and it shows after two frames.
		AlertDialog.Message = "test message";
		Application.LoadLevelAdditive("AlertDialog");
		Run("frames 2");
		Assert.Equal("test message", Shown("TextMessage"));
		Run("press AlertDialog.Close", "frames 1");
		Assert.Null(Find<AlertDialog>());
	}
}
