/*
 * Plays the stacking game through pointer commands and checks landing, scoring, balloons, enemies,
 * game over and the stage backgrounds. Drop is the core helper: it presses on the cursor
 * character, moves it just above the top of the stack and releases it, then waits forty frames so
 * it lands before the next check. Many tests end a game by moving the last object to y -3, below
 * the stage, and then run enough frames for the game-over sequence. Private fields are read or set
 * by reflection where no public member exposes them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// Both are looked up on each use, because the cursor character changes after every accepted
	/// drop.
	/// </summary>
	GameController Game => Find<GameController>();
	CharaController Cursor => Field<GameObject>(Game, "objCursor").GetComponent<CharaController>();

	protected string StartGame() => Run("frames 2", "press MenuCtrl.GotoGame", "frames 60");

	// Grabs the character under the parachute and lets it go at x, just above the top of the stack.
	protected string Drop(float x, float above = 0.2f)
	{
		// The press must land on the cursor's current position to grab it.
		Vector3 home = Cursor.transform.position;
		string printed = Run($"down {home.x} {home.y}");
		CharaController c = Cursor;
		// half is the gap from the character's position down to the y of GetRect()[2]. top is the
		// y of GetRect()[0] on the last stacked object.
		float half = c.transform.position.y - c.GetRect()[2].y;
		float top = Game.GetLastObject().GetComponent<CharaController>().GetRect()[0].y;
		// A fixed margin of 0.9, or 1.35 once the score passes 20, is added on top. For example,
		// top 1.5 and half 0.4 give 1.5 + 0.4 + 0.2 + 0.9 = 3.0.
		float y = top + half + above + (GameController.Score > 20 ? 1.35f : 0.9f);
		return printed + Run($"move {x} {y}", $"up {x} {y}", "frames 40");
	}

	[Fact]
	public void DroppedCharacterLandsAndRaisesHeightAndCount()
	{
		string printed = StartGame();
		Assert.Contains("sound: 01_start", printed);
		Assert.False(Find<GameController>().objFade.activeSelf);
		Assert.NotNull(GameObject.Find("Parachute00(Clone)") ?? GameObject.Find("Parachute01(Clone)"));
		Drop(0f);
		Assert.Equal(1, GameController.NumPeople);
		Assert.True(GameController.Score > 1.36f);
		Assert.Equal("1", Game.textScoreNumGuys.text);
		// Height shows as two-digit metres and centimetres with truncation, so 2.345 gives
		// 02m34cm.
		Assert.Equal(string.Format("{0:00}m{1:00}cm", (int)GameController.Score, (int)(GameController.Score * 100f) % 100), Game.textScoreHeight.text);
		Assert.Equal("60.0 fps", Game.textFPS.text);
	}

	[Fact]
	public void DropOutsideTheBandIsRefused()
	{
		StartGame();
		CharaController c = Cursor;
		// A release at y 8 is outside the allowed band. Nothing is added, the same cursor stays,
		// and its scale is back at 0.5625.
		Run($"down {c.transform.position.x} {c.transform.position.y}", "move 0 8", "up 0 8", "frames 30");
		Assert.Equal(0, GameController.NumPeople);
		Assert.Same(c, Cursor);
		Assert.Equal(0.5625f, c.transform.localScale.x);
	}

	[Fact]
	public void CentredDropShowsGoodBalloonAndFarOffDropBadBalloon()
	{
		StartGame();
		Drop(0f);
		CharaController first = Game.GetLastObject().GetComponent<CharaController>();
		// Dropping at the first character's x counts a good line. Dropping 0.05 inside the x of
		// the top's GetRect()[1] counts a bad one.
		string good = Drop(first.transform.position.x);
		Assert.Matches("sound: 10jin_[a-z]+_g[0-9]{2}", good);
		Assert.Equal(1, GameController.CntSerifYeah);
		Assert.NotNull(GameObject.Find("Effect01(Clone)"));
		Vector3[] top = Game.GetLastObject().GetComponent<CharaController>().GetRect();
		string bad = Drop(top[1].x - 0.05f);
		Assert.Matches("sound: 10jin_[a-z]+_b[0-9]{2}", bad);
		Assert.Equal(1, GameController.CntSerifOhNo);
		Assert.NotNull(GameObject.Find("Fukidashi00(Clone)"));
	}

	[Fact]
	public void LevelsWidenThePoolByRarity()
	{
		StartGame();
		for (int i = 0; i < 30; i++)
		{
			// At the starting height every drawn character has rarity 0. At Level3Height, with the
			// fixed seed, rarity 3 turns up within sixty draws.
			Game.NextCursour();
			Assert.Equal(0, Cursor.Rarity);
		}
		GameController.Score = Values.Level3Height;
		var rarities = Enumerable.Range(0, 60).Select(i => { Game.NextCursour(); return Cursor.Rarity; }).ToList();
		Assert.Contains(3, rarities);
	}

	[Fact]
	public void CharactersPastTheActiveCountFreezeAndCameraFollows()
	{
		StartGame();
		// EnemyInterval is set to 1000 so no enemy arrives while the stack is built.
		typeof(GameController).GetField("EnemyInterval", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Game, 1000f);
		for (int i = 0; i < Values.NumActivePeople + 1; i++) Drop(0f);
		Assert.Equal(Values.NumActivePeople + 1, GameController.NumPeople);
		// With one more character than NumActivePeople, the older one at index 1 is made kinematic
		// while the newest still moves.
		Assert.True(Field<System.Collections.Generic.List<GameObject>>(Game, "listGameObjects")[1].GetComponent<Rigidbody2D>().isKinematic);
		Assert.False(Game.GetLastObject().GetComponent<Rigidbody2D>().isKinematic);
		Run("frames 60");
		Assert.True(GameObject.Find("GameMainCamera").transform.position.y > GameData.DefaultCamHeight + 1f);
	}

	[Fact]
	public void GameOverSavesTheBestAndLoadsResult()
	{
		StartGame();
		Drop(0f);
		Drop(0f);
		float score = GameController.Score;
		// Game over follows within two frames. The GameOver clone is at full scale, the screenshot
		// is written and the capture camera is off.
		Game.GetLastObject().transform.position = new Vector3(0f, -3f, 0f);
		string printed = Run("frames 2");
		Assert.NotNull(GameObject.Find("GameOver(Clone)"));
		Assert.Equal(1f, GameObject.Find("GameOver(Clone)").transform.localScale.x);
		Assert.True(File.Exists(Path.Combine(Dir, "ss.png")));
		Assert.False(GameObject.Find("Scene02Game").transform.FindChild("CaptureCamera").gameObject.activeSelf);
		Assert.False(Game.GetLastObject().GetComponent<Rigidbody2D>().isKinematic);
		// Three hundred more frames show the interstitial and replace the game with the result
		// scene. The save then holds one play and the two-character best.
		printed = Run("frames 300");
		Assert.Contains("ad: interstitial shown", printed);
		Assert.NotNull(Find<ResultCtrl>());
		Assert.Null(Find<GameController>());
		Assert.True(ResultCtrl.fromGame);
		GameData.Instance.LoadData();
		Assert.Equal(1, GameData.Instance.CntPlay);
		Assert.Equal(score, GameData.Instance.LocalHiScore);
		Assert.Equal(2, GameData.Instance.LocalHiScoreNumber);
		Assert.Equal(score, GameData.Instance.LocalHiScoreWeekly);
	}

	[Fact]
	public void GameOverTapEndsOnlyPastSixtyFrames()
	{
		StartGame();
		Drop(0f);
		Game.GetLastObject().transform.position = new Vector3(0f, -3f, 0f);
		// A tap thirty frames into game over is ignored. One made after sixty frames ends it.
		Run("frames 30", "down 0 0", "up 0 0");
		Assert.NotNull(Find<GameController>());
		Run("frames 30", "down 0 0", "up 0 0", "frames 1");
		Assert.Null(Find<GameController>());
		Assert.NotNull(Find<ResultCtrl>());
	}

	[Fact]
	public void BonusBenchDropsAndStartsWithItsHeight()
	{
		// HasBonus is saved first so the game reads it at start. The bench falls from above y 5,
		// its collider height times CharaBaseScale becomes the opening score with a count of 5,
		// and the bonus is cleared.
		GameData.Instance.HasBonus = 1;
		GameData.Instance.SaveData();
		Run("frames 2", "press MenuCtrl.GotoGame", "frames 30");
		GameObject bench = Game.GetLastObject();
		Assert.StartsWith("BenchBonus0", bench.name);
		Assert.True(bench.transform.position.y > 5f);
		string printed = Run("frames 150");
		Assert.Contains("sound: 02_on01", printed);
		Assert.Contains("sound: 01_start", printed);
		float height = bench.GetComponent<BoxCollider2D>().size.y * GameController.CharaBaseScale;
		Assert.Equal(height, GameController.Score);
		Assert.Equal("5", Game.textScoreNumGuys.text);
		GameData.Instance.LoadData();
		Assert.Equal(0, GameData.Instance.HasBonus);
	}

	[Fact]
	public void TappedEnemyDiesAndCountsAndOneLeavesPastTheEdge()
	{
		StartGame();
		// 320 frames are enough for the first enemy to appear as a child of the game.
		Run("frames 320");
		EnemyController enemy = Find<EnemyController>();
		Assert.NotNull(enemy);
		Assert.Same(Game.transform, enemy.transform.parent);
		Vector3 p = enemy.transform.position;
		// Tapping the enemy kills it and disables its collider, and it is gone within 61 frames. A
		// later enemy moved out to x 5 is removed after one frame.
		string printed = Run($"down {p.x} {p.y}");
		Assert.Contains("sound: 09_enemy07", printed);
		Assert.Equal(1, GameController.CntBeatEnemy);
		Assert.False(enemy.GetComponent<Collider2D>().enabled);
		Run("frames 61");
		Assert.Null(Find<EnemyController>());
		Run("frames 400");
		enemy = Find<EnemyController>();
		enemy.transform.position = new Vector3(5f, enemy.transform.position.y, 0f);
		Run("frames 1");
		Assert.Null(Find<EnemyController>());
	}

	[Fact]
	public void EnemyBacksOffUntilItsAttacksAreSpent()
	{
		StartGame();
		Drop(0f);
		GameObject chara = Game.GetLastObject();
		chara.GetComponent<CharaController>().BadSerifIndices = new int[0];
		Run("frames 320");
		EnemyController enemy = Find<EnemyController>();
		// Each row lists the enemy numbers allowed for one stage. The number in the two characters
		// from index 5 of the enemy's name, plus one, must be in the row for the current
		// StageCount.
		int[][] rows = { new[] { 2, 3, 10, 1, 6, 11 }, new[] { 2, 3, 10, 9 }, new[] { 2, 3, 10 }, new[] { 2, 3, 10 }, new[] { 2, 3, 10, 4, 7 }, new[] { 2, 3, 10, 5 }, new[] { 2, 3, 10, 8 } };
		Assert.Contains(int.Parse(enemy.name.Substring(5, 2)) + 1, rows[ParentCtrl.StageCount]);
		// Each contact spends one attack and sends the enemy back against its facing, so its
		// velocity sign is the opposite of its x-scale sign. Lifting it 3 units away between
		// contacts lets the next one count. Once no attacks are left, contact removes it.
		for (int attacks = Values.EnemyAttacks; attacks > 0; attacks--)
		{
			enemy.transform.position = chara.transform.position;
			Run("frames 1");
			Assert.Equal(attacks - 1, enemy.NumAttack);
			Assert.Equal(-System.Math.Sign(enemy.transform.localScale.x), System.Math.Sign(enemy.GetComponent<Rigidbody2D>().velocity.x));
			enemy.transform.position = chara.transform.position + new Vector3(0f, 3f, 0f);
			Run("frames 1");
		}
		enemy.transform.position = chara.transform.position;
		Run("frames 2");
		Assert.Null(Find<EnemyController>());
	}

	[Fact]
	public void EnemyPushesCharacterOffTheStack()
	{
		StartGame();
		Drop(0f);
		GameObject chara = Game.GetLastObject();
		Run("frames 320");
		EnemyController enemy = Find<EnemyController>();
		// Contact with a fresh enemy attaches an Effect03 to the character, plays a bad line and
		// gives it sideways speed. Two hundred frames later it has fallen and the game is over.
		enemy.transform.position = chara.transform.position;
		string printed = Run("frames 1");
		Assert.Contains("Effect03(Clone)", string.Join(" ", chara.transform.Cast<Transform>().Select(t => t.name)));
		Assert.Matches("sound: 10jin_[a-z]+_b[0-9]{2}", printed);
		Assert.NotEqual(0f, chara.GetComponent<Rigidbody2D>().velocity.x);
		Run("frames 200");
		Assert.NotNull(GameObject.Find("GameOver(Clone)"));
	}

	[Fact]
	public void EachGameShowsTheNextBackgroundSet()
	{
		StartGame();
		int stage = ParentCtrl.StageCount;
		// Thirteen bg_sl01 clones are laid out for each game. After one finished game StageCount
		// moves on by one, wrapping after 7.
		Assert.Equal(13, UnityEngine.Object.FindObjectsOfType(typeof(SpriteRenderer)).Count(s => ((SpriteRenderer)s).name == "bg_sl01(Clone)"));
		Assert.NotNull(GameObject.Find("bg_c01").GetComponent<SpriteRenderer>().sprite);
		Game.GetLastObject().transform.position = new Vector3(0f, -3f, 0f);
		Run("frames 310", "press MenuCtrl.GotoTopFromGame", "frames 2", "press MenuCtrl.GotoGame", "frames 20");
		Assert.Equal((stage + 1) % 7, ParentCtrl.StageCount);
		Assert.Equal(13, UnityEngine.Object.FindObjectsOfType(typeof(SpriteRenderer)).Count(s => ((SpriteRenderer)s).name == "bg_sl01(Clone)"));
	}

	[Fact]
	public void StoredBestShowsAndIsPassedWithBalloon()
	{
		// A stored best of 2 m and 3 people shows at start, with its marker at the screen height
		// of world y 2, matched to two decimal places.
		GameData.Instance.LocalHiScore = 2f;
		GameData.Instance.LocalHiScoreNumber = 3;
		StartGame();
		Assert.Equal("02m00cm", Game.textHighScoreHeight.text);
		Assert.Equal("3", Game.textHighScoreNumGuys.text);
		Camera cam = GameObject.Find("GameMainCamera").GetComponent<Camera>();
		Assert.Equal(cam.WorldToScreenPoint(new Vector3(0f, 2f, 0f)).y, Game.imgHighScore.transform.position.y, 2);
		Drop(0f);
		// Passing the stored best counts one OMG balloon, and a further drop does not count it
		// again.
		Assert.Equal(1, GameController.CntSerifOMG);
		Drop(0f);
		Assert.Equal(1, GameController.CntSerifOMG);
	}

	[Fact]
	public void TiltedCharacterBreaksOnce()
	{
		StartGame();
		Drop(0f);
		CharaController c = Game.GetLastObject().GetComponent<CharaController>();
		// A 20° tilt does not break the character. A 40° tilt does: it swaps to the sprite named
		// after the object with 2 in place of (Clone), and prints exactly one _Fall line.
		c.transform.rotation = Quaternion.AngleAxis(20f, new Vector3(0f, 0f, 1f));
		Assert.DoesNotContain("_Fall", Run("frames 2"));
		c.transform.rotation = Quaternion.AngleAxis(40f, new Vector3(0f, 0f, 1f));
		string printed = Run("frames 5");
		Assert.True(c.Broken);
		Assert.Equal(c.name.Replace("(Clone)", "2"), c.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Single(printed.Split('\n'), l => l.Contains("_Fall"));
	}
}
