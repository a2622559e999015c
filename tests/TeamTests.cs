// The team screen "team" (CTeamController, TeamCell) and the crystals screen "jewel" (CJewelController), through the Player against the server stand-in.
using System.Text.RegularExpressions;
using Xunit;

public class TeamTests
{
	/// <summary>
	/// MAIN is the main scene's root object; TEAM prefixes direct calls to TeamController.
	/// </summary>
	const string MAIN = "UI Root Main(Clone)", TEAM = "send TeamController ";

	/// <summary>Starts the game (paid cash raised before the start), signs in and opens the team screen.</summary>
	static Play Team(string sAccount = null, int nCash = 0)
	{
		// A null sAccount leaves the default account; a tests passes "4" for another account.
		Play play = new Play(sAccount);
		play.Server.State.Cash = nCash;
		play.SignIn();
		play.Do("send " + MAIN + " GoTeam", "wait 2");
		return play;
	}

	/// <summary>The click on a hero's cell of a grid, named "index:Item:heroNo" in the grid's order.</summary>
	static string Cell(Play play, string sGrid, int nHeroNo)
	{
		// The regex takes the cell name from the printed grid; \b keeps hero 14 from matching 140.
		// For example "003:Item:14" gives "click PanelView/Grid/003:Item:14".
		return "click " + sGrid + "/" + Regex.Match(play.Do("show " + sGrid), @"\d{3}:Item:" + nHeroNo + @"\b").Value;
	}

	/// <summary>The server's first row of the table with those column values.</summary>
	static string[] Row(Play play, string sTable, params object[] arrKv)
	{
		// Gives the table's first row with those column and value pairs, or null when there is
		// none.
		return play.Server.State[sTable].Find(arrKv);
	}

	static string[] Hero(Play play, int nHeroNo)
	{
		return Row(play, "heroes", "HeroNo", nHeroNo);
	}

	[Fact]
	public void AHeroIsPutInReplacedInAndRemovedFromTheTeamAndTheTeamsSwitch()
	{
		using(Play play = Team())
		{
			// Hero 14 is selected and the slot buttons are shown; Charc2 is server Slot 1, since
			// slots are counted from zero.
			play.Do(Cell(play, "PanelView/Grid", 14), TEAM + "DisplaySelectButton");
			Assert.Contains("Nm \"Cleric\"", play.Do("click PanelWindow/Charc2/Button", "wait 1", "show PanelWindow/Charc2"));
			Assert.NotNull(Row(play, "teams", "Acnt", 1, "Team", 0, "Slot", 1, "HeroNo", 14));

			// Tapping the hero's model in Pos2 selects it, and WithDraw removes it from the slot.
			Assert.Contains("Nm \"\"", play.Do("tap Pos2/001_cleric:14", "wait 0.5", TEAM + "WithDraw", "wait 1", "show PanelWindow/Charc2"));
			// Withdrawal deletes the teams row rather than clearing its HeroNo.
			Assert.Null(Row(play, "teams", "Acnt", 1, "Team", 0, "Slot", 1));

			// Archer 12 fills the slot freed above.
			play.Do(Cell(play, "PanelView/Grid", 12), TEAM + "DisplaySelectButton");
			Assert.Contains("Nm \"Archer\"", play.Do("click PanelWindow/Charc2/Button", "wait 1", "show PanelWindow/Charc2"));

			// Switching teams shows the second team's Berserker and stores ActiveTeam 1 on the
			// server.
			string sTeam = play.Do(TEAM + "ChangeTeamRight", "wait 1", "show PanelWindow");
			Assert.Contains("Team2 toggle=True", sTeam);
			Assert.Contains("Nm \"Berserker\"", sTeam);
			Assert.Equal("1", play.Server.State.Get("ActiveTeam"));
		}
	}

	[Fact]
	public void EnchantingSpendsTheGoldShownAndTheOfferingsAndShowsTheNewStar()
	{
		using(Play play = Team())
		{
			// Hero 14 is the enchant target, and heroes 19 and 20 are picked as offerings.
			play.Do(Cell(play, "PanelView/Grid", 14), TEAM + "OpenEnchant");
			play.Do(Cell(play, "PanelEnch/PanelView/Grid", 19));
			play.Do(Cell(play, "PanelEnch/PanelView/Grid", 20));
			// The price shown for the two offerings is 2,400 Gold.
			Assert.Contains("Label \"2,400\"", play.Do("show PanelEnch/PanelBg/HeroBg/Gold"));

			string sRslt = play.Do(TEAM + "EnchantHero", "wait 3", "show PanelEnchResult/Bg/Result/HeroBg", "show TopUI/Gold");
			Assert.Contains("S1 [ico_star]\n    Sprite\n  S2 [ico_star_bg]", sRslt);
			// The shown price is what is charged: 50,000 − 2,400 = 47,600.
			Assert.Contains("Label \"47,600\"", sRslt);
			// Column 5 of the hero row becomes 1, which matches the one lit star S1.
			Assert.Equal("1", Hero(play, 14)[5]);
			// The offerings are deleted from the server.
			Assert.Null(Hero(play, 19));
			Assert.Null(Hero(play, 20));
		}
	}

	[Fact]
	public void FusingTwoFullHeroesShowsTheNewHero()
	{
		using(Play play = Team())
		{
			// Heroes 17 and 18 are fused, and the confirmation alert is answered with Yes next.
			play.Do(Cell(play, "PanelView/Grid", 17), TEAM + "OpenCompose");
			play.Do(Cell(play, "PanelComp/PanelView/Grid", 18), TEAM + "ConfirmComposeHero");
			// The two ProcessBack calls with waits step back out to the result panel before it is
			// read.
			string sRslt = play.Do("click PanelAlert/Bg/Sprite/ButtonYes", "wait 2", TEAM + "ProcessBack", "wait 1", TEAM + "ProcessBack", "wait 2", "show PanelCompResult/Bg/Result/HeroBg", "show Charc Camera");

			// The new hero is found as account 1's row with a number above 20, above the heroes 12
			// to 20 used in these tests.
			string[] hero = play.Server.State["heroes"].Rows.Find(r => r[0] == "1" && int.Parse(r[1]) > 20);
			// Column 2 is the new hero's name; it starts at Lv1 with four unlit stars.
			Assert.Contains("Nm \"[f7a60a]Lv1[-] " + hero[2] + "\"\n  S1\n  S2\n  S3\n  S4\n", sRslt);
			// Column 11 gives the CharNo, and the characters row's column 2 names the model cloned
			// into the preview camera.
			Assert.Contains(Row(play, "characters", "CharNo", hero[11])[2] + "(Clone)", sRslt);
			Assert.Null(Hero(play, 17));
			Assert.Null(Hero(play, 18));
			Assert.DoesNotContain("PanelCompResult", play.Do(TEAM + "CloseComposeResult", "wait 1", "show UI Root"));
		}
		using(Play play = Team())
		{
			play.Do(Cell(play, "PanelView/Grid", 17), TEAM + "OpenCompose");
			play.Do(Cell(play, "PanelComp/PanelView/Grid", 18), TEAM + "ConfirmComposeHero");
			// No on the confirmation, followed by ProcessBack, returns to the team screen without
			// the compose panel.
			string sBack = play.Do("click PanelAlert/Bg/Sprite/ButtonNo", TEAM + "ProcessBack", "wait 2", "show");
			Assert.Contains("TeamController", sBack);
			Assert.DoesNotContain("PanelComp", sBack);
		}
	}

	/// <summary>Makes a stone by that click while the game server is down, then reconnects: the crystals panel and the alert after the late reply.</summary>
	static string LateStone(Play play, string sClick)
	{
		// The wait of 3 seconds lets the request fail while the server is down; Yes then resends
		// it, so the reply comes late.
		play.Server.State.GameDown = true;
		play.Do("wait 1", sClick, "wait 3");
		play.Server.State.GameDown = false;
		return play.Do("click ButtonYes", "wait 3", "show PanelJwlComp", "show PanelAlert");
	}

	[Fact]
	public void SellingAHeroPaysItsPrice()
	{
		using(Play play = Team())
		{
			play.Do(Cell(play, "PanelView/Grid", 19), TEAM + "ConfirmSellHero");
			string sSold = play.Do("click PanelAlert/Bg/Sprite/ButtonYes", "wait 1", "show PanelAlert", "show TopUI/Gold", "show Count");
			// Hero 19 sells for 400 Gold.
			Assert.Contains("The hero is sold for 400 Golds.", sSold);
			// 50,000 + 400 = 50,400.
			Assert.Contains("Label \"50,400\"", sSold);
			// 9 heroes remain of the 30 slots, so 10 were held before the sale.
			Assert.Contains("My Heroes 9/30", sSold);
			Assert.Null(Hero(play, 19));
		}
	}

	[Fact]
	public void CrystalsAreSoldEquippedAndMadeInTheTeamScreen()
	{
		using(Play play = Team())
		{
			play.Do(Cell(play, "PanelView/Grid", 14), TEAM + "OpenJewel");
			// Jwl12 is sold from hero 14's crystal panel for 500 Gold.
			Assert.Contains("Red Crystal II sold for 500 Golds.", play.Do("click PanelJwl/PanelView/Grid/Jwl12/Sell", "wait 0.5", "show PanelAlert"));
			Assert.Contains("Jwl [jwl_21]", play.Do(TEAM + "CloseAlert", "click PanelJwl/PanelView/Grid/Jwl21/Equip", "wait 0.5", "show PanelJwl/PanelBg/HeroBg/J2"));
			// Column 8 of the hero row stores the equipped crystal as 10021, the way Jwl12 is item
			// 10012 in the inventory.
			Assert.Equal("10021", Hero(play, 14)[8]);

			string sMade = play.Do(TEAM + "OpenMakeStone", "click PanelJwlComp/PanelBg/JewelBg/Jwl00", "wait 1", "show PanelJwlComp");
			// Making a stone uses 100 of Jwl00: 300 becomes 200, and the late stone below leaves
			// 100.
			Assert.Contains("Jwl00\n        Cnt \"(200 / 100)\"", sMade);
			// The regex accepts a Success circle followed by any of Arr0011, Arr0021 or Arr0031.
			Assert.Matches(@"Circle\n        Success\n(.|\n)*Arr00[123]1", sMade);

			string sLate = LateStone(play, "click PanelJwlComp/PanelBg/JewelBg/Jwl00");
			Assert.Matches(@"Jwl00\n        Cnt ""\(100 / 100\)""(.|\n)*Circle\n        Success", sLate);
			// The late reply is shown as a success, not as an error alert.
			Assert.DoesNotContain("ERROR", sLate);
		}
	}

	[Fact]
	public void TheCrystalsScreenMakesAStoneFromFiveAndRefusesFewer()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			string sMade = play.Do("send " + MAIN + " GoJewel", "wait 2", "click Jwl21", "wait 1", "show PanelJwlComp");
			// Failure lines are stripped so that the count check holds whichever outcome is shown:
			// 5 of Jwl21 are used, leaving 0.
			Assert.Contains("Jwl21\n        Cnt \"(0 / 5)\"", sMade.Replace("Failure\n        ", ""));
			// Either a failure on Jwl21 or a success producing Jwl22 is accepted.
			Assert.Matches(@"Jwl21\n        Failure|Jwl22\n        Circle\n        Success", sMade);
			Assert.Contains("Not enough Crystals.", play.Do("wait 1", "click Jwl12", "show PanelAlert"));
			// The refused attempt leaves the single Jwl12 in the inventory.
			Assert.Equal("1", Row(play, "inventory", "Acnt", 1, "ItemCd", 10012)[2]);

			string sLate = LateStone(play, "click Jwl00");
			// The late stone here is the only one made, so 200 of Jwl00 remain.
			Assert.Matches(@"Jwl00\n        Cnt ""\(200 / 100\)""(.|\n)*Circle\n        Success", sLate);
			Assert.DoesNotContain("ERROR", sLate);
		}
	}

	[Fact]
	public void TheLastThreeHeroesCannotBeSold()
	{
		using(Play play = Team("4"))
		{
			play.Do(Cell(play, "PanelView/Grid", 41), TEAM + "ConfirmSellHero");
			// Account 4 cannot sell hero 41, and the sale is refused before any confirmation.
			Assert.Contains("The last 3 heroes cannot be sold.", play.Do("show PanelAlert"));
			Assert.NotNull(Hero(play, 41));
		}
	}

	[Fact]
	public void ChangingTheActiveItemCostsDiamondsOnceTheAccountHasPaidCash()
	{
		using(Play play = Team(null, 100))
		{
			play.Do(Cell(play, "PanelView/Grid", 14), TEAM + "OpenActiveItem", "wait 0.5");
			string sDone = play.Do("click PanelActive/Bg/ActiveItem03", TEAM + "CloseActiveItem", "wait 2", "show PanelBg/Bg/Frame/Active", "show TopUI/Diamond");
			Assert.Contains("Sprite [active3]", sDone);
			// With 100 paid Diamonds, the change costs 6, leaving 94.
			Assert.Contains("Label \"94\"", sDone);
			// Column 10 of the hero row holds the active item, changed from the default 1 to 3.
			Assert.Equal("3", Hero(play, 14)[10]);
			Assert.Equal(94, play.Server.State.Cash);
		}
	}

	[Fact]
	public void ChangingTheActiveItemIsRefusedWithoutPaidCash()
	{
		using(Play play = Team())
		{
			play.Do(Cell(play, "PanelView/Grid", 14), TEAM + "OpenActiveItem", "wait 0.5");
			Assert.Contains("Not enough Diamonds.", play.Do("click PanelActive/Bg/ActiveItem03", TEAM + "CloseActiveItem", "wait 2", "show PanelAlert"));
			// Without paid cash, the active item stays 1 and no transaction is recorded.
			Assert.Equal("1", Hero(play, 14)[10]);
			Assert.Empty(play.Server.State.Trans.Rows);
		}
	}

	[Fact]
	public void ForgingShowsNewGearAndLocksAtMostTwoPartsForFiveTimesTheBaseInGold()
	{
		using(Play play = Team())
		{
			play.Do(Cell(play, "PanelView/Grid", 14), TEAM + "OpenEquipment", "wait 1");
			string sGear = play.Do(TEAM + "SelectEquipment", "wait 2", "show PanelEqmt/Bg");
			Assert.DoesNotContain("No Gears", sGear);
			// Forging leaves the gear panel filled, with its counter at 265/1000.
			Assert.Contains("Label \"265/1000\"", sGear);

			// Locking two parts shows a price of x350.
			Assert.Contains("Label \"x350\"", play.Do("click PanelEqmt/Bg/Eqmt1/Toggle", "click PanelEqmt/Bg/Eqmt2/Toggle", "show PanelEqmt/Bg/Dia"));
			// A third lock is refused with an alert, and the price stays at x350.
			string sLock = play.Do("click PanelEqmt/Bg/Eqmt3/Toggle", "show PanelAlert", "show PanelEqmt/Bg/Dia");
			Assert.Contains("Only up to 2 gear parts can be locked.", sLock);
			Assert.Contains("Label \"x350\"", sLock);

			// The row arrays are captured so that the checks below can tell kept rows from
			// replaced ones.
			string[] part1 = Row(play, "equips", "HeroNo", 14, "CatCd", 1), part2 = Row(play, "equips", "HeroNo", 14, "CatCd", 2), part3 = Row(play, "equips", "HeroNo", 14, "CatCd", 3);
			string sLocked = play.Do(TEAM + "CloseAlert", TEAM + "SelectEquipment", "wait 2", "show PanelEqmt/Bg", "show TopUI/Gold");
			// The shown price of 350 is taken from Gold: 50,000 becomes 49,650.
			Assert.Contains("Label \"49,650\"", sLocked);
			// The second forge lowers the counter from 265 to 230.
			Assert.Contains("Label \"230/1000\"", sLocked);
			// Locked parts keep the same row object, while the unlocked part 3 gets a new row.
			Assert.Same(part1, Row(play, "equips", "HeroNo", 14, "CatCd", 1));
			Assert.Same(part2, Row(play, "equips", "HeroNo", 14, "CatCd", 2));
			Assert.NotSame(part3, Row(play, "equips", "HeroNo", 14, "CatCd", 3));
		}
	}
}
