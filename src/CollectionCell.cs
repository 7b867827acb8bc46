/*
 * One cell of the collection grid. Initialize picks a thumbnail, placeholder or coming-soon image
 * from the cell number and ownership, and Update keeps the new label in step with GameData. Select
 * opens the card overlay after handing over the cell's number and position.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionCell : MonoBehaviour
{
	/// <summary>
	/// Cells numbered above this show coming soon and have no select button.
	/// </summary>
	const int IndexMax = 55;
	public int Index;
	public Image imgThumb;
	public Text textIndex;
	public Text textNew;
	public Button btnSelect;
	public static bool Enable = false;

	// Use this for initialization
	void Start ()
	{
	}
	// Update is called once per frame
	void Update ()
	{
		if( GameData.Instance.IsNewCard[Index] ){
			textNew.gameObject.SetActive( true );
		} else {
			textNew.gameObject.SetActive( false );
		}
	}

	public void Initialize( int idx )
	{
		Index = idx;

		if( Index <= IndexMax )
		{
			// Owned and locked cards both stay selectable; only the image differs.
			if( GameData.Instance.HasCard[idx] )
			{
				imgThumb.sprite = Resources.Load< Sprite >( string.Format( "Textures/Collection/button_thumb{0:00}", Index ) );
				btnSelect.gameObject.SetActive( true );

			} else
			{
				imgThumb.sprite = Resources.Load< Sprite >( "Textures/Collection/collection_pic01" );
				btnSelect.gameObject.SetActive( true );
			}
		} else {
			imgThumb.sprite = Resources.Load< Sprite >( "Textures/Collection/button_comingsoon01" );
			btnSelect.gameObject.SetActive( false );
		}

		textIndex.text = idx.ToString();
	}

	public void Select()
	{
		// CollectionCtrl sets Enable once every cell has been built.
		if( Enable == false ) {
			return;
		}

		ParentCtrl.PlayTapSound();

		CollectionCardCtrl.Index = Index;

		// Offset equals the parent's y minus 885, so a parent at 1285 gives 400 and shifts the
		// card's starting rows up by 400.
		CollectionCardCtrl.Offset = -( 885f - this.transform.parent.localPosition.y );
		Application.LoadLevelAdditive("Scene07CollectionSub");
	}


}
