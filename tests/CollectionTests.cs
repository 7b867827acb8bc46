/*
 * Tests the card collection screen and the card detail screen by driving the game through Run
 * scripts and then checking scene objects and GameData. Each test first sets card flags on
 * GameData.Instance, then runs commands such as "frames N" and "press Target" in order, waiting
 * enough frames for each slide to finish before the next press. Find and FindObjectsOfType read
 * the resulting controllers and cells. Run returns the printed text, which is searched for output
 * such as the share message.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CollectionTests : GameTest
{
	/// <summary>
	/// The tests index this array by position, so they rely on the cells coming back in card order.
	/// </summary>
	CollectionCell[] Cells => UnityEngine.Object.FindObjectsOfType(typeof(CollectionCell)).Cast<CollectionCell>().ToArray();

	/// <summary>
	/// Per the tests, the argument is the card number as used by HasCard, so OpenCard(3) opens the
	/// card titled No.03; the 31 frames let the card screen finish sliding in.
	/// </summary>
	string OpenCard(int index) => Run("frames 2", "press MenuCtrl.GotoCollection", "frames 12", $"press {index} CollectionCell.Select", "frames 31");

	[Fact]
	public void CollectionSlidesUpWithSixtyCellsAndSlidesDown()
	{
		// Owning card 1 gives cell 0 its thumbnail and makes CntCollection 1; marking card 2 as
		// new shows the New label on cell 1.
		GameData.Instance.HasCard[1] = true;
		GameData.Instance.IsNewCard[2] = true;
		Run("frames 2", "press MenuCtrl.GotoCollection", "frames 5");
		CollectionCtrl collection = Find<CollectionCtrl>();
		// After 5 frames the screen is still below its resting place, and after 30 more it rests
		// at y = 0.
		Assert.True(collection.transform.position.y < 0f);
		Run("frames 30");
		Assert.Equal(0f, collection.transform.position.y);
		CollectionCell[] cells = Cells;
		Assert.Equal(60, cells.Length);
		// Cell 0 has reached full scale while cell 59 is still at zero.
		Assert.Equal(1f, cells[0].transform.localScale.x);
		Assert.Equal(0f, cells[59].transform.localScale.x);
		Assert.Equal("button_thumb01", cells[0].imgThumb.sprite.name);
		Assert.Equal("collection_pic01", cells[1].imgThumb.sprite.name);
		// Cells from 55 on show the coming-soon image and hide their select button, so 54 is the
		// last one that can be picked.
		Assert.Equal("button_comingsoon01", cells[55].imgThumb.sprite.name);
		Assert.True(cells[54].btnSelect.gameObject.activeSelf);
		Assert.False(cells[55].btnSelect.gameObject.activeSelf);
		Assert.False(cells[0].textNew.gameObject.activeSelf);
		Assert.True(cells[1].textNew.gameObject.activeSelf);
		Assert.Equal(1, GameData.Instance.CntCollection);
		Run("press CollectionCtrl.Close", "frames 11");
		Assert.Null(Find<CollectionCtrl>());
	}

	[Fact]
	public void OwnedCardShowsNameMissionDescriptionAndItsViewer()
	{
		GameData.Instance.HasCard[1] = GameData.Instance.HasCard[4] = true;
		GameData.Instance.IsNewCard[1] = true;
		OpenCard(1);
		CollectionCardCtrl card = Find<CollectionCardCtrl>();
		Assert.Equal("No.01 Card 001", card.textTitle.text);
		Assert.Equal((0f, 360f, 880f, 440f), (card.imgMainRaw.transform.localPosition.x, card.imgMainRaw.transform.localPosition.y, card.imgMainRaw.rectTransform.sizeDelta.x, card.imgMainRaw.rectTransform.sizeDelta.y));
		Assert.Equal("Mission of card 001", card.textMission.text);
		Assert.True(card.textCollection.gameObject.activeSelf);
		Assert.Equal("Description of card 001", card.textCollection.text);
		Assert.Equal(8, card.imgMainRaw.texture.width);
		// Opening a card clears its new flag.
		Assert.False(GameData.Instance.IsNewCard[1]);
		Run("press CollectionCardCtrl.View");
		Assert.True(card.panelViewH.activeSelf);
		Assert.False(card.panelViewV.activeSelf);
		// Closing and opening card 4 leaves exactly one card controller, and it is a new instance;
		// card 4 opens the vertical viewer, where card 1 opened the horizontal one.
		Run("press CollectionCardCtrl.Close", "frames 31", "press 4 CollectionCell.Select", "frames 31", "press CollectionCardCtrl.View");
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(CollectionCardCtrl)));
		Assert.NotSame(card, Find<CollectionCardCtrl>());
		card = Find<CollectionCardCtrl>();
		Assert.Equal("No.04 Card 004", card.textTitle.text);
		Assert.True(card.panelViewV.activeSelf);
		Assert.Equal(960f, card.imgViewV.rectTransform.sizeDelta.x);
	}

	[Fact]
	public void LockedCardShowsNumberAndMissionOnly()
	{
		OpenCard(2);
		CollectionCardCtrl card = Find<CollectionCardCtrl>();
		Assert.Equal("No.02", card.textTitle.text);
		Assert.True(card.textMission.gameObject.activeSelf);
		Assert.False(card.textCollection.gameObject.activeSelf);
		Assert.False(card.btnSNS.gameObject.activeSelf);
		Run("press CollectionCardCtrl.View");
		// Viewing a card that is not owned opens neither viewer panel.
		Assert.False(card.panelViewH.activeSelf || card.panelViewV.activeSelf);
	}

	[Fact]
	public void ShareWritesThumbnailCountsOnceAndGivesTheDaysBonus()
	{
		GameData.Instance.HasCard[3] = true;
		OpenCard(3);
		string printed = Run("press CollectionCardCtrl.Sns");
		string path = Application.persistentDataPath + "/thumb3.png";
		Assert.Contains($"share: 10神TOWERで、Card 003ゲット！ #10jintower  http://tower-game.example/tower.html {path}", printed);
		var texture = new Texture2D(0, 0);
		// The thumbnail is a PNG whose header gives width 4.
		Assert.True(texture.LoadImage(File.ReadAllBytes(path)));
		Assert.Equal(4, texture.width);
		Run("press CollectionCardCtrl.Sns");
		// Reloading makes the asserts check the saved values; after two shares the count is still
		// 1.
		GameData.Instance.LoadData();
		Assert.Equal(1, GameData.Instance.CntTweetGetCard);
		Assert.Equal(1, GameData.Instance.HasBonus);
		Assert.Equal(GameData.GetTodayNumber(), GameData.Instance.LastBonusDay);
		Run("press CollectionCardCtrl.Close", "frames 31");
		// Closing the card deletes the thumbnail file.
		Assert.False(File.Exists(path));
	}

	[Fact]
	public void SecondShareOfTheDayGivesNoBonus()
	{
		GameData.Instance.HasCard[3] = true;
		GameData.Instance.LastBonusDay = GameData.GetTodayNumber();
		OpenCard(3);
		Run("press CollectionCardCtrl.Sns");
		// The day's bonus was already given, so HasBonus stays 0 while the share is still counted.
		Assert.Equal(0, GameData.Instance.HasBonus);
		Assert.Equal(1, GameData.Instance.CntTweetGetCard);
	}
}
