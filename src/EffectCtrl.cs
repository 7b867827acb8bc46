/*
 * Two-frame sprite effect that flips between the sprites named nameSprite plus _1 and _2. It
 * destroys itself when Life runs out or when it falls below the camera's view.
 */
using UnityEngine;

public class EffectCtrl : MonoBehaviour
{
	GameObject MainCamera;
	Camera MainCameraComponent;

	public string nameSprite;
	public float Life;

	SpriteRenderer rndrSprite;
	Sprite sprImage00;
	Sprite sprImage01;

	int Counter;

	// Use this for initialization
	void Start ()
	{
		MainCamera = GameObject.Find("GameMainCamera" );
		MainCameraComponent = MainCamera.GetComponent< Camera >();

		rndrSprite = this.GetComponent< SpriteRenderer >();

		sprImage00 = GetSprite( nameSprite + "_1" );
		sprImage01 = GetSprite( nameSprite + "_2" );

	}

	Sprite GetSprite( string name )
	{
		// Loads every effect sprite on each call and returns the first one whose name matches, or
		// null if none does.
		Sprite[] sprites = Resources.LoadAll< Sprite >("Textures/effect");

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
		Counter ++;
		// Changes frame every 8 frames. Bit 3 alternates, so each sprite stays for 8 frames.
		if( (Counter & 0x07 ) == 0 ){
			if( (Counter & 0x08 ) == 0 ){
				rndrSprite.sprite = sprImage00;
			} else {	
				rndrSprite.sprite = sprImage01;
			}
		}

		// A Life of 0 or less at start never times out, so that effect ends only off screen.
		if( Life > 0 )
		{
			Life -= Time.deltaTime;

			if( Life <= 0f )
			{
				Destroy( this.gameObject );
				return;
			}

		}


		float yScreenOff;

		Vector3 screenPos = MainCameraComponent.transform.position;
		// The limit is the camera y minus 3.2/aspect minus 1. At aspect 0.5625 that is about 6.7
		// below the camera.
		yScreenOff = screenPos.y - 3.2f / MainCameraComponent.aspect - 1f;

		if( this.transform.position.y < yScreenOff ){
			Destroy( this.gameObject );
		}



	}
}
