/*
 * Checks GameData's save, load and delete against the file in the test folder, its game-end
 * bookkeeping, and the packed date numbers used for weekly bests. A date is packed as year*10000 +
 * month*100 + day.
 */
using System;
using Xunit;

public class SaveDataTests : GameTest
{
	[Fact]
	public void SaveSurvivesRestartAndDeleteBringsDefaults()
	{
		GameData data = GameData.Instance;
		data.EnableSound = 0;
		data.NickName = "Taro";
		data.LocalHiScore = 12.5f;
		data.LocalHiScoreNumber = 9;
		data.CntPlay = 3;
		data.HasCard[60] = data.IsNewCard[60] = true;
		data.SaveData();
		// These changes come after SaveData, so LoadData overwriting them shows the values come
		// from the file.
		data.NickName = "";
		data.HasCard[60] = false;
		data.LoadData();
		Assert.Equal((0, "Taro", 12.5f, 9, 3, true, true), (data.EnableSound, data.NickName, data.LocalHiScore, data.LocalHiScoreNumber, data.CntPlay, data.HasCard[60], data.IsNewCard[60]));
		Assert.True(data.ExistNewCard());
		// After deletion, loading gives the defaults: sound and BGM on, an empty name, zero scores
		// and counts, and no new card.
		data.DeleteSaveData();
		data.LoadData();
		Assert.Equal((1, 1, "", 0f, 0, false), (data.EnableSound, data.EnableBGM, data.NickName, data.LocalHiScore, data.CntPlay, data.HasCard[60]));
		Assert.False(data.ExistNewCard());
	}

	[Fact]
	public void BestIsNeverLoweredAndCountsAddUp()
	{
		GameData data = GameData.Instance;
		data.UpdateGameEnd(8f, 5, 1, 2, 3, 4, 5, 6, 7, 8, 9);
		data.LocalHiScoreReported = 1;
		// The lower score 6 leaves the best at 8 with its count of 5 and does not clear the
		// reported flag. Each counter adds up, for example 1 + 1 = 2 and 9 + 1 = 10.
		data.UpdateGameEnd(6f, 9, 1, 1, 1, 1, 1, 1, 1, 1, 1);
		data.LoadData();
		Assert.Equal((8f, 5, 1), (data.LocalHiScore, data.LocalHiScoreNumber, data.LocalHiScoreReported));
		Assert.Equal((2, 3, 4, 5, 6, 7, 8, 9, 10), (data.TotalSerifOMG, data.TotalSerifOhNo, data.TotalSerifYeah, data.TotalSerifGood, data.TotalSerifCool, data.TotalSPeople, data.TotalMPeople, data.TotalLPeople, data.TotalBeatEnemy));
	}

	[Fact]
	public void WeeksBestStartsOverInANewWeek()
	{
		GameData data = GameData.Instance;
		data.LocalHiScoreWeekly = 20f;
		// A weekly date from a past week makes the next game start a new week. The weekly best
		// becomes 3 even though it is below 20, its date becomes GetSundayNumber(9) and its
		// reported flag is cleared. A lower score in the same week changes neither.
		data.LocalHiScoreWeeklyDate = 20200105;
		data.LocalHiScoreWeeklyReported = 1;
		data.UpdateGameEnd(3f, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0);
		Assert.Equal((3f, GameData.GetSundayNumber(9), 0), (data.LocalHiScoreWeekly, data.LocalHiScoreWeeklyDate, data.LocalHiScoreWeeklyReported));
		data.LocalHiScoreWeeklyReported = 1;
		data.UpdateGameEnd(2f, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0);
		Assert.Equal((3f, 1), (data.LocalHiScoreWeekly, data.LocalHiScoreWeeklyReported));
	}

	[Fact]
	public void SundayNumberIsTheSundayOnOrBeforeTheMovedTime()
	{
		foreach (int hours in new[] { 9, -9 })
		{
			// GetSundayNumber shifts UTC by the given hours. Its number must unpack to a Sunday
			// zero to six days before the shifted date, for both +9 and -9.
			int n = GameData.GetSundayNumber(hours);
			var sunday = new DateTime(n / 10000, n / 100 % 100, n % 100);
			DateTime moved = DateTime.UtcNow.AddHours(hours).Date;
			Assert.Equal(DayOfWeek.Sunday, sunday.DayOfWeek);
			Assert.InRange((moved - sunday).TotalDays, 0, 6);
		}
		DateTime today = DateTime.Now;
		// GetTodayNumber packs the local date, not UTC.
		Assert.Equal(today.Year * 10000 + today.Month * 100 + today.Day, GameData.GetTodayNumber());
	}
}
