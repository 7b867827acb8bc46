/*
 * Collection screen. Start counts the visit, places the panel one screen height below its
 * position, and builds one cell per card in a three-column grid at zero scale. Update slides the
 * panel up over 10 frames, then pops the cells in one after another. After Close it slides the
 * panel back down, sets ResultCtrl.CheckCards and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectionCtrl : MonoBehaviour
{

	const int TransitionTime = 10;
	int StartTimer = 0,EndTimer = 0;
	float DefaultX, DefaultY;
	float DefaultWidth, DefaultHeight;
	public GameObject objCell;
	public GameObject panelContents;

	int AnimeTimer;
	List<GameObject> listCells;
	// Use this for initialization
	void Start ()
	{
		QualitySettings.vSyncCount = 2 ;

		GameData.Instance.CntCollection ++;
		GameData.Instance.SaveData();

		StartTimer = TransitionTime;
		EndTimer = 0;

		Vector3 scaleV = this.transform.localScale;
		
		// Screen height times this object's scale, used as the slide distance.
		DefaultWidth = 1080f * scaleV.x;
		DefaultHeight = 1920f * scaleV.y;
		DefaultX = this.transform.position.x;
		DefaultY = this.transform.position.y;
		
		this.transform.position = new Vector3( DefaultX, DefaultY - DefaultHeight, 0 );

		listCells = new List<GameObject>();


		AnimeTimer = 0;
		// Cells are numbered from 1. Cell i sits in column i%3 and row i/3, 365 apart.
		for( int i = 0; i < GameData.NumCards; i++ ){
			GameObject goCell = Instantiate( objCell );
			goCell.transform.parent = panelContents.transform;
			goCell.transform.localScale = new Vector3( 0, 0, 0 );
			goCell.transform.localPosition = new Vector3(
				-365 + ( i % 3 ) * 365,
				-180 - ( i / 3 ) * 365, 
				0 );

			CollectionCell cell = goCell.GetComponent< CollectionCell >();
			cell.Initialize( i + 1 );

			listCells.Add( goCell );
		}

		CollectionCell.Enable = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( StartTimer > 0 ) {
			StartTimer --;
			
			// StartTimer going from 10 to 0 gives ratio 1 to 0, moving the panel from one height
			// below up to its default position.
			float ratio = (float)StartTimer / TransitionTime;
			this.transform.position = new Vector3( DefaultX, DefaultY - DefaultHeight * ratio , 0 );
			
			
		} else if( EndTimer > 0 ) {
			// The slide-in branch runs first, so a Close during slide-in waits until it finishes.
			// Pop-in scaling stops while sliding out.
			EndTimer --;
			
			float ratio = (float)EndTimer / TransitionTime;
			this.transform.position = new Vector3( DefaultX, DefaultY - DefaultHeight * ( 1.0f - ratio ) , 0 );

			if( EndTimer == 0 ){
				ResultCtrl.CheckCards = true;

				Destroy( this.gameObject );
			}
		}
		else
		{
			AnimeTimer ++;
			for( int i = 0; i < listCells.Count; i++ ){
				// Cell i starts growing at frame 3i and reaches full size 10 frames later. Cell 4
				// is at 0 on frame 12, 0.5 on frame 17 and 1 on frame 22.
				float ratio = Mathf.Min( Mathf.Max( ( AnimeTimer  - i * 3 ) / 10f, 0 ), 1.0f );

				GameObject go = listCells[i];
				go.transform.localScale = new Vector3( ratio, ratio, ratio );
			}
		}

	}

	public void Close()
	{
		EndTimer = TransitionTime;
	}

	public void ShowCard()
	{
		ParentCtrl.PlayTapSound();

		Application.LoadLevelAdditive("Scene07CollectionSub");
		
	}
}
