/*
 * Enemy that flies in from a random side at an angle, flapping between two sprites. When it
 * touches a CharaController it pushes it along its own heading, backs off, lunges, then resumes
 * its path. Once NumAttack is spent, the next hit removes it. A tap near it kills it with a
 * spinning fall, and it is also removed when it leaves the screen sides or drops below the camera
 * controller's bottom height.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
	Camera MainCamera;
	CameraController MainCameraCtrl;

	SpriteRenderer rndrSprite;
	Sprite sprImage00;
	Sprite sprImage01;
	Sprite sprImageDeath;

	public string nameSprite00;
	public string nameSprite01;
	public string nameSpriteDeath;

	/// <summary>
	/// Size of the push applied along this enemy's heading.
	/// </summary>
	public float Power;
	public float BaseSpeed;
	/// <summary>
	/// Hits it survives. Each hit spends one, and the hit after reaching 0 destroys it, so a value
	/// of 2 allows three hits.
	/// </summary>
	public int NumAttack;

	/// <summary>
	/// Degrees of slope for the flight path and the sprite tilt.
	/// </summary>
	public float Angle;
	int Counter;

	int DeathTimer;
	GameController GameCtrl;
	Vector3 Speed;

	int KnockBackTimer;
	int AttackTimer;

	// Use this for initialization
	void Start ()
	{
		GameObject go; 
		
		go = GameObject.Find("GameMainCamera");
		MainCamera = go.GetComponent<Camera>();
		
		MainCameraCtrl = MainCamera.GetComponent< CameraController >();
		
		rndrSprite = this.GetComponent< SpriteRenderer>();

		go = GameObject.Find("GameController");
		GameCtrl = go.GetComponent<GameController>();

		sprImage00 = GetSprite( nameSprite00 );
		sprImage01 = GetSprite( nameSprite01 );
		sprImageDeath = GetSprite( nameSpriteDeath );

		rndrSprite.sprite = sprImage00;

		Counter = 0;

		// Half the visible width in world units.
		float rh = MainCamera.orthographicSize * MainCamera.aspect;

		float yRange;
		float yPos;
		Quaternion q;

		Vector3 screenPos = MainCamera.transform.position;
		// Spawn height is up to 2 below the camera, raised by sin(Angle) times half the width.
		// With Angle 30 and a half width of 3, that raise is 1.5.
		yRange = screenPos.y - Random.Range( 0f, 2f );
		yPos = yRange + Mathf.Sin( Angle * Mathf.PI / 180f ) * Mathf.Abs( rh ); 

		// Random.Range(0,2) returns 0 or 1. 0 spawns just past the right edge moving left with x
		// scale -1; 1 spawns past the left edge moving right.
		if( Random.Range( 0, 2 ) == 0 ){

			this.transform.position = new Vector3( rh + 1f, yPos, 0f );
			Speed = new Vector2( -Random.Range( 0.8f, 1.2f ) * BaseSpeed, 0 );
			// Vertical speed is sin(Angle) times the horizontal speed, negative for positive
			// Angle.
			Speed.y = - Mathf.Sin( Angle * Mathf.PI / 180f ) * Mathf.Abs( Speed.x );
			this.GetComponent<Rigidbody2D>().velocity = Speed; 
			this.transform.localScale = new Vector3(-1f, 1f, 1f );

		} else {
			this.transform.position = new Vector3( -rh - 1f, yPos, 0f );
			Speed = new Vector2( Random.Range( 0.8f, 1.2f ) * BaseSpeed, 0 );
			Speed.y = -Mathf.Sin( Angle * Mathf.PI / 180f ) * Mathf.Abs( Speed.x );
			this.GetComponent<Rigidbody2D>().velocity = Speed;
			this.transform.localScale = new Vector3(1f, 1f, 1f );

		}

		// The axis sign follows the facing, so the tilt mirrors when the enemy faces the other
		// way.
		q = Quaternion.AngleAxis( Angle, new Vector3(0, 0,-this.transform.localScale.x));
		this.transform.localRotation = q;

		KnockBackTimer = 0;
		DeathTimer = 0;

		if( GameData.Instance.EnableSound != 0 ) {
			this.GetComponent<AudioSource>().Play();
		}
	}

	Sprite GetSprite( string name )
	{
		Sprite[] sprites = Resources.LoadAll< Sprite >("Textures/10jin_enemy");
	
		foreach( Sprite spr in sprites ) {
			if( spr.name == name )
			{
				return spr;
			}
		}

		return null;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float rh = MainCamera.orthographicSize * MainCamera.aspect;

		// These limits match the spawn points. The comparisons are strict, so a new enemy at
		// exactly rh+1 is not removed.
		if( MainCameraCtrl.GetBottomHeight() - 0.6f > this.transform.position.y
		   || this.transform.position.x < ( -rh - 1f )
		   || this.transform.position.x > ( rh + 1f )
		   ) 
		{
			Destroy (this.gameObject);
			return;
		}


		// While dying, only the countdown runs: no flapping, knockback or taps.
		if( DeathTimer > 0 ) {
			DeathTimer--;
			if( DeathTimer == 0 ){

				Destroy (this.gameObject);
			}
		} else {
			Counter ++;
			
			// Flaps every 16 frames. Bit 4 alternates the sprites, so each one shows for 16
			// frames.
			if( (Counter & 0x0f ) == 0 ){
				
				if( (Counter & 0x10 ) == 0 ){
					rndrSprite.sprite = sprImage00;
				} else {	
					rndrSprite.sprite = sprImage01;
				}
			}
			
			
			// After a hit the enemy slows by 0.9 each frame for 60 frames. It then dashes at speed
			// 2 toward its facing for 20 frames, and finally gets its original Speed back.
			if( KnockBackTimer > 0 ) {
				KnockBackTimer --;
				if( KnockBackTimer == 0  ){
					AttackTimer = 20;
					this.GetComponent< Rigidbody2D>().velocity = new Vector3( this.transform.localScale.x * 2, 0, 0 );
				} else {
					Vector3 v = this.GetComponent< Rigidbody2D>().velocity;
					v *= 0.9f;
				
					this.GetComponent< Rigidbody2D>().velocity = v;
				}
			} else if( AttackTimer > 0 ) {
				AttackTimer --;
				if( AttackTimer == 0 ){
					this.GetComponent< Rigidbody2D>().velocity = Speed;
				}
			}
			
			
			// Any click this frame within 1 unit on both axes counts as a tap on this enemy.
			if( Input.GetMouseButtonDown(0)) {
				
				Vector3 touchPos;
				
				touchPos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
				touchPos.z = 0.0f;
				
				if( Mathf.Abs( this.transform.position.x - touchPos.x ) < 1 
				   && Mathf.Abs( this.transform.position.y - touchPos.y ) < 1 ){
					
					this.gameObject.GetComponent<AudioSource>().Stop();
					
					GameCtrl.PlaySound( "enemy07" );

					rndrSprite.sprite = sprImageDeath;
					
					// The collider is turned off so the falling body can no longer attack.
					this.gameObject.GetComponent<Collider2D>().enabled = false;
					
					// It falls back opposite its facing with a small upward push. The spin sign is
					// opposite to force x, at 800 to 1199 degrees per second because the int range
					// excludes its maximum.
					Vector2 force = new Vector2(-this.transform.localScale.x, 0);
					force.y += Random.Range(0.5f, 0.75f);
					this.gameObject.GetComponent<Rigidbody2D>().velocity = force;
					
					this.gameObject.GetComponent<Rigidbody2D>().freezeRotation = false;
					
					if( force.x > 0 ){
						this.gameObject.GetComponent<Rigidbody2D>().angularVelocity = -Random.Range( 800, 1200 );
					} else {
						this.gameObject.GetComponent<Rigidbody2D>().angularVelocity = Random.Range( 800, 1200 );
					}
					
					
					DeathTimer = 60;
					GameController.CntBeatEnemy++;
				}
			}
		}
	}
	
	/// <summary>
	/// Pushes the character along this enemy's normalized velocity times Power. It then either
	/// spends one NumAttack and recoils against its facing for 60 frames, or destroys itself.
	/// </summary>
	void Attack(CharaController chara, Rigidbody2D body)
	{
		// ダメージをCharaControllerに通知
		chara.EmitEffect03();
		
		Vector2 force = GetComponent<Rigidbody2D>().velocity;
		force.Normalize();
		force *= Power;
		
		body.AddForce(force);
		
		if( NumAttack > 0 )
		{
			NumAttack --;
			
			GetComponent<Rigidbody2D>().velocity = new Vector3( -this.transform.localScale.x, 0, 0 );
			KnockBackTimer = 60;


		} else {
		
			this.gameObject.GetComponent<AudioSource>().Stop();
			Destroy (this.gameObject);
		}
	}
	
	/// <summary>
	/// Solid contacts and trigger contacts both lead to Attack. Objects without a CharaController
	/// are ignored.
	/// </summary>
	void OnCollisionEnter2D(Collision2D collision)
	{
		CharaController chara =
			collision.gameObject.GetComponent<CharaController>();
		
		if (chara == null)
			return;
		
		Attack (chara, collision.gameObject.GetComponent<Rigidbody2D>());
	}
	
	void OnTriggerEnter2D(Collider2D collider)
	{
		CharaController chara =
			collider.gameObject.GetComponent<CharaController>();
		
		if (chara == null)
			return;
		
		Attack (chara, collider.gameObject.GetComponent<Rigidbody2D>());
	}
	
}
