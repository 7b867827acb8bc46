/*
 * Runs one round of a stacking game through a frame-driven state machine in Update: a fade-in
 * opening, an optional bonus bench drop, then play, then game over and the result scene. During
 * play a cursor character is picked from prefabs allowed by the current level. DropObject, called
 * from outside this class, releases the cursor into physics and appends it to listGameObjects,
 * whose first entry is the bench. Round statistics sit in static fields that ResetGame clears and
 * UpdateGameOver hands to GameData. Game over fires when a stacked object ends up lower than the
 * one placed before it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
	/// <summary>
	/// Scale given to bonus benches; it also scales the 0.3 landing margin in UpdateBonus.
	/// </summary>
	public  const float	CharaBaseScale = 0.75f;
	
	/// <summary>
	/// Height reached by the stack, shown as metres and centimetres, so 3.47 displays as "03m47cm".
	/// </summary>
	public	static float	Score;
	public	static int		NumPeople;
	public	static int		NumSPeople;
	public	static int		NumMPeople;
	public	static int		NumLPeople;
	public	static int		CntSerifOMG;
	public	static int		CntSerifOhNo;
	public	static int		CntSerifYeah;
	public	static int		CntSerifGood;
	public	static int		CntSerifCool;
	public	static int		CntBeatEnemy;

	private	Camera			MainCamera;
	public	GameObject		PrefabBench;
	public	GameObject		PrefabBenchBonus00;
	public	GameObject		PrefabBenchBonus01;
	public	GameObject		PrefabGameOver;
	public	Text			textFPS;

	public	GameObject		objCaptureCamera;

	private	GameObject		objBench;
	private	float			BenchHeight;
	private	float			BenchOfst;

	public	Text			textScoreHeight;
	public	Text			textScoreNumGuys;
	public	Image			imgHighScore;
	public	Text			textHighScoreHeight;
	public	Text			textHighScoreNumGuys;

	public	GameObject		objFade;


	/// <summary>
	/// Update dispatches to one UpdateXxx method per mode, each called once per frame.
	/// </summary>
	private	enum	EnumGameMode {
		Opening,
		Bonus,
		Game,
		GameOver,
	}

	private float			EnemyInterval;
	private	float			DeltaTotal;

	/// <summary>
	/// Indexed by Level (0 to 3), so it needs four entries. Each spawn wait is drawn within ±25%,
	/// so 8 seconds gives a wait between 6 and 10.
	/// </summary>
	public	float[]			EnemyIntervalSec;

	private int				FrameCount;

	private GameObject		objCursor;

	/// <summary>
	/// Index 0 is the bench and the rest are dropped characters in drop order, so NumPeople equals
	/// Count-1.
	/// </summary>
	List<GameObject>		listGameObjects;

	public	AudioSource		audioSource;
	/// <summary>
	/// Keyed by file name, with any two-digit numeric prefix removed by LoadSound.
	/// </summary>
	Dictionary<string,AudioClip>	audioClips;

	public	AudioSource		audioBGM;

	private	int		Level;
	
	public	int		Level1Height;
	public	int		Level1NumPeople;
	
	public	int		Level2Height;
	public	int		Level2NumPeople;
	
	public	int		Level3Height;
	public	int		Level3NumPeople;
	
	public	int		NumActivePeople;
	public	int		IncActivePeople;
	public	int		NowActivePeople;
	public	float	Difficulty;

	private	LineRenderer	drawLine;
	
	private bool HasBonus;
	private float BonusDropSpeed;
	private EnumGameMode GameMode;
	private int ModeTimer;
	private bool ScoreReported;

	private List<string>	charalist;
	/// <summary>
	/// Cumulative counts: entry lv is the number of listed prefabs with rarity lv or lower.
	/// </summary>
	private	int[]			NumCharaLevels;
	
	/// <summary>
	/// Lists prefabs grouped by rarity 0 to 3, so a random index below NumCharaLevels[Level] picks
	/// from every rarity up to Level. For example, 5 rarity-0 and 3 rarity-1 prefabs give counts 5
	/// and 8. Prefabs with any other rarity are never listed.
	/// </summary>
	private	void	ListUpCharactors() {

		charalist = new List<string>();
		NumCharaLevels = new int[4];

		GameObject[] charalist_obj = Resources.LoadAll<GameObject>("Prefab/Charactors");
		for(int lv=0; lv<4; lv++) {
			foreach (GameObject charaobj in charalist_obj) {
				CharaController chara = charaobj.GetComponent<CharaController>();
				if(chara.Rarity==lv) {
					charalist.Add(charaobj.name);
				}
			}
			NumCharaLevels[lv] = charalist.Count;
		}
	}

	/// <summary>
	/// Checks from the highest level down, and either threshold is enough. For example, Score 12
	/// with Level2Height 10 yields level 2 even with few people.
	/// </summary>
	private	void	CheckLevel() {
		if(Score>=Level3Height || NumPeople>=Level3NumPeople) {
			Level = 3;
		} else if(Score>=Level2Height || NumPeople>=Level2NumPeople) {
			Level = 2;
		} else if(Score>=Level1Height || NumPeople>=Level1NumPeople) {
			Level = 1;
		} else {
			Level = 0;
		}
	}

	void Start() {
		QualitySettings.vSyncCount = 2;

		// The saved bonus flag is cleared and saved immediately, so a bonus applies to one round
		// only.
		if(GameData.Instance.HasBonus!=0){
			HasBonus = true;
			GameData.Instance.HasBonus = 0;
			GameData.Instance.SaveData();
		}
		GameMode = EnumGameMode.Opening;
		ModeTimer = 0;

		drawLine = GetComponent<LineRenderer>();
		drawLine.SetColors(Color.red, Color.red);

		GameObject obj = GameObject.Find("GameMainCamera");
		MainCamera = obj.GetComponent<Camera>();
	}

	/// <summary>
	/// The LineRenderer needs ten points. Points 0 to 4 hold one closed quad, with point 4
	/// repeating pos0, and DrawLine2 fills 5 to 9 the same way.
	/// </summary>
	public	void	DrawLine(Vector3 pos0, Vector3 pos1, Vector3 pos2, Vector3 pos3) {
		drawLine.SetPosition(0, pos0);
		drawLine.SetPosition(1, pos1);
		drawLine.SetPosition(2, pos2);
		drawLine.SetPosition(3, pos3);
		drawLine.SetPosition(4, pos0);
	}
	public	void	DrawLine2(Vector3 pos0, Vector3 pos1, Vector3 pos2, Vector3 pos3) {
		drawLine.SetPosition(5, pos0);
		drawLine.SetPosition(6, pos1);
		drawLine.SetPosition(7, pos2);
		drawLine.SetPosition(8, pos3);
		drawLine.SetPosition(9, pos0);
	}

	/// <summary>
	/// Runs once, on the first opening frame, and finishes with ResetGame, which builds the bench.
	/// </summary>
	private	void	InitGame() {
		Level = 0;
		ListUpCharactors();

		audioClips = new Dictionary<string, AudioClip>();
		LoadSound("01_start");
		LoadSound("02_on01");
		LoadSound("03_enemy01");
		LoadSound("04_enemy02");
		LoadSound("05_enemy03");
		LoadSound("06_enemy04");
		LoadSound("07_enemy05");
		LoadSound("08_enemy06");
		LoadSound("09_enemy07");
		LoadSound("14_chara05_FallS");
		LoadSound("15_chara06_FallM");
		LoadSound("16_chara07_FallL");
		LoadSound("10jin_kita_b11");
		LoadSound("10jin_kita_b14");
		LoadSound("10jin_kita_b15");
		LoadSound("10jin_kita_b16");
		LoadSound("10jin_kita_g16");
		LoadSound("10jin_kita_g17");
		LoadSound("10jin_kita_g18");
		LoadSound("10jin_mark_b01");
		LoadSound("10jin_mark_b04");
		LoadSound("10jin_mark_g08");
		LoadSound("10jin_mark_g14");
		LoadSound("10jin_matu_b02");
		LoadSound("10jin_matu_b05");
		LoadSound("10jin_matu_g04");
		LoadSound("10jin_matu_g06");
		LoadSound("10jin_mitu_b05");
		LoadSound("10jin_mitu_b10");
		LoadSound("10jin_mitu_g12");
		LoadSound("10jin_mitu_g13");
		LoadSound("10jin_naka_b06");
		LoadSound("10jin_naka_b12");
		LoadSound("10jin_naka_b13");
		LoadSound("10jin_naka_g04");
		LoadSound("10jin_naka_g09");
		LoadSound("10jin_naka_g15");
		LoadSound("10jin_oka_b01");
		LoadSound("10jin_oka_b02");
		LoadSound("10jin_oka_g02");
		LoadSound("10jin_oka_g07");
		LoadSound("10jin_oka_g08");
		LoadSound("10jin_saka_b01");
		LoadSound("10jin_saka_b04");
		LoadSound("10jin_saka_g01");
		LoadSound("10jin_saka_g03");
		LoadSound("10jin_sawa_b07");
		LoadSound("10jin_sawa_b08");
		LoadSound("10jin_sawa_b09");
		LoadSound("10jin_sawa_g05");
		LoadSound("10jin_sawa_g06");
		LoadSound("10jin_sawa_g10");
		LoadSound("10jin_sawa_g11");
		LoadSound("10jin_uma_b03");
		LoadSound("10jin_uma_b17");
		LoadSound("10jin_uma_g01");
		LoadSound("10jin_uma_g02");
		LoadSound("10jin_uma_g03");
		LoadSound("10jin_yama_b04");
		LoadSound("10jin_yama_b10");
		LoadSound("10jin_yama_g01");
		LoadSound("10jin_yama_g05");
		LoadSound("10jin_yama_g12");
		ResetGame();
	}

	void Update() {
		// Keeps the high-score marker at the screen height of the saved best height, so it follows
		// the camera.
		Vector3 pos = MainCamera.WorldToScreenPoint(new Vector3(0f, GameData.Instance.LocalHiScore, 0f));
		Vector3 pos2 = imgHighScore.transform.position;
		pos2.y = pos.y;
		imgHighScore.transform.position = pos2;

		switch(GameMode) {
		case EnumGameMode.Opening:
			UpdateOpening();
			break;
		case EnumGameMode.Bonus:
			UpdateBonus();
			break;
		case EnumGameMode.Game:
			UpdateGame();
			break;
		case EnumGameMode.GameOver:
			UpdateGameOver();
			break;
		}
	}

	private	void	LoadSound(string filename) {
		string key;

		// Only names with '_' as their third character lose their prefix. "01_start" becomes
		// "start" and "14_chara05_FallS" becomes "chara05_FallS", while "10jin_kita_b11" stays
		// whole. A repeated key makes Dictionary.Add throw.
		if(filename[2]=='_') {
			key = filename.Substring(filename.IndexOf("_") + 1);
		} else {
			key = filename;
		}
		AudioClip clip = Resources.Load("Sounds/"+filename) as AudioClip;
		audioClips.Add(key, clip);
	}

	/// <summary>
	/// Unknown keys are ignored silently, whereas GetAudioClip throws KeyNotFoundException for
	/// them.
	/// </summary>
	public	void	PlaySound(string key) {
		if(GameData.Instance.EnableSound!=0 && audioClips.ContainsKey(key)) {
			AudioClip	clip = audioClips[key];
			audioSource.PlayOneShot(clip);
		}
	}

	public	AudioClip	GetAudioClip(string key) {
		return audioClips[key];
	}

	/// <summary>
	/// Fades out a black overlay over ten frames. On frame one ModeTimer becomes 1 and alpha is
	/// 0.9; on frame ten alpha reaches 0. The next frame takes the else branch.
	/// </summary>
	void	UpdateOpening() {
		const int opentime = 10;

		if(ModeTimer<opentime) {
			if(ModeTimer==0) {
				Handheld.StopActivityIndicator();
				InitGame();
			}
			ModeTimer++;
			float	alpha = (float)(opentime-ModeTimer) / opentime;
			objFade.GetComponent<Image>().color = new Color(0f,0f,0f,alpha);
		} else {
			objFade.SetActive(false);
			if(HasBonus) {
				GameMode = EnumGameMode.Bonus;
				ModeTimer = 0;
			} else {
				PlaySound("start");

				GameMode = EnumGameMode.Game;
				ModeTimer = 0;
				// Draws the first spawn delay, using Level 0 as set by InitGame.
				EnemyInterval = UnityEngine.Random.Range(EnemyIntervalSec[Level]*0.75f,EnemyIntervalSec[Level]*1.25f);
				NextCursour();
			}
		}
	}

	/// <summary>
	/// The bench falls faster each frame, since speed grows by 0.02. It is clamped so its collider
	/// bottom rests at 0.3×CharaBaseScale. ModeTimer counts only frames after landing, so "on01"
	/// plays once, and play starts 60 frames later.
	/// </summary>
	void	UpdateBonus() {
		// 下に向かわせる
		Vector3 pos = objBench.transform.position;
		pos.y -= BonusDropSpeed;
		BonusDropSpeed += 0.02f;
		float	bottomy = (BenchHeight*0.5f-BenchOfst+0.3f*CharaBaseScale);
		if(pos.y<bottomy) {
			// 着地
			pos.y = bottomy;
			if(ModeTimer==0) {
				PlaySound("on01");
			}
			ModeTimer++;
			if(ModeTimer>60) {
				float	height = BenchHeight;
				if(MainCamera.transform.position.y<height) {
					CameraController camctrl = (CameraController)MainCamera.GetComponent(typeof(CameraController));
					camctrl.SetTargetPos(height);
				}
				// The round starts with the bonus bench's height already scored.
				Score = height;

				PlaySound("start");

				GameMode = EnumGameMode.Game;
				ModeTimer = 0;
				EnemyInterval = UnityEngine.Random.Range(EnemyIntervalSec[Level]*0.75f,EnemyIntervalSec[Level]*1.25f);
				NextCursour();
			}
		}
		objBench.transform.position = pos;
	}

	void	UpdateGame() {
		FrameCount++;
		// Background music starts on the thirtieth frame of play.
		if(GameData.Instance.EnableBGM!=0 && FrameCount==30) {
			audioBGM.Play();
		}

		DeltaTotal+=Time.deltaTime;
		if((FrameCount&0x1f)==0) {
			// 表示更新
			float fps = 32f / DeltaTotal;
			textFPS.text = string.Format("{0:0.0} fps", fps);
			DeltaTotal = 0f;
		}
		EnemyInterval-=Time.deltaTime;
		if(EnemyInterval<=0f) {
			// The row is chosen by ParentCtrl.StageCount, which must be 0 to 6. Entries are
			// one-based, so 10 loads "Prefab/enemy09".
			int[][]	enemylist = new int[][] {
				new int[] {2,3,10,1,6,11},
				new int[] {2,3,10,9},
				new int[] {2,3,10},
				new int[] {2,3,10},
				new int[] {2,3,10,4,7},
				new int[] {2,3,10,5},
				new int[] {2,3,10,8},
			};
			int sel = UnityEngine.Random.Range(0, enemylist[ParentCtrl.StageCount].Length);
			int enemy = enemylist[ParentCtrl.StageCount][sel]-1;
			string path = string.Format("enemy{0:00}",enemy);
			GameObject	child = Instantiate(Resources.Load("Prefab/"+path), new Vector3(), new Quaternion()) as GameObject;
			child.transform.parent = transform;

			EnemyInterval = UnityEngine.Random.Range(EnemyIntervalSec[Level]*0.75f,EnemyIntervalSec[Level]*1.25f);
		}
		CheckGame();
		if(listGameObjects.Count>0) {
			CharaController last = GetLastObject().GetComponent<CharaController>();
			last.DrawDebugRect2();
		}
	}
	/// <summary>
	/// Bonus rounds display five more people, matching the five added when the score is saved.
	/// </summary>
	void	CheckGame() {
		// 画面更新
		textScoreHeight.text = string.Format("{0:00}m{1:00}cm", (int)Score, (int)(Score*100f)%100);
		if(HasBonus) {
			textScoreNumGuys.text = (5+NumPeople).ToString();
		} else {
			textScoreNumGuys.text = NumPeople.ToString();
		}

		// ゲームオーバーチェック
		float height = 0f;
		// Walks the list in drop order, starting from height 0. Bench at 0.96, then 1.5, then 1.2
		// triggers game over at the third object.
		foreach(GameObject obj in listGameObjects) {
			if(obj.transform.position.y<height) {
				SetGameOver();
				break;
			}
			height = obj.transform.position.y;
		}
	}

	/// <summary>
	/// Only acts in Game mode, so later calls within the same round return at once.
	/// </summary>
	public	void	SetGameOver() {
		if(GameMode!=EnumGameMode.Game) {
			return;
		}
		// カメラ追尾終了
		CameraController camctrl = (CameraController)MainCamera.GetComponent(typeof(CameraController));
		objCaptureCamera.SetActive(true);
		objCaptureCamera.GetComponent<CaptureCamera>().SetTarget(listGameObjects[listGameObjects.Count-1]);
		camctrl.SetGameOverMode();

		// ゲームオーバー表示
		float	scale = Mathf.Max(Score/15f, 1f);

		// Places the banner at the top edge of the orthographic view.
		GameObject child = Instantiate(PrefabGameOver, new Vector3(0f, MainCamera.transform.position.y+MainCamera.orthographicSize, 0f), new Quaternion()) as GameObject;
		child.transform.parent = transform;
		child.transform.localScale = new Vector3(scale, scale, 1f);

		GameMode = EnumGameMode.GameOver;
		ModeTimer = 0;
		ScoreReported = false;

		// カーソル削除
		if(objCursor!=null) {
			Destroy(objCursor);
			objCursor = null;
		}

		// 転がる
		for(int i=1; i<listGameObjects.Count; i++) {
			GameObject obj = listGameObjects[i];
			obj.GetComponent<Rigidbody2D>().isKinematic = false;
		}

		// ゲームオーバー記録
		ScoreReported = true;	// 記録したフラグ
	}

	/// <summary>
	/// Moves on after 300 frames, or on a release of mouse button 0 after 60 frames. The bonus's
	/// five people are added before saving.
	/// </summary>
	void	UpdateGameOver() {
		ModeTimer++;
		if(ScoreReported) {
			// 終わったら遷移
			if(ModeTimer>300 || (Input.GetMouseButtonUp(0) && ModeTimer>60)) {
				MenuCtrl.CleanSubScene();
				GameData.Instance.CntPlay++;
				if(HasBonus) {
					NumPeople += 5;
				}
				// ゲームオーバーデータ保存
				GameData.Instance.UpdateGameEnd(Score, NumPeople, 
					CntSerifOMG, CntSerifOhNo, CntSerifYeah, CntSerifGood, CntSerifCool,
					NumSPeople, NumMPeople, NumLPeople, CntBeatEnemy);
				ResultCtrl.fromGame = true;
				ParentCtrl.ShowBanner();
				ParentCtrl.ShowInterstitial();
				Application.LoadLevelAdditive("Scene03Result");
				HasBonus = false;
			}
		}
	}

	public	void	RestartScene() {
		Application.LoadLevel(Application.loadedLevelName);
	}

	public	void	ReturnToMenu() {
		Application.LoadLevel("Scene01Title");
	}

	/// <summary>
	/// Destroys the cursor and every listed object from a previous round before rebuilding the
	/// bench and labels.
	/// </summary>
	public	void	ResetGame() {
		Score = 0f;
		NumPeople = 0;
		NumSPeople = 0;
		NumMPeople = 0;
		NumLPeople = 0;
		CntSerifOMG = 0;
		CntSerifOhNo = 0;
		CntSerifYeah = 0;
		CntSerifGood = 0;
		CntSerifCool = 0;
		CntBeatEnemy = 0;

		Difficulty = 0f;
		NowActivePeople = NumActivePeople;
		// カーソル削除
		if(objCursor!=null) {
			Destroy(objCursor);
			objCursor = null;
		}
		// 残っているものを削除
		if(listGameObjects!=null) {
			foreach(GameObject obj in listGameObjects) {
				Destroy(obj);
			}
		}
		listGameObjects = new List<GameObject>();

		// 画面パメータから画面のデザインを修正
		SetAspect();
		// 台生成（カーソルより先に生成しないと当たり判定を描いた時の描く順が違うため）

		if(HasBonus) {
			// In bonus rounds a plain bench sits at the normal spot, while the bonus bench starts
			// at y 25 and falls in UpdateBonus.
			Instantiate(PrefabBench, new Vector3(0f, 0.96f, 0f), new Quaternion());	// 乗ってるふり

			if(UnityEngine.Random.Range(0, 100)<50) {
			objBench = Instantiate(PrefabBenchBonus00, new Vector3(0f, 25f, 0f), new Quaternion()) as GameObject;
			} else {
			objBench = Instantiate(PrefabBenchBonus01, new Vector3(0f, 25f, 0f), new Quaternion()) as GameObject;
			}
			objBench.transform.localScale = new Vector3(CharaBaseScale, CharaBaseScale, 1f);
		} else {
			objBench = Instantiate(PrefabBench, new Vector3(0f, 0.96f, 0f), new Quaternion()) as GameObject;
		}

		objBench.transform.parent = transform;

		BoxCollider2D	benchcoll = objBench.GetComponent<BoxCollider2D>();
		// Collider size and offset are converted to world units. For example, a collider 2 units
		// high at scale 0.75 gives 1.5.
		BenchHeight = benchcoll.size.y * objBench.transform.localScale.y;
		BenchOfst = benchcoll.offset.y * objBench.transform.localScale.y;

		CharaController chara = objBench.GetComponent<CharaController>();
		chara.Initialize(false, true);
		listGameObjects.Add(objBench);
		// 画面生成
		textScoreHeight.text = string.Format("{0:00}m{1:00}cm", (int)Score, (int)(Score*100f)%100);
		textScoreNumGuys.text = "0";
		if(GameData.Instance.LocalHiScore>0f) {
			imgHighScore.gameObject.SetActive(true);
			textHighScoreHeight.text = string.Format("{0:00}m{1:00}cm", (int)GameData.Instance.LocalHiScore, (int)(GameData.Instance.LocalHiScore*100f)%100);
			textHighScoreNumGuys.text = GameData.Instance.LocalHiScoreNumber.ToString();
		} else {
			imgHighScore.gameObject.SetActive(false);
		}
		CameraController camctrl = (CameraController)MainCamera.GetComponent(typeof(CameraController));
		camctrl.Reset();

		DeltaTotal = 0f;
		FrameCount = 0;
		textFPS.text = string.Empty;
	}
	/// <summary>
	/// Level is refreshed first, so thresholds passed by the last drop affect this pick.
	/// </summary>
	public	void	NextCursour() {
		if(GameMode!=EnumGameMode.Game) {
			return;
		}

		CheckLevel();

		// カーソル削除
		if(objCursor!=null) {
			Destroy(objCursor);
			objCursor = null;
		}
		// カーソル生成
		int sel = UnityEngine.Random.Range(0,NumCharaLevels[Level]);
		Object	resource = Resources.Load("Prefab/Charactors/"+charalist[sel]);
		objCursor = Instantiate(resource, new Vector3(3f, 0f, -10f), new Quaternion()) as GameObject;
		objCursor.transform.parent = transform;
		CharaController chara = objCursor.GetComponent<CharaController>();
		chara.Initialize(true, false);
		
		BoxCollider2D box_coll = objCursor.GetComponent<BoxCollider2D>();
		Rigidbody2D rigi = objCursor.GetComponent<Rigidbody2D>();
		PolygonCollider2D poly_coll = objCursor.GetComponent<PolygonCollider2D>();
		// The cursor has no collisions and is kinematic and asleep until DropObject turns physics
		// on.
		box_coll.enabled = false;
		if(poly_coll!=null) {
			poly_coll.enabled = false;
		}
		rigi.isKinematic = true;
		rigi.Sleep();
	}

	/// <summary>
	/// Difficulty accumulates only once the stack is larger than NumActivePeople.
	/// </summary>
	public	void	IncDifficulty(float val) {
		if(NumPeople>NumActivePeople) {
			Difficulty+=val;
		}
	}

	/// <summary>
	/// Needs a live cursor, which exists only in Game mode after NextCursour has run.
	/// </summary>
	public	void	DropObject(Vector3 pos) {
		CharaController	chara = objCursor.GetComponent<CharaController>();
		if(chara.UsePolyCollider) {
			PolygonCollider2D poly_coll = objCursor.GetComponent<PolygonCollider2D>();
			poly_coll.enabled = true;
		} else {
			BoxCollider2D box_coll = objCursor.GetComponent<BoxCollider2D>();
			box_coll.enabled = true;
		}
		Rigidbody2D rigi = objCursor.GetComponent<Rigidbody2D>();
		rigi.isKinematic = false;
		rigi.WakeUp();
		// Each drop gets a slightly larger z: the first drop, with only the bench listed, gets
		// -0.999.
		objCursor.transform.position = new Vector3(
			objCursor.transform.position.x, 
			objCursor.transform.position.y, 
			-1f+listGameObjects.Count/1000f);
		listGameObjects.Add(objCursor);
		NumPeople = listGameObjects.Count-1;

		if(NumPeople>NumActivePeople) {
			// Integer division: with NumActivePeople 10, Difficulty 12 and IncActivePeople 5 the
			// window is 12. At NumPeople 13 the object at index 1 is made kinematic. Each drop
			// freezes one more object, and IncActivePeople must not be zero.
			NowActivePeople = NumActivePeople + (int)Difficulty / IncActivePeople;
			if(NumPeople>NowActivePeople) {
				GameObject	inac = listGameObjects[NumPeople-NowActivePeople];
				Rigidbody2D rgb = inac.GetComponent<Rigidbody2D>();
				rgb.isKinematic = true;
			}
		}

		// Sizes other than 0, 1 and 2 are not counted.
		switch(chara.CharaSize) {
		case	0:	NumSPeople++;	break;
		case	1:	NumMPeople++;	break;
		case	2:	NumLPeople++;	break;
		}

		objCursor = null;
		NextCursour();
	}

	public BoxCollider2D GetLastCollider() {
		GameObject last = listGameObjects[listGameObjects.Count-1];
		return last.GetComponent<BoxCollider2D>();
	}

	public GameObject GetLastObject() {
		return listGameObjects[listGameObjects.Count-1];
	}

	/// <summary>
	/// Excludes the bench, so it equals NumPeople after a drop.
	/// </summary>
	public int GetNumObject() {
		return listGameObjects.Count-1;
	}

	public Vector3 GetObjectPos(int idx) {
		return listGameObjects[idx].transform.position;
	
	}

	//---------------------------

	void SetAspect() {
	}

	/// <summary>
	/// Breaks each object above camy once and returns the x of the highest object at or below it.
	/// Heights start at 0, so the result is 0 when none is above 0.
	/// </summary>
	public float GetGameOverCamX(float camy) {
		float height = 0f;
		float posx = 0f;

		foreach(GameObject obj in listGameObjects) {
			CharaController chara = obj.GetComponent<CharaController>();
			if(obj.transform.position.y>camy) {
				// 画面外にいるのは崩す
				if(!chara.Broken) {
					chara.SetBreak();
				}
			} else if(obj.transform.position.y>height) {
				height = obj.transform.position.y;
				posx = obj.transform.position.x;
			}
		}
		return posx;
	}

	/// <summary>
	/// Returns false when a lower listed object has the same name. Clones of one prefab share a
	/// name, so this detects a repeat of that prefab.
	/// </summary>
	public	bool	IsNewChara(GameObject chara) {
		foreach(GameObject obj in listGameObjects) {
			if(obj.transform.position.y<chara.transform.position.y && obj.name==chara.name) {
				return false;
			}
		}
		return true;
	}

}
