/*
 * Drives one stackable character piece through its two phases. In cursor mode the piece hangs
 * under a parachute near the top of the camera view, and the player grabs it with the mouse, drags
 * it, and releases it over the piece returned by GameCtrl.GetLastObject. A valid drop hands the
 * piece to physics. Its first contact with another piece then sets the score height, raises the
 * camera and picks an effect, balloon or sound by how well the two line up. Update, LateUpdate and
 * the collision handler all rely on fields that only Initialize sets, and the static
 * FukidashiCount is shared by every piece.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaController : MonoBehaviour {

    /// <summary>
    /// Sprite scale while the piece is grasped, and the factor applied to the parachute's offset
    /// from the collider.
    /// </summary>
    const float CursorScale = 0.75f;

	Sprite sprDefault;
	Sprite sprBreak;
	public int CharaSize;
	public int Rarity;
	public string Lover00;
	public string SoundName;
	public int[] GoodSerifIndices;
	public int[] BadSerifIndices;

	SpriteRenderer renderSprite;
    GameObject MainCamera;
    Camera MainCameraComponent;
	bool FirstTime;
    bool CursorMode = false;
	public bool Broken = false;

	GameController GameCtrl;

	Vector3 HomePosition;
    Vector3 Offset;
    bool Enable;
	bool IsGrasped;
	bool AllowDrop;
	bool IsBench;

    Text textDebug;
	GameObject Parachute;
	public Vector2 ParachuteOfst = new Vector2(0, 0);

	int Timer = 0;
	public string PutSEName;
	bool ExistEffect = false;
	/// <summary>
	/// Shared by all instances. Its parity picks whether the next speech balloon goes on the left
	/// or the right, so consecutive balloons alternate sides even across different pieces.
	/// </summary>
	static int FukidashiCount;

	/// <summary>
	/// Collider corners in local space, in the order top-left, top-right, bottom-left,
	/// bottom-right. GetRect turns them into world points.
	/// </summary>
	Vector3[] ColiRect;
	public bool UsePolyCollider = false;

	void Start () {
        Canvas c = (Canvas)FindObjectOfType(typeof(Canvas));
		foreach( Transform ct in c.transform ){
			if( ct.name == "TextDebug" ){
				textDebug = ct.gameObject.GetComponent<Text>();
			}
		}
		Timer = 0;
		ExistEffect = false;
	}

	/// <summary>
	/// Searches the five folders in order, loading every sprite in a folder on each call. It
	/// returns the first sprite whose name matches, or null if no folder has one.
	/// </summary>
	Sprite GetSprite( string name ) {
		string[] dirs = {
			"10jin_chara_0",
			"10jin_chara_1",
			"10jin_chara_2",
			"10jin_chara_3",
			"10jin_chara_4"
		};
		foreach( string d in dirs ) {
			Sprite[] sprites = Resources.LoadAll<Sprite>("Textures/Characters/"+d);
			foreach( Sprite spr in sprites ) {
				if( spr.name == name ){
					return spr;
				}
			}
		}
		return null;
	}
    public void Initialize(bool cursor,bool bench=false) {

		renderSprite = GetComponent<SpriteRenderer>();

		// Strips the instantiation suffix so the piece's name matches its sprite name. The broken
		// sprite uses the same name plus "2".
		string prefabName = name.Replace("(Clone)",string.Empty);
		if( ! bench ) {
			this.sprDefault = GetSprite(prefabName);
			this.sprBreak = GetSprite(prefabName+"2");
			renderSprite.sprite = sprDefault;
		}

		this.IsBench = bench;

		if (IsBench == true) {

			FirstTime = false;

		} else {

			// サイズ調整
			float p = 0.95f;
			BoxCollider2D coli = GetComponent<BoxCollider2D>();
			// Shrinks the box collider to 95% on both axes; for example, a size of 2 x 1 becomes
			// 1.9 x 0.95. This runs before ColiRect is built, so the corners use the shrunk size.
			coli.size = new Vector2(coli.size.x * p, coli.size.y * p);

			// While true, the first collision with another CharaController scores this piece.
			// Bench pieces never score.
			FirstTime = true;
			renderSprite.transform.localScale = new Vector3(0.5625f, 0.5625f, 1);
		}

        GameObject GCo = GameObject.Find("GameController");

        this.GameCtrl = GCo.GetComponent<GameController>();


		this.CursorMode = cursor;
		Broken = false;

		IsGrasped = false;
		AllowDrop = false;

		MainCamera = GameObject.Find("GameMainCamera");
		MainCameraComponent = MainCamera.GetComponent<Camera>();


		// HomePosition must exist before the cursor piece is placed. The starting Offset of
		// (0,5,0) puts it 5 units above home, and Update scales Offset by 0.8 each frame. The
		// squared length drops below 0.1 after 13 frames (25·0.64^13 ≈ 0.0075), and at that point
		// Enable turns on grabbing.
		GetHomePosition();
        Offset = new Vector3( 0, 5, 0);

		if (CursorMode) {

            BoxCollider2D coli = GetComponent<BoxCollider2D>();
            transform.position = HomePosition+Offset;

			if( Rarity>0 ) {
				Parachute = Instantiate(Resources.Load("Prefab/Parachute01")) as GameObject;
			}else{
				Parachute = Instantiate(Resources.Load("Prefab/Parachute00")) as GameObject;
			}
			// Puts the parachute at the collider's top edge plus ParachuteOfst, scaled by
			// CursorScale, and one unit further back in z. Parenting it makes it follow the piece
			// until a drop destroys it.
			Parachute.transform.position = new Vector3( transform.position.x+ (coli.offset.x+ParachuteOfst.x)*CursorScale, transform.position.y+ (coli.offset.y+coli.size.y*0.5f+ParachuteOfst.y)*CursorScale , transform.position.z+1 );
			Parachute.transform.parent = transform;
		}

		ColiRect = new Vector3[4];
		BoxCollider2D cb = GetComponent<BoxCollider2D>();
		// Box case: the corners come straight from offset and size. For example, an offset of
		// (0,0) and a size of (2,1) give (-1,0.5), (1,0.5), (-1,-0.5), (1,-0.5).
		if( cb.enabled ) {
			// 箱コライダーを使う
			UsePolyCollider = false;

			// 左上
			ColiRect[0].x = cb.offset.x - cb.size.x*0.5f;
			ColiRect[0].y = cb.offset.y + cb.size.y*0.5f;
			// 右上
			ColiRect[1].x = cb.offset.x + cb.size.x*0.5f;
			ColiRect[1].y = cb.offset.y + cb.size.y*0.5f;
			// 左下
			ColiRect[2].x = cb.offset.x - cb.size.x*0.5f;
			ColiRect[2].y = cb.offset.y - cb.size.y*0.5f;
			// 右下
			ColiRect[3].x = cb.offset.x + cb.size.x*0.5f;
			ColiRect[3].y = cb.offset.y - cb.size.y*0.5f;

		}else{
			// ポリゴンコライダーを使う
			UsePolyCollider = true;

			// Polygon case: the first loop finds the highest and lowest points, and the second
			// finds the next highest and next lowest while skipping those. The comparisons are
			// strict, so on equal y values the earlier index wins.
			PolygonCollider2D poly = GetComponent<PolygonCollider2D>();
			int MaxIdx = -1;
			int Sec1Idx = -1;
			int MinIdx = -1;
			int Sec2Idx = -1;

			// 一番上と下
			for( int i= 0; i<poly.points.Length; i++ ) {
				Vector2 p = poly.points[i];
				if( MaxIdx == -1 ) {
					MaxIdx = i;
				}
				if( p.y > poly.points[MaxIdx].y ) {
					MaxIdx = i;
				}
				if( MinIdx == -1 ) {
					MinIdx = i;
				}
				if( p.y < poly.points[MinIdx].y ) {
					MinIdx = i;
				}
			}
			// 二番目
			for( int i= 0; i<poly.points.Length; i++ ) {
				Vector2 p = poly.points[i];
				if( MaxIdx != i ) {
					if( Sec1Idx == -1 ) {
						Sec1Idx = i;
					}
					if( p.y > poly.points[Sec1Idx].y ) {
						Sec1Idx = i;
					}
				}
				if( MinIdx != i ) {
					if( Sec2Idx == -1 ) {
						Sec2Idx = i;
					}
					if( p.y < poly.points[Sec2Idx].y ) {
						Sec2Idx = i;
					}
				}
			}

			// 上側と下側をX座標で正規化
			if( poly.points[MaxIdx].x > poly.points[Sec1Idx].x ) {
				int wk = MaxIdx;
				MaxIdx = Sec1Idx;
				Sec1Idx = wk;
			}
			if( poly.points[MinIdx].x > poly.points[Sec2Idx].x ) {
				int wk = MinIdx;
				MinIdx = Sec2Idx;
				Sec2Idx = wk;
			}

			// Both points of the top pair share their average y, and so do both points of the
			// bottom pair. This gives the shape flat top and bottom edges.
			float cY1 = (poly.points[MaxIdx].y+poly.points[Sec1Idx].y)*.5f;
			float cY2 = (poly.points[MinIdx].y+poly.points[Sec2Idx].y)*.5f;

			// 左上
			ColiRect[0].x = poly.points[MaxIdx].x;
			ColiRect[0].y = cY1;
			// 右上
			ColiRect[1].x = poly.points[Sec1Idx].x;
			ColiRect[1].y = cY1;
			// 左下
			ColiRect[2].x = poly.points[MinIdx].x;
			ColiRect[2].y = cY2;
			// 右下
			ColiRect[3].x = poly.points[Sec2Idx].x;
			ColiRect[3].y = cY2;

			// The polygon collider is replaced by these four corners, wound around the edge as TL,
			// TR, BR, BL. ColiRect keeps its own TL, TR, BL, BR order.
			Vector2[] wkVec = new Vector2[4];
			wkVec[0] = new Vector2(ColiRect[0].x,ColiRect[0].y);
			wkVec[1] = new Vector2(ColiRect[1].x,ColiRect[1].y);
			wkVec[2] = new Vector2(ColiRect[3].x,ColiRect[3].y);
			wkVec[3] = new Vector2(ColiRect[2].x,ColiRect[2].y);

			poly.points = wkVec;

		}
	}

	void DrawDebugRect() {
		Vector3[] rect = GetRect();
		// Passes the corners in drawing order around the edge (TL, TR, BR, BL), not in ColiRect
		// order.
		GameCtrl.DrawLine( rect[0], rect[1], rect[3], rect[2] );
	}
	public void DrawDebugRect2() {
		Vector3[] rect = GetRect();
		GameCtrl.DrawLine2( rect[0], rect[1], rect[3], rect[2] );
	}

	/// <summary>
	/// TransformPoint applies the piece's current position, rotation and scale, so a tilted piece
	/// yields a tilted quadrilateral.
	/// </summary>
	public Vector3[] GetRect() {
		Vector3[] rect = new Vector3[4];

		for( int i=0; i<4; i++ ) {
			rect[i] = transform.TransformPoint(ColiRect[i]);
		}

		return rect;
	}

	/// <summary>
	/// Compares this piece's bottom-left y with the top-left y of the last placed piece. If lenY is
	/// between -0.5 and 1.0 and this piece's bottom-centre x lies within the other piece's top-edge
	/// x range, AllowDrop is set. Example: 3.2 - 3.0 gives lenY 0.2, and a centre of 0.4 inside
	/// -1..1 allows the drop. The method only ever sets the flag to true; Update clears it every
	/// frame. The returned lenY is used for snapping.
	/// </summary>
	float CheckDroppable() {
		CharaController c = GameCtrl.GetLastObject().GetComponent<CharaController>();

		Vector3[] rect0 = GetRect();
		Vector3[] rect1 = c.GetRect();

		// Y軸座標
		float lenY = rect0[2].y - rect1[0].y;
		// X座標
		float centerX = (rect0[2].x+rect0[3].x)*.5f;

		if( lenY > -0.5f && lenY < 1.0f ) {
			if( rect1[0].x <= centerX && rect1[1].x >= centerX ) {
				AllowDrop = true;
			}
		}
		return lenY;
	}

	void Update()
	{
		// Frame counter that drives the bobbing in GetHomePosition.
		Timer++;
		if (CursorMode) {

			DrawDebugRect();

			AllowDrop = false;

			if (Enable) {
				if (IsGrasped) {               
					Vector3 MousePos = MainCameraComponent.ScreenToWorldPoint(Input.mousePosition);

					// Holds the piece further below the mouse once the score passes 20.
					if( GameController.Score > 20 ) {
						MousePos.y = MousePos.y-1.35f;
					}else{
						MousePos.y = MousePos.y-0.9f;
					}
					MousePos.z = 0;

					// Storing the offset relative to HomePosition keeps the piece under the mouse
					// even while home bobs.
					Offset = MousePos - HomePosition;

					float lenY = CheckDroppable();

					if (Input.GetMouseButtonUp(0)) {
						IsGrasped = false;

						if (AllowDrop) {

							// A negative lenY means this piece's bottom sits below the other
							// piece's top. Raising it by -lenY makes it rest on that top; for
							// example, a lenY of -0.3 lifts it by 0.3.
							if( lenY < 0.0f ) {
								transform.position = new Vector3( transform.position.x, transform.position.y-lenY, transform.position.z );
							} 

							CursorMode = false;

							if (Parachute != null ) {
								Destroy(Parachute.gameObject);
								Parachute = null;
							}

							// Zeroing the velocity and waking the body makes physics start from
							// rest. The return skips the position assignment further down, which
							// would otherwise undo the snap just applied.
							GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
							GetComponent<Rigidbody2D>().WakeUp();

							GameCtrl.DropObject( MousePos );
							return;
						}else{
							// A refused drop restores the parachute and the normal scale. With
							// IsGrasped false, Offset then shrinks back toward home.
							Parachute.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1f);
							renderSprite.transform.localScale = new Vector3(0.5625f, 0.5625f, 1);
						}
					}

				} else {
                    Offset = Offset * 0.8f;
					if (Input.GetMouseButtonDown(0)) {
						Vector3 MousePos = MainCameraComponent.ScreenToWorldPoint(Input.mousePosition);
						MousePos.z = 0;
						BoxCollider2D coli = GetComponent<BoxCollider2D>();


						if (textDebug != null) {
							textDebug.text = string.Format("{0}, {1}\n{2}, {3}\n{4}, {5}", transform.position.x, transform.position.y, MousePos.x, MousePos.y , coli.size.x, coli.size.y );
						}

						// Checks the click against the full collider size on each side of the
						// transform position. It therefore accepts clicks up to one whole width or
						// height from the centre.
						if ( (Mathf.Abs(transform.position.x - MousePos.x) < coli.size.x) &&
						     (Mathf.Abs(transform.position.y - MousePos.y) < coli.size.y) ) {

							// Hides the parachute and enlarges the sprite while the piece is held.
							Parachute.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0f);
							renderSprite.transform.localScale = new Vector3(CursorScale, CursorScale, 1);

							IsGrasped = true;
							Offset = MousePos-HomePosition;

							if( CharaSize == 0 ) {
								string[] names = {
									"chara04_CatchS_A",
									"chara04_CatchS_B",
									"chara04_CatchS_C"
								};
								GameCtrl.PlaySound( names[ Random.Range(0,names.Length) ] );
							}
						}
					}
				}
			} else {
				// The intro slide-in. No input is read until the Offset has decayed to nothing.
				Offset = Offset * 0.8f;
				if (Vector3.SqrMagnitude(Offset) < 0.1f) {            
					Offset = Vector3.zero;
					Enable = true;
				}
			}
			transform.position = HomePosition+Offset;

			// Shows the piece half-transparent while it is held over a spot where it cannot be
			// dropped.
			if( IsGrasped && ! AllowDrop ) {
				GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 0.5f);
			}else{
				GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 1);
			}

            if (textDebug != null)
            {
				Rigidbody2D rg = this.GetComponent<Rigidbody2D>();
                textDebug.text = string.Format("{0}, {1}\n{2}, {3}\n{4}, {5}", transform.position.x, transform.position.y, rg.velocity.x, rg.velocity.y , rg.position.x, rg.position.y );
            }
		}
		else
		{
			GetComponent<SpriteRenderer>().color = new Color( 1, 1, 1, 1);
			if( Broken == false ) {
				// The quaternion's w is cos(angle/2), so comparing it with cos(15°) breaks the
				// piece once its tilt passes 30 degrees. For example, a 40° tilt gives w ≈ 0.940,
				// which is below 0.966.
				float a = this.transform.rotation.w;
				float brk = Mathf.Cos(15 * Mathf.Deg2Rad);
				if( a < brk ) {
					SetBreak();
				}
			}
		}

	}

	// ブロック同士が触れた
	void OnCollisionEnter2D(Collision2D collision)
	{

		// Contacts with objects that have no CharaController return early and leave FirstTime set.
		// Only the first contact with another piece is scored.
		if( FirstTime ) {
			BoxCollider2D coli = GetComponent<BoxCollider2D>();

			// 接触した相手
			CharaController coll = collision.gameObject.GetComponent<CharaController>();
			if (coll == null) {
				return;
			}

			FirstTime = false;

			// ブロックの高さ(今置いた箇所)
			float hgt = this.transform.position.y + coli.size.y*0.5f + coli.offset.y;

			// スコア(置く前の高さ取得用)
			float BakPoint = GameController.Score;            
			// スコア(今置いた箇所)を加算
			GameController.Score = hgt;

			// カメラ移動
			if( MainCamera.transform.position.y < hgt ) {
				CameraController CameraCtrl = MainCamera.GetComponent(typeof(CameraController)) as CameraController;
				CameraCtrl.SetTargetPos(hgt);
			}

			// より上に置いていたら
			if( collision.gameObject.transform.position.y < this.transform.position.y ) {

				// 1つ前の恋人と触れていたら?
				if( (coll.Lover00+"(Clone)") == this.name ) {
					coll.EmitEffect02();
				} else if( CharaSize==2 && coll.CharaSize==0 ) {
					coll.EmitEffect00();
				}

				GameCtrl.PlaySound("on01");



				// 今置いたブロックの矩形を取得
				Vector3[] rect0 = this.GetRect();
				// 1つ下のブロックの矩形を取得
				Vector3[] rect1 = coll.GetRect();

				// 下のブロックの幅の半分
				float sum = Mathf.Abs(rect1[0].x - rect1[1].x)*.5f;
				// 今置いたブロックの下辺の中心
				float ctr0 = (rect0[2].x+rect0[3].x)*.5f;
				// 下のブロックの上辺の中心
				float ctr1 = (rect1[0].x + rect1[1].x)*.5f;
				// 中点の座標差
				float dm = Mathf.Abs(ctr1-ctr0);

				// Takes priority when the stored local best lies in [previous score, new score),
				// that is, when this placement just passed it.
				if( GameData.Instance.LocalHiScore > 0 && GameData.Instance.LocalHiScore < GameController.Score && GameData.Instance.LocalHiScore >= BakPoint ) {
					// ネタ処理：自己(端末)ハイスコア更新
					EmitFukidashiHighScore();
					EmitEffect01();
				} else if( dm < sum*0.15f && coll.CharaSize != -1 ) {
					// 揃った
					EmitFukidashiGood( );
					EmitEffect01();
					// Aligned placements raise difficulty by 0.25; every other branch except the
					// high-score one raises it by 1.
					GameCtrl.IncDifficulty(0.25f);
				} else if( dm > sum*0.50 && coll.CharaSize != -1 ) {
					// ずれた
					EmitFukidashiBad( );
					GameCtrl.IncDifficulty(1);
				} else {
					GameCtrl.IncDifficulty(1);

					// In the neutral case, the piece's own PutSEName is played when it is set;
					// otherwise a random clip is chosen by size.
					if( PutSEName == null || PutSEName.Length == 0 ) {
						if( CharaSize==1 ){
							string[] names = {
								"chara03_PutM_A",
								"chara03_PutM_B",
								"chara03_PutM_C"
							};
							GameCtrl.PlaySound( names[ Random.Range(0,names.Length) ] );
						} else {
							string[] names = {
								"chara12_Sexy_A",
								"chara12_Sexy_B",
								"chara12_Sexy_D",
								"chara12_Sexy_G",
								"chara12_Sexy_H",
							};
							GameCtrl.PlaySound( names[ Random.Range(0,names.Length) ] );
						}
					} else {
						GameCtrl.PlaySound( PutSEName );
					}
				}
			}
		}
	}

	/// <summary>
	/// x is the view's half-width minus 1, not offset by the camera's x. y is 2 below the top of
	/// the view, plus a bob of amplitude 0.1. Timer&amp;63 divided by 63 sweeps the phase from 0 to
	/// 2π over 64 frames.
	/// </summary>
	void GetHomePosition() {
		if (MainCameraComponent != null) {
			float a = (Mathf.PI*2) * (Timer&(16*4-1)) / (16*4-1);
			float screenWidth = (MainCameraComponent.orthographicSize*MainCameraComponent.aspect);
			HomePosition = new Vector3(screenWidth-1, MainCameraComponent.transform.position.y + MainCameraComponent.orthographicSize  -2+Mathf.Sin(a)*0.1f, -5);
		}
	}
	/// <summary>
	/// Recomputes home after this frame's movement, so the next Update follows the camera.
	/// </summary>
	void LateUpdate() {
		GetHomePosition();
	}

	/// <summary>
	/// The Broken flag makes repeat calls do nothing. The call swaps in the broken sprite and plays
	/// a fall sound for sizes 0 to 2 only.
	/// </summary>
	public void SetBreak() {
		if( this.Broken == false ) {
			Broken = true;
			renderSprite.sprite = sprBreak;
			switch(CharaSize) {
			case 0:
				this.GameCtrl.PlaySound("chara05_FallS");
				break;
			case 1:
				this.GameCtrl.PlaySound("chara06_FallM");
				break;
			case 2:
				this.GameCtrl.PlaySound("chara07_FallL");
				break;
			}
		}
	}

	// 爆発 reflect_c
	public void EmitEffect01() {

		// This method checks ExistEffect but does not set it. EmitEffect00 and EmitEffect02 set
		// it, which blocks all three of these effects afterwards.
		if( IsBench || ExistEffect ) {
			return;
		}

		BoxCollider2D coli = GetComponent<BoxCollider2D>();

		GameObject effect;
		effect = Instantiate(Resources.Load("Prefab/Effect01")) as GameObject;
		// Two copies go just outside the collider's right and left edges, each 0.25 beyond the
		// edge. The right copy is mirrored with an x scale of -1, and both are parented so they
		// move with the piece.
		effect.transform.position = new Vector3( transform.position.x+(coli.size.x*0.5f+0.25f)+coli.offset.x, transform.position.y, transform.position.z );
		effect.transform.localScale = new Vector3( -1, 1, 1 );
		effect.transform.parent = transform;

		effect = Instantiate(Resources.Load("Prefab/Effect01")) as GameObject;
		effect.transform.position = new Vector3( transform.position.x-(coli.size.x*0.5f+0.25f)+coli.offset.x, transform.position.y, transform.position.z );
		effect.transform.parent = transform;
	}

	// 飛散
	public void EmitEffect02() {

		if( IsBench || ExistEffect ) {
			return;
		}

		BoxCollider2D coli = GetComponent<BoxCollider2D>();

		GameObject effect;
		effect = Instantiate(Resources.Load("Prefab/Effect02")) as GameObject;
		effect.transform.position = new Vector3( transform.position.x+(coli.size.x*0.5f+0.25f)+coli.offset.x, transform.position.y+coli.size.y*.5f, transform.position.z );
		effect.transform.localScale = new Vector3( -1, 1, 1 );
		effect.transform.parent = transform;

		effect = Instantiate(Resources.Load("Prefab/Effect02")) as GameObject;
		effect.transform.position = new Vector3( transform.position.x-(coli.size.x*0.5f+0.25f)+coli.offset.x, transform.position.y+coli.size.y*.5f, transform.position.z );
		effect.transform.parent = transform;

		ExistEffect = true;
	}

	// 静電気
	public void EmitEffect00() {

		if( IsBench || ExistEffect ) {
			return;
		}


		BoxCollider2D coli = GetComponent<BoxCollider2D>();

		GameObject effect;
		effect = Instantiate(Resources.Load("Prefab/Effect00")) as GameObject;
		effect.transform.position = new Vector3( transform.position.x+(coli.size.x*0.5f+0.25f)+coli.offset.x, transform.position.y, transform.position.z );
		effect.transform.localScale = new Vector3( -1, 1, 1 );
		effect.transform.parent = transform;

		effect = Instantiate(Resources.Load("Prefab/Effect00")) as GameObject;
		effect.transform.position = new Vector3( transform.position.x-(coli.size.x*0.5f+0.25f)+coli.offset.x, transform.position.y, transform.position.z );
		effect.transform.parent = transform;

		ExistEffect = true;
	}

	// 打撃つ
	public void EmitEffect03() {

		if( IsBench ) {
			return;
		}

		// Not gated by ExistEffect. It plays one of three hit sounds, places the effects without
		// the collider offset, then plays a random bad line if any indices exist.
		int n = UnityEngine.Random.Range(0,3);
		switch( n ) {
		case 0:
			this.GameCtrl.PlaySound("chara11_Hit_A");
			break;
		case 1:
			this.GameCtrl.PlaySound("chara11_Hit_C");
			break;
		case 2:
			this.GameCtrl.PlaySound("chara11_Hit_F");
			break;
		}

		BoxCollider2D coli = GetComponent<BoxCollider2D>();

		GameObject effect;
		effect = Instantiate(Resources.Load("Prefab/Effect03")) as GameObject;
		effect.transform.position = new Vector3( transform.position.x+(coli.size.x*0.5f+0.25f), transform.position.y, transform.position.z );
		effect.transform.localScale = new Vector3( -1, 1, 1 );
		effect.transform.parent = transform;

		effect = Instantiate(Resources.Load("Prefab/Effect03")) as GameObject;
		effect.transform.position = new Vector3( transform.position.x-(coli.size.x*0.5f+0.25f), transform.position.y, transform.position.z );
		effect.transform.parent = transform;

		if( BadSerifIndices == null || BadSerifIndices.Length == 0 ) {
			return;
		}

		int idx = BadSerifIndices[UnityEngine.Random.Range(0, BadSerifIndices.Length)];

		// The index is zero-padded to two digits; for example, 3 becomes b03.
		string name = string.Format("10jin_{0}_b{1:00}",SoundName,idx);
		GameCtrl.PlaySound(name);
	}

	// 汚い罵声
	public void EmitFukidashiBad() {

		if( IsBench ) {
			return;
		}
	
		if( SoundName.Length == 0 || BadSerifIndices == null || BadSerifIndices.Length == 0 ) {
			return;
		}


		int idx = BadSerifIndices[UnityEngine.Random.Range(0, BadSerifIndices.Length)];

		BoxCollider2D coli = GetComponent<BoxCollider2D>();
		GameObject fukidashi;
		fukidashi = Instantiate(Resources.Load("Prefab/Fukidashi00")) as GameObject;
		// The side comes from the parity of the shared counter: even places the balloon left of
		// the collider, odd places it right. The sprite suffix _l or _r below matches the side.
		if( (FukidashiCount & 1) == 0 ) {
			fukidashi.transform.position = new Vector3( transform.position.x-(coli.size.x*0.5f+0.75f), transform.position.y+(coli.size.y*0.5f), -1  );
		} else {
			fukidashi.transform.position = new Vector3( transform.position.x+(coli.size.x*0.5f+0.75f), transform.position.y+(coli.size.y*0.5f), -1  );
		}
		fukidashi.transform.parent = transform;

		BaloonController bc = fukidashi.GetComponent<BaloonController>();

		// Tallies bad reactions on the GameController static.
		GameController.CntSerifOhNo++;
		string spr_name;
		if( (FukidashiCount & 1) == 0 ) {
			spr_name = string.Format("10jin_balloon_b{0:00}_l",idx);
		} else {
			spr_name = string.Format("10jin_balloon_b{0:00}_r",idx);
		}
		string sound_name = string.Format("10jin_{0}_b{1:00}",SoundName,idx);
		bc.Initialize(spr_name,sound_name);

		FukidashiCount++;
	}

	// 良い歓声
	public void EmitFukidashiGood() {

		if( IsBench ) {
			return;
		}

		if( SoundName.Length == 0 || GoodSerifIndices == null || GoodSerifIndices.Length == 0 ) {
			return;
		}

		// Follows the same pattern as EmitFukidashiBad, but uses GoodSerifIndices, the g sprite
		// and sound names, and the CntSerifYeah tally.
		int idx = GoodSerifIndices[UnityEngine.Random.Range(0, GoodSerifIndices.Length)];

		BoxCollider2D coli = GetComponent<BoxCollider2D>();
		GameObject fukidashi;
		fukidashi = Instantiate(Resources.Load("Prefab/Fukidashi00")) as GameObject;
		if( (FukidashiCount & 1) == 0 ) {
			fukidashi.transform.position = new Vector3( transform.position.x-(coli.size.x*0.5f+0.75f), transform.position.y+(coli.size.y*0.5f), -1  );
		} else {
			fukidashi.transform.position = new Vector3( transform.position.x+(coli.size.x*0.5f+0.75f), transform.position.y+(coli.size.y*0.5f), -1  );
		}
		fukidashi.transform.parent = transform;

		BaloonController bc = fukidashi.GetComponent<BaloonController>();

		GameController.CntSerifYeah++;
		string spr_name;
		if( (FukidashiCount & 1) == 0 ) {
			spr_name = string.Format("10jin_balloon_g{0:00}_l",idx);
		} else {
			spr_name = string.Format("10jin_balloon_g{0:00}_r",idx);
		}
		string sound_name = string.Format("10jin_{0}_g{1:00}",SoundName,idx);
		bc.Initialize(spr_name,sound_name);

		FukidashiCount++;
	}

	// 自己(端末)ハイスコア更新
	public void EmitFukidashiHighScore() {

		if( IsBench ) {
			return;
		}

		// Shares the gating of EmitFukidashiBad. The balloon uses a fixed sprite and passes no
		// sound name.
		if( SoundName.Length == 0 || BadSerifIndices == null || BadSerifIndices.Length == 0 ) {
			return;
		}


		int idx = BadSerifIndices[UnityEngine.Random.Range(0, BadSerifIndices.Length)];

		BoxCollider2D coli = GetComponent<BoxCollider2D>();
		GameObject fukidashi;
		fukidashi = Instantiate(Resources.Load("Prefab/Fukidashi00")) as GameObject;
		if( (FukidashiCount & 1) == 0 ) {
			fukidashi.transform.position = new Vector3( transform.position.x-(coli.size.x*0.5f+0.75f), transform.position.y+(coli.size.y*0.5f), -1  );
		} else {
			fukidashi.transform.position = new Vector3( transform.position.x+(coli.size.x*0.5f+0.75f), transform.position.y+(coli.size.y*0.5f), -1  );
		}
		fukidashi.transform.parent = transform;

		BaloonController bc = fukidashi.GetComponent<BaloonController>();

		GameController.CntSerifOMG++;
		string spr_name;
		if( (FukidashiCount & 1) == 0 ) {
			spr_name = "balloon06";
		}else{
			spr_name = "balloon06_2";
		}
		bc.Initialize(spr_name,null);

		FukidashiCount++;
	}
}
