// The engine's part: builds the scenes and prefabs that the game's scripts load, with just the
// objects, components and field values that the scripts look up or bind.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The values the scenes give the scripts, kept together.
/// </summary>
public static class Values
{
	public static readonly float[] EnemyIntervalSec = { 4f, 3.5f, 3f, 2.5f };
	public const int Level1Height = 10, Level1NumPeople = 10;
	public const int Level2Height = 20, Level2NumPeople = 20;
	public const int Level3Height = 30, Level3NumPeople = 30;
	public const int NumActivePeople = 10, IncActivePeople = 10;
	public const float EnemyPower = 120f, EnemySpeed = 1.5f, EnemyAngle = 10f;
	public const int EnemyAttacks = 2;
	public const int CaptureWidth = 270, CaptureHeight = 480;
	public const float EffectLife = 0.5f, BalloonLife = 2f;
}

public static class Scenes
{
	// name, rarity, size, bad lines, good lines (the voices InitGame loads)
	static readonly (string name, int rarity, int size, int[] bad, int[] good)[] Characters = {
		("kita", 0, 0, new[] { 11, 14, 15, 16 }, new[] { 16, 17, 18 }),
		("mark", 0, 1, new[] { 1, 4 }, new[] { 8, 14 }),
		("matu", 0, 2, new[] { 2, 5 }, new[] { 4, 6 }),
		("mitu", 1, 0, new[] { 5, 10 }, new[] { 12, 13 }),
		("naka", 1, 1, new[] { 6, 12, 13 }, new[] { 4, 9, 15 }),
		("oka", 1, 2, new[] { 1, 2 }, new[] { 2, 7, 8 }),
		("saka", 2, 0, new[] { 1, 4 }, new[] { 1, 3 }),
		("sawa", 2, 1, new[] { 7, 8, 9 }, new[] { 5, 6, 10, 11 }),
		("uma", 3, 2, new[] { 3, 17 }, new[] { 1, 2, 3 }),
		("yama", 3, 1, new[] { 4, 10 }, new[] { 1, 5, 12 }),
	};
	static readonly Vector2[] CharaBoxes = { new Vector2(1.6f, 2f), new Vector2(2f, 2.6f), new Vector2(2.6f, 3.2f) };

	static GameObject Obj(string name, GameObject parent, params Type[] types)
	{
		var go = new GameObject(name, types);
		if (parent != null) go.transform.SetParent(parent.transform);
		return go;
	}
	static GameObject Root(string name, params Type[] types)
	{
		GameObject go = Obj(name, null, types);
		go.tag = "Scene";
		return go;
	}
	static Text Label(string name, GameObject parent, string text = "")
	{
		Text t = Obj(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		t.text = text;
		return t;
	}
	static GameObject Sprite(string name, GameObject parent) => Obj(name, parent, typeof(SpriteRenderer));
	static AudioSource Audio(GameObject go, string clip)
	{
		AudioSource a = go.AddComponent<AudioSource>();
		a.clip = new AudioClip { name = clip };
		return a;
	}

	public static void Register()
	{
		Engine.Scenes["Parent"] = Parent;
		Engine.Scenes["Scene01Top"] = () => Menu("Scene01Top", true);
		foreach (string name in new[] { "Scene05Info", "Scene06Setting", "Scene08Credit", "Scene09HowTo" })
			Engine.Scenes[name] = () => Menu(name, false);
		Engine.Scenes["Scene02Game"] = Game;
		Engine.Scenes["Scene03Result"] = Result;
		Engine.Scenes["Scene07Collection"] = Collection;
		Engine.Scenes["Scene07CollectionSub"] = CollectionSub;
		Engine.Scenes["Leaderboard"] = Leaderboard;
		Engine.Scenes["Login"] = Login;
		Engine.Scenes["ChangeName"] = ChangeName;
		Engine.Scenes["AlertDialog"] = Alert;
		Prefabs();
	}

	static void Parent()
	{
		ParentCtrl p = Obj("Parent", null).AddComponent<ParentCtrl>();
		p.audioBGM = Audio(Obj("BGM", p.gameObject), "bgm_menu");
		p.audioTap = Audio(Obj("TapSound", p.gameObject), "se_tap");
	}

	// The top menu has a Localize canvas and the blinking "new" label; the other menus a title.
	static void Menu(string name, bool top)
	{
		GameObject root = Root(name, typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup), typeof(MenuCtrl));
		if (!top)
		{
			Label("TextTitle", root, name);
			return;
		}
		root.AddComponent<Localize>().canvas = root.GetComponent<Canvas>();
		Label("TextTitle", root, "_STR_title");
		GameObject buttons = Obj("Buttons", root, typeof(RectTransform));
		Label("TextStart", buttons, "_STR_start");
		Label("TextCollection", buttons, "_STR_collection");
		Label("TextExistNewCollection", buttons, "NEW");
	}

	static void Result()
	{
		GameObject root = Root("Scene03Result", typeof(RectTransform), typeof(CanvasGroup), typeof(ResultCtrl), typeof(MenuCtrl));
		Label("TextResult", root, "RESULT");
	}

	static GameObject bench, benchBonus00, benchBonus01, gameOver;

	static void Game()
	{
		GameObject root = Root("Scene02Game");
		GameObject canvas = Obj("Canvas", root, typeof(RectTransform), typeof(Canvas));
		Obj("GameMainCamera", root, typeof(Camera), typeof(CameraController));
		GameObject capture = Obj("CaptureCamera", root, typeof(Camera), typeof(CaptureCamera));
		capture.GetComponent<CaptureCamera>().CaptureWidth = Values.CaptureWidth;
		capture.GetComponent<CaptureCamera>().CaptureHeight = Values.CaptureHeight;
		capture.SetActive(false);

		GameObject gc = Obj("GameController", root, typeof(LineRenderer));
		GameController g = gc.AddComponent<GameController>();
		g.audioSource = gc.AddComponent<AudioSource>();
		g.audioBGM = Audio(Obj("BGM", gc), "bgm_game");
		g.PrefabBench = bench;
		g.PrefabBenchBonus00 = benchBonus00;
		g.PrefabBenchBonus01 = benchBonus01;
		g.PrefabGameOver = gameOver;
		g.objCaptureCamera = capture;
		g.EnemyIntervalSec = Values.EnemyIntervalSec;
		g.Level1Height = Values.Level1Height;
		g.Level1NumPeople = Values.Level1NumPeople;
		g.Level2Height = Values.Level2Height;
		g.Level2NumPeople = Values.Level2NumPeople;
		g.Level3Height = Values.Level3Height;
		g.Level3NumPeople = Values.Level3NumPeople;
		g.NumActivePeople = Values.NumActivePeople;
		g.IncActivePeople = Values.IncActivePeople;
		g.textFPS = Label("TextFPS", canvas);
		g.textScoreHeight = Label("TextScoreHeight", canvas);
		g.textScoreNumGuys = Label("TextScoreNumGuys", canvas);
		g.imgHighScore = Obj("ImageHighScore", canvas, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		g.textHighScoreHeight = Label("TextHighScoreHeight", g.imgHighScore.gameObject);
		g.textHighScoreNumGuys = Label("TextHighScoreNumGuys", g.imgHighScore.gameObject);
		g.objFade = Obj("Fade", canvas, typeof(RectTransform), typeof(Image));

		// The background: BackgroundCtrl swaps the sprites of its slots, BackgroundCtrl2 repeats
		// the side strips; the strips are tagged "Scene" so that their copies go with the scene.
		GameObject bg = Obj("Background", root);
		BackgroundCtrl b = bg.AddComponent<BackgroundCtrl>();
		BackgroundCtrl2 b2 = bg.AddComponent<BackgroundCtrl2>();
		foreach (System.Reflection.FieldInfo f in typeof(BackgroundCtrl).GetFields())
		{
			if (f.FieldType != typeof(GameObject)) continue;
			GameObject slot = Sprite(f.Name, bg);
			f.SetValue(b, slot);
			System.Reflection.FieldInfo strip = typeof(BackgroundCtrl2).GetField("spr" + f.Name.Substring(2));
			if (strip == null) continue;
			slot.tag = "Scene";
			slot.transform.localPosition = new Vector3(f.Name.StartsWith("bg_sl") ? -5.12f : 5.12f, 0f, 10f);
			strip.SetValue(b2, slot);
		}
	}

	static GameObject Chara(string name, Vector2 box, int size)
	{
		GameObject go = Obj(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
		go.GetComponent<BoxCollider2D>().size = box;
		CharaController c = go.AddComponent<CharaController>();
		c.CharaSize = size;
		c.SoundName = string.Empty;
		return go;
	}

	static void Prefabs()
	{
		foreach (var (name, rarity, size, bad, good) in Characters)
		{
			GameObject go = Chara(name, CharaBoxes[size], size);
			CharaController c = go.GetComponent<CharaController>();
			c.Rarity = rarity;
			c.SoundName = name;
			c.BadSerifIndices = bad;
			c.GoodSerifIndices = good;
			Engine.Prefab("Prefab/Charactors/" + name, go);
		}
		// One lover pair, and one character whose outline is a polygon.
		Resources.Load<GameObject>("Prefab/Charactors/kita").GetComponent<CharaController>().Lover00 = "mitu";
		Resources.Load<GameObject>("Prefab/Charactors/mitu").GetComponent<CharaController>().Lover00 = "kita";
		GameObject poly = Resources.Load<GameObject>("Prefab/Charactors/oka");
		poly.GetComponent<BoxCollider2D>().enabled = false;
		poly.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-1.2f, 1.6f), new Vector2(1.3f, 1.5f), new Vector2(1.2f, -1.6f), new Vector2(-1.3f, -1.5f) };

		// The benches stand still; the bonus ones are taller.
		bench = Engine.Prefab(null, Chara("Bench", new Vector2(4f, 0.8f), -1));
		benchBonus00 = Engine.Prefab(null, Chara("BenchBonus00", new Vector2(4f, 3f), -1));
		benchBonus01 = Engine.Prefab(null, Chara("BenchBonus01", new Vector2(4f, 4f), -1));
		foreach (GameObject b in new[] { bench, benchBonus00, benchBonus01 })
		{
			b.tag = "Scene";
			b.GetComponent<Rigidbody2D>().isKinematic = true;
		}
		gameOver = Engine.Prefab(null, Sprite("GameOver", null));

		for (int i = 0; i <= 10; i++)
		{
			string name = string.Format("enemy{0:00}", i);
			GameObject go = Obj(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			go.GetComponent<Rigidbody2D>().gravityScale = 0f;
			Audio(go, "se_enemy_fly");
			EnemyController e = go.AddComponent<EnemyController>();
			e.nameSprite00 = name + "_1";
			e.nameSprite01 = name + "_2";
			e.nameSpriteDeath = name + "_death";
			e.Power = Values.EnemyPower;
			e.BaseSpeed = Values.EnemySpeed;
			e.NumAttack = Values.EnemyAttacks;
			e.Angle = Values.EnemyAngle;
			Engine.Prefab("Prefab/" + name, go);
		}
		Engine.Prefab("Prefab/Parachute00", Sprite("Parachute00", null));
		Engine.Prefab("Prefab/Parachute01", Sprite("Parachute01", null));
		for (int i = 0; i <= 3; i++)
		{
			GameObject go = Sprite("Effect0" + i, null);
			EffectCtrl e = go.AddComponent<EffectCtrl>();
			e.nameSprite = "effect0" + i;
			e.Life = Values.EffectLife;
			Engine.Prefab("Prefab/Effect0" + i, go);
		}
		Engine.Prefab("Prefab/Fukidashi00", Sprite("Fukidashi00", null)).AddComponent<BaloonController>().Life = Values.BalloonLife;
	}

	static void Collection()
	{
		GameObject root = Root("Scene07Collection", typeof(RectTransform));
		CollectionCtrl c = root.AddComponent<CollectionCtrl>();
		c.panelContents = Obj("Contents", root, typeof(RectTransform));
		c.panelContents.transform.localPosition = new Vector3(0f, 885f, 0f);
		GameObject cell = Obj("Cell", null, typeof(RectTransform));
		CollectionCell cc = cell.AddComponent<CollectionCell>();
		cc.imgThumb = Obj("Thumb", cell, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		cc.textIndex = Label("TextIndex", cell);
		cc.textNew = Label("TextNew", cell, "NEW");
		cc.btnSelect = Obj("Button", cell, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
		c.objCell = Engine.Prefab(null, cell);
	}

	static void CollectionSub()
	{
		GameObject root = Root("Scene07CollectionSub", typeof(RectTransform));
		((RectTransform)root.transform).sizeDelta = new Vector2(1080f, 1920f);
		CollectionCardCtrl c = root.AddComponent<CollectionCardCtrl>();
		c.panelFade = Obj("PanelFade", root, typeof(RectTransform), typeof(Image));
		c.panelMask = Obj("PanelMask", root, typeof(RectTransform));
		c.imgMainRaw = Obj("ImageMain", root, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
		c.textTitle = Label("TextTitle", root);
		c.textMissionTitle = Label("TextMissionTitle", root, "MISSION");
		c.textMission = Label("TextMission", root);
		c.textCollectionTitle = Label("TextCollectionTitle", root, "COLLECTION");
		c.textCollection = Label("TextCollection", root);
		c.btnSNS = Obj("ButtonSNS", root, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
		c.panelViewV = Obj("PanelViewV", root, typeof(RectTransform));
		c.imgViewV = Obj("ImageViewV", c.panelViewV, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
		c.panelViewH = Obj("PanelViewH", root, typeof(RectTransform));
		c.imgViewH = Obj("ImageViewH", c.panelViewH, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
	}

	static void Leaderboard()
	{
		GameObject root = Root("Leaderboard", typeof(RectTransform));
		LeaderboardCtrl l = root.AddComponent<LeaderboardCtrl>();
		l.textYourRank = Label("TextYourRank", root);
		l.textBtnAll = Label("TextBtnAll", root, "ALL");
		l.textBtnWeekly = Label("TextBtnWeekly", root, "WEEKLY");
		l.UnderBar = Obj("UnderBar", root, typeof(RectTransform));
		l.UnderBar.transform.localPosition = new Vector3(270f, -100f, 0f);
		l.ScrollContents = Obj("ScrollContents", root, typeof(RectTransform));
		GameObject cell = Obj("Cell", null, typeof(RectTransform));
		foreach (string name in new[] { "TextRank", "TextScore", "TextName", "TextStar" }) Label(name, cell);
		l.CellBase = Engine.Prefab(null, cell);
	}

	static void Login()
	{
		GameObject root = Root("Login", typeof(RectTransform));
		LoginCtrl l = root.AddComponent<LoginCtrl>();
		l.panelDialog = Obj("PanelDialog", root, typeof(RectTransform));
		l.textNickName = Obj("InputNickName", l.panelDialog, typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
		l.textLogin = Label("TextLogin", root, "ログイン中...");
	}

	static void ChangeName()
	{
		GameObject root = Root("ChangeName", typeof(RectTransform));
		ChangeNameCtrl c = root.AddComponent<ChangeNameCtrl>();
		c.panelDialog = Obj("PanelDialog", root, typeof(RectTransform));
		c.textNickName = Obj("InputNickName", c.panelDialog, typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
		c.textChanging = Label("TextChanging", root, "変更中...");
	}

	static void Alert()
	{
		GameObject root = Root("AlertDialog", typeof(RectTransform));
		root.AddComponent<AlertDialog>().textMessage = Label("TextMessage", root);
	}
}
