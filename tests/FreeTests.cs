// The free battle and key boxes (CAreaMap's field gate, CFreeStageController, CFreePlayer, CFreeMonster, CFreeUIController), through the Player against the server stand-in.
using System.Text.RegularExpressions;
using Xunit;

public class FreeTests
{
	/// <summary>
	/// Gives the inventory row of account 1 for the item code; the tests read index 2 as its count
	/// and set it before play.
	/// </summary>
	static string[] Item(Play play, int nCd) { return play.Server.State["inventory"].Find("Acnt", 1, "ItemCd", nCd); }

	/// <summary>
	/// Goes through the area map to the free battle gate and prints its panel.
	/// </summary>
	static string Field(Play play) { return play.Do("send UI Root GoDungeon", "wait 3", "click DungeonBg/free", "wait 2", "show PanelField"); }

	[Fact]
	public void AKeyOpensABoxAndAFreeBattleSavesItsTakeAndGoesOnToTheNext()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			string sField = Field(play);
			Assert.Contains("LocationLabel \"Flaris Plains\"", sField);
			// Signed in with one gold key and 2 of 10 tickets.
			Assert.Contains("GoldSprite\n            CntLabel \"1\"", sField);
			Assert.Contains("Label \"2/10\"", sField);

			string sBox = play.Do("click Key/Gold:10101", "wait 3", "show PanelBoxReward");
			Assert.Matches("Label \"(Gold|Crystal) \\d+\"|Hero\n", sBox);
			Assert.Contains("Cnt \"0\"\n      Text \"Gold Key\"", sBox);
			// Opening the box uses the only gold key, 1 to 0, both on screen and on the server.
			Assert.Equal("0", Item(play, 10101)[2]);

			int nGold = play.Server.State.Int("Gold"), nMerc = play.Server.State.Int("MercUseCount");
			Assert.Contains("Sector:00\n  FreeMonster(Clone)", play.Do("click PanelBoxReward/Bg/CloseButton", "click Passive2", "click OkButton", "wait 5", "show"));
			Assert.StartsWith("Summon\n  001_paladin(Clone)", play.Do("click Panel/Auto", "wait 2", "click Panel/SummonButton", "wait 1", "show Summon"));
			string sEnd = play.Do("wait 130", "show GameTextPanel/PanelSuccess");
			int nTake = int.Parse(Regex.Match(sEnd, "Gold \"([\\d,]+)\"").Groups[1].Value.Replace(",", ""));
			Assert.True(nTake > 0);
			// Expected gold is the start minus 300 for the Passive2 boost plus the shown take,
			// whose commas are stripped before parsing: start 10,000 and take "1,250" give 10,950.
			Assert.Equal(nGold - 300 + nTake, play.Server.State.Int("Gold"));
			// The summon must count one mercenary use on the server.
			Assert.Equal(nMerc + 1, play.Server.State.Int("MercUseCount"));
			// The battle uses a ticket, 2/10 to 1/10, and leaves one 10201 item in the inventory.
			Assert.Contains("Label \"1/10\"", sEnd);
			Assert.Equal("1", Item(play, 10201)[2]);

			Assert.DoesNotContain("PanelSuccess", play.Do("click ButtonBattle", "wait 5", "show UI Root"));
			// ButtonBattle starts the next battle straight away, with no success panel, and spends
			// that 10201 item.
			Assert.Equal("0", Item(play, 10201)[2]);
		}
	}

	[Fact]
	public void NoKeyAndNoTicketAreRefusedOnTheMapAndAfterABattle()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			Item(play, 10101)[2] = "0";
			Item(play, 10201)[2] = "1";
			// Every scene drop row for MonType X gets item 10103 in column 1, so the battle's take
			// can be checked below.
			foreach(string[] r in play.Server.State["scenedrops"].Where("MonType", "X")) r[1] = "10103";
			Field(play);
			// With the gold key count at 0 the box is refused.
			Assert.Contains("Not enough Keys.", play.Do("click Key/Gold:10101", "wait 1", "show PanelAlert"));

			string sEnd = play.Do("click Button230", "click OkButton", "wait 5", "click Panel/Auto", "wait 130", "click ButtonBattle", "wait 3", "show UI Root");
			Assert.Contains("Label \"0/10\"", sEnd);
			// After the battle the tickets read 0/10, and ButtonBattle is refused for want of
			// tickets.
			Assert.Contains("Not enough Time Zone Tickets.", sEnd);
			// The changed drops must have added more than 3 of item 10103.
			Assert.True(int.Parse(Item(play, 10103)[2]) > 3);
			Assert.DoesNotContain("Exception", play.Log.ToString());

			// The gate on the map refuses too, and item 10201 stays at 0.
			Assert.Contains("Not enough Time Zone Tickets.", play.Do("click ButtonMap", "wait 5", "click DungeonBg/free", "wait 2", "click OkButton", "wait 3", "show PanelAlert"));
			Assert.Equal("0", Item(play, 10201)[2]);
		}
	}
}
