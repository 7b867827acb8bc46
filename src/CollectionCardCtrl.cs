/*
 * Shows one collection card as an overlay opened from the grid. Start reads the static Index and
 * Offset, fills the texts and images, and places the picture over its grid cell. Update then runs
 * a 30-frame open or close animation, and SetAnime moves, spins, resizes and fades the picture by
 * the AnimeTimer ratio. Owned cards swap from thumbnail to full picture mid-spin, can open a full
 * view panel, and can be shared through SocialConnector. Sharing writes a PNG that the close
 * animation deletes before the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class CollectionCardCtrl : MonoBehaviour
{
	/// <summary>
	/// 1-based card number written by CollectionCell.Select before the scene loads. Start, Update,
	/// SetAnime and the share coroutine all read it, so it must not change while a card is open.
	/// </summary>
	public static int Index;
	/// <summary>
	/// Vertical shift added to every grid-position formula here. CollectionCell.Select computes it
	/// from the cell's parent panel.
	/// </summary>
	public static float Offset = 0f;
	public RawImage imgMainRaw;
	public Text textTitle;
	public Text textMissionTitle;
	public Text textMission;
	public Text textCollectionTitle;
	public Text textCollection;
	public GameObject panelFade;
	public GameObject panelMask;
	/// <summary>
	/// Set after the first share, so further shares from the same open card don't add to the tweet
	/// count or the bonus again.
	/// </summary>
	bool CardPosted = false;

	// VIEW
	public GameObject panelViewV;
	public RawImage imgViewV;
	public GameObject panelViewH;
	public RawImage imgViewH;
	
	public Button btnSNS;

	string Message_ja = "10神TOWERで、{0}ゲット！ {1} ";

	/// <summary>
	/// Counts up to 30 while opening and back down to 0 while closing. Divided by 30, it is the
	/// ratio passed to SetAnime.
	/// </summary>
	int AnimeTimer;
	bool ReqClose;
	Texture2D imgTexture;
	Sprite sprThumb;
	TextAsset srcData;
	bool HorizontalImage = false;
	RectTransform rtImage;
	/// <summary>
	/// Image sides divided by the longer side, so the longer one is 1. Locked cards use 1 and 1,
	/// which gives a square end size.
	/// </summary>
	float WidthR, HeightR;

	// Use this for initialization
	void Start ()
	{
		AnimeTimer = 0;
		ReqClose = false;
		CardPosted = false;

		if( GameData.Instance.HasCard[Index] )
		{
			btnSNS.gameObject.SetActive( true );
			textTitle.text = string.Format( "No.{0:00} {1}", Index, Resources.Load<TextAsset>( string.Format( "Texts/lib{0:000}_name_ja", Index ) ).text );

			sprThumb = Resources.Load< Sprite >( string.Format( "Textures/Collection/button_thumb{0:00}", Index ) );
			imgMainRaw.texture = sprThumb.texture;

			string path = string.Format("Textures/Collection/collection_image{0:00}", Index);
			srcData = Resources.Load(path, typeof(TextAsset)) as TextAsset;
			// LoadImage replaces the 1024 size with the decoded picture's own size, so the width
			// and height read below belong to the picture.
			imgTexture = new Texture2D( 1024, 1024, TextureFormat.RGBA32, false );
			imgTexture.LoadImage(srcData.bytes);
			imgTexture.wrapMode = TextureWrapMode.Clamp;

			// A picture 800 wide and 600 high gives WidthR 1 and HeightR 0.75.
			float longSide = Mathf.Max( imgTexture.width, imgTexture.height );
			WidthR = imgTexture.width / longSide;
			HeightR = imgTexture.height / longSide;

			Vector2 sizeR = GetComponent<RectTransform>().sizeDelta;

			// Wider than tall: the horizontal panel fits the picture width against this object's
			// height and the picture height against its width. With a 1080x1920 object and an
			// 800x600 picture, rx is 2.4 and ry is 1.8, so the view becomes 1440x1080.
			if( HeightR < 1 )
			{
				HorizontalImage = true;
				imgViewH.texture = imgTexture;

			    float rx = sizeR.y / imgTexture.width;
			    float ry = sizeR.x / imgTexture.height;

				float fitScale = Mathf.Min( rx, ry );

				imgViewH.rectTransform.sizeDelta = new Vector2(
					imgTexture.width * fitScale, imgTexture.height * fitScale );

			}else
			{
				imgViewV.texture = imgTexture;

				// Square or taller pictures fit on matching axes: a 600x800 picture in 1080x1920
				// gives rx 1.8 and ry 2.4, so the size is 1080x1440.
				float rx = sizeR.x / imgTexture.width;
				float ry = sizeR.y / imgTexture.height;

				float fitScale = Mathf.Min( rx, ry );

				imgViewV.rectTransform.sizeDelta = new Vector2(
					imgTexture.width * fitScale, imgTexture.height * fitScale );

				HorizontalImage = false;
			}
		} else
		{
			// Locked card: no share button, a number-only title and the placeholder picture. Its
			// mission and description texts are still loaded below.
			btnSNS.gameObject.SetActive( false );
			textTitle.text = string.Format( "No.{0:00}", Index );

			imgMainRaw.texture = Resources.Load< Sprite >( "Textures/Collection/collection_pic01" ).texture;

			WidthR = 1;
			HeightR = 1;
		
		}

		rtImage = imgMainRaw.GetComponent( typeof( RectTransform ) ) as RectTransform;


		// Same formula as the start point in SetAnime. Column (Index-1)%3 gives x -365, 0 or 365,
		// and each row of three moves 365 down from 635, so Index 5 lands at x 0, y 270 plus
		// Offset.
		imgMainRaw.transform.localPosition = new Vector3(
			-365 + ((Index - 1) % 3) * 365,
			635 - ((Index - 1) / 3) * 365 + Offset,
			0 );


		rtImage.sizeDelta = new Vector2( 350f, 350f );


		// The mask follows the picture's cell, 2.5 lower.
		panelMask.transform.localPosition = new Vector3(
			-365 + ((Index - 1) % 3) * 365,
			635 - ((Index - 1) / 3) * 365 + Offset - 2.5f,
			0 );

		textMission.text = Resources.Load<TextAsset>( string.Format( "Texts/lib{0:000}_mission_ja", Index ) ).text;
		textCollection.text = Resources.Load<TextAsset>( string.Format( "Texts/lib{0:000}_desc_ja", Index ) ).text;

		// These stay hidden until the open animation reaches frame 30.
		textMissionTitle.gameObject.SetActive( false );
		textMission.gameObject.SetActive( false );
		textCollectionTitle.gameObject.SetActive( false );
		textCollection.gameObject.SetActive( false );

		panelViewV.SetActive( false );
		panelViewH.SetActive(false );


		// Opening a card clears its new mark and saves at once, so the grid cell's new label turns
		// off on that cell's next Update.
		if( GameData.Instance.IsNewCard[Index] )
		{
			GameData.Instance.IsNewCard[Index] = false;
			GameData.Instance.SaveData();
		
		}

	}
	
	// Update is called once per frame
	void Update ()
	{
		// Closing counts down from wherever opening reached, so a close requested mid-open
		// reverses from that frame.
		if( ReqClose )
		{
			// CLOSING

			if( AnimeTimer > 0 ) {
				AnimeTimer--;

				float ratio = AnimeTimer / 30f;

				SetAnime( ratio );

				// Frame 7 on the way down mirrors frame 23 on the way up, putting the thumbnail
				// back during the spin.
				if( AnimeTimer == 7 && GameData.Instance.HasCard[Index] ){

					// 画像切替
					imgMainRaw.texture = sprThumb.texture;

				}


				// Removes the PNG the share coroutine may have written, then destroys the card.
				if( AnimeTimer == 0 ){
					string path = Application.persistentDataPath + "/thumb" + Index +  ".png";

					if( File.Exists( path ) ){
						File.Delete( path );
					}

					Destroy( this.gameObject );
				}
			}

		} else
		{
			// OPENING

			if( AnimeTimer < 30 ) {
				AnimeTimer++;

				if( AnimeTimer == 23 && GameData.Instance.HasCard[Index] ){

					// 画像切替
					imgMainRaw.texture = imgTexture;

				}


				// Mission text shows for every card; collection text shows only for owned ones.
				if( AnimeTimer == 30 ){
					textMissionTitle.gameObject.SetActive( true );
					textMission.gameObject.SetActive( true );

					if( GameData.Instance.HasCard[Index] ){
						textCollectionTitle.gameObject.SetActive( true );
						textCollection.gameObject.SetActive( true );
					}
				}


				float ratio = AnimeTimer / 30f;

				SetAnime( ratio );
			}
		}
	}

	void OnDestroy( )
	{	
		// free memories

		Destroy( imgTexture );
	}


	/// <summary>
	/// Sets the whole animation from ratio alone. At 0 the picture sits on its grid cell at 350
	/// square with a clear fade. At 1 it sits at 0,360, 880 on its long side, with the fade black
	/// at full alpha, having made one full turn about Y. For HeightR 0.75 the end size is 880x660.
	/// </summary>
	void SetAnime( float ratio )
	{
		Image img = panelFade.GetComponent< Image >();
		img.color = new Color( 0f, 0f, 0f, ratio );


		Vector3 startP = new Vector3(
			-365 + ((Index - 1) % 3) * 365,
			635 - ((Index - 1) / 3) * 365 + Offset,
			0.0f
			);

		Vector3 endP = new Vector3(
			0f,
			360f,
			0.0f
			);


		Vector2 startSize = new Vector2( 350f, 350f );

		Vector2 endSize = new Vector2( 880f * WidthR, 880f * HeightR );


		// Linear blend between the grid cell and the centre point.
		imgMainRaw.transform.localPosition = startP * ( 1.0f -ratio ) + endP * ( ratio );

		imgMainRaw.transform.localRotation = Quaternion.AngleAxis( ( 360.0f * ratio ), new Vector3(0.0f,1.0f,0.0f));

		rtImage.sizeDelta = startSize * ( 1.0f -ratio ) + endSize * ( ratio );


	}

	public void View()
	{
		// Only owned cards open a full view, using the panel that matches the orientation chosen
		// in Start.
		if( GameData.Instance.HasCard[Index] ){

			if( HorizontalImage ){
				panelViewH.SetActive( true );
			} else {
				panelViewV.SetActive( true );
			}
		}
	}

	public void CloseView()
	{
		panelViewH.SetActive( false );
		panelViewV.SetActive( false );
	}

	/// <summary>
	/// Sets the close flag for Update and hides the texts at once, so they don't show during the
	/// reverse animation.
	/// </summary>
	public void Close()
	{
		ParentCtrl.PlayTapSound();
		ReqClose = true;

		textMissionTitle.gameObject.SetActive( false );
		textMission.gameObject.SetActive( false );
		textCollectionTitle.gameObject.SetActive( false );
		textCollection.gameObject.SetActive( false );

	}

	/// <summary>
	/// Saves the thumbnail as a PNG in persistent storage, then shares the message with the card
	/// name, the link and the image path. The first share from this open card also adds to the
	/// tweet count and grants the daily bonus when today has none yet.
	/// </summary>
	IEnumerator SNSGetCardPost( )
	{
		// 画像をストレージに保存
		string path = Application.persistentDataPath + "/thumb" + Index +  ".png";

		Sprite spr = Resources.Load< Sprite >( string.Format( "Textures/Collection/button_thumb{0:00}", Index ) );

		byte[] bin = spr.texture.EncodeToPNG();
		FileStream file = File.Open( path, FileMode.Create );
		BinaryWriter bw = new BinaryWriter( file );
		bw.Write( bin );
		bw.Close();

		// Waits a frame at a time until the written file is found.
		while( File.Exists( path ) == false ){
			yield return null;
		}


		
		// ツイート実行
		string mes = string.Format( Message_ja, Resources.Load<TextAsset>( string.Format( "Texts/lib{0:000}_name_ja", Index ) ).text, "#10jintower" );
		string url = "http://tower-game.example/tower.html";
		
		Debug.Log(mes + url);
		SocialConnector.Share( mes, url, path );


		if( CardPosted == false ) {
			// ツイートカウントを増やす
			GameData.Instance.CntTweetGetCard ++;
			
			int daynum = GameData.GetTodayNumber();
			// 初回投稿
			if( GameData.Instance.LastBonusDay < daynum ){
				GameData.Instance.HasBonus = 1;
				GameData.Instance.LastBonusDay = daynum;
			}
			
			GameData.Instance.SaveData();

			CardPosted = true;
		}
		
	}
	public void Sns()
	{
		// Ignored once closing has begun, so no share starts while the card is going away.
		if( ReqClose ) return;

		ParentCtrl.PlayTapSound();
		StartCoroutine( "SNSGetCardPost" );

	}
}
