// The area map (CAreaMap on "UI Root Area") and the dungeon stages (CStageController, CPlayer, CMonster,
// CUIController …), through the Player against the server stand-in.
using System;
using Xunit;

/// <summary>
/// Each test builds its own Play, so it gets a fresh Player process and server state; leaving the
/// using block disposes both.
/// </summary>
public class DungeonTests
{
	/// <summary>Signs in, opens the area map and there the popup of dungeon 1-2 "Goblin Camp".</summary>
	static void OpenGoblinCamp(Play play)
	{
		play.SignIn();
		// The waits give the scene change and then the dungeon popup time to appear before later
		// commands look for their objects.
		play.Do("send UI Root GoDungeon", "wait 3", "click PanelWindow/DungeonBg/D02", "wait 2");
	}

	/// <summary>Plays on a second at a time until the object at the path shows the text (or the seconds run out).</summary>
	static string Until(Play play, string sPath, string sText, int nSec)
	{
		string s = "";
		// Each pass waits one second and prints the path again, stopping once the text appears or
		// after nSec passes (at most 90 with nSec 90); the last output is returned either way, so
		// the caller's assertion fails with that output in view.
		for(int i = 0; i < nSec && !s.Contains(sText); i++) s = play.Do("wait 1", "show " + sPath);
		return s;
	}

	[Fact]
	public void TheMapShowsRegionsRulersMercenariesAndBoostsAndEntersTheStageForAWing()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			play.Do("send UI Root GoDungeon", "wait 3");
			// ButtonRight then ButtonLeft page to the next area and back, checking the header name
			// each way.
			Assert.Contains("Label \"Saint Morning\"", play.Do("click PanelWindow/ButtonRight", "wait 2", "show Header/AreaName"));
			Assert.Contains("Label \"Flaris\"", play.Do("click PanelWindow/ButtonLeft", "wait 2", "show Header/AreaName"));

			string sPopup = play.Do("click PanelWindow/DungeonBg/D02", "wait 2", "show PanelDgnInfo");
			Assert.Contains("DgnName \"Goblin Camp\"", sPopup);
			Assert.Contains("Nickname \"Lv5 Allstar\"", sPopup);
			// The newline and deeper indent make Charc a child of SelHero, which itself shows no
			// sprite name, so this checks the tree shape as well as the picture.
			Assert.Contains("SelHero []\n        Charc [img_paladin]", sPopup);
			// Picking the first mercenary changes the selected hero picture from paladin to
			// cleric.
			Assert.Contains("Charc [img_cleric]", play.Do("click PanelMerc/Grid/M:01", "show SelHero"));
			Assert.Contains("D05 [blank]\n  Sprite", play.Do("click ButtonClose", "wait 2", "show DungeonBg/D05"));

			// Both are read before the boost and the entry so the charges can be checked by
			// difference afterwards.
			int nGold = play.Server.State.Int("Gold"), nWing = play.Server.State.Int("Wing");
			Assert.Contains("Price \"500\"", play.Do("click PanelWindow/DungeonBg/D02", "wait 2", "click PassiveItem1", "show ItemPrice"));
			string sStage = play.Do("click ButtonEnter", "wait 8", "show");
			Assert.Contains("Player\n  001_knight(Clone)", sStage);
			Assert.Contains("PI1 [pi_1]", sStage);
			// The 500 shown as the boost price and one wing must both be taken by the entry, e.g.
			// Gold 10,000 and Wing 5 become 9,500 and 4.
			Assert.Equal(new[] { nGold - 500, nWing - 1 }, new[] { play.Server.State.Int("Gold"), play.Server.State.Int("Wing") });
		}
	}

	[Fact]
	public void BoostsBeyondTheGoldAndEnteringWithoutWingsAreRefused()
	{
		using(Play play = new Play())
		{
			// With Gold 600 a single 500 boost fits but a second one does not.
			play.Server.State.Set("Gold", 600);
			play.Server.State.Set("Wing", 0);
			play.Server.State.Set("WingTime", DateTimeOffset.Now.ToUnixTimeSeconds());
			OpenGoblinCamp(play);
			// The first boost is taken and the second is refused with the gold alert, while the
			// price shown stays at the single boost's 500.
			string sGold = play.Do("click PassiveItem1", "click PassiveItem5", "show PanelAlert", "show ItemPrice");
			Assert.Contains("Label \"Not enough Golds.\"", sGold);
			Assert.Contains("Price \"500\"", sGold);

			// With Wing 0 the entry is refused and the area map stays.
			Assert.Contains("Label \"Not enough Wings.\"", play.Do("click Button230", "click ButtonEnter", "wait 5", "show PanelAlert"));
			Assert.StartsWith("UI Root Area(Clone)", play.Do("show UI Root Area(Clone)"));
			// Gold is still 600, so the boost picked before the refused entry was never charged.
			Assert.Equal("600", play.Server.State.Get("Gold"));
		}
	}

	[Fact]
	public void AStageIsFoughtWithTapsButtonsSkillsItemsAndAMercenaryThroughTheWarpToTheBoss()
	{
		using(Play play = new Play())
		{
			OpenGoblinCamp(play);
			play.Do("click ButtonEnter", "wait 8");
			// A tap on the monster must raise the dropped-gold counter above 0 within three
			// seconds.
			Assert.DoesNotContain("Label \"0\"", play.Do("tap Monster(Clone)", "wait 3", "show UI Root/Panel/DropGold"));
			// After a skill and an active item are used, the item's label must still show a
			// number.
			Assert.Matches("Label \"\\d+\"", play.Do("click Panel/SkillButton1", "wait 2", "click Panel/ActiveItem", "wait 1", "show UI Root/Panel/ActiveItem"));

			// Char2:12 makes the archer the played hero, the knight drops to the Char1 slot, and
			// the summon button brings in the paladin.
			string sTeam = play.Do("click Panel/Char2:12", "wait 2", "click Panel/SummonButton", "wait 1", "show");
			Assert.Contains("Player\n  001_archer(Clone)", sTeam);
			Assert.Contains("Char1:12", sTeam);
			Assert.Contains("Summon\n  001_paladin(Clone)", sTeam);

			play.Do("click Panel/Auto");
			// Auto plays on; the boss warning must appear within 90 seconds, and then the stage
			// must show FromWarp.
			Assert.Contains("Label \"Orc Chief\"", Until(play, "UI Root/GameTextPanel/Warning", "Orc Chief", 90));
			Assert.Contains("FromWarp", play.Do("show Stage"));
		}
	}

	[Fact]
	public void AWinSavesTheResultGivesTheCardAndShowsGoldAndExperienceThenTheNextDungeon()
	{
		using(Play play = new Play())
		{
			OpenGoblinCamp(play);
			int nGold = play.Server.State.Int("Gold");
			// Auto and the summon are both set at once, so the stage is won with no further input.
			play.Do("click ButtonEnter", "wait 8", "click Panel/Auto", "click Panel/SummonButton");
			Assert.Contains("\"Success!\"", Until(play, "UI Root/GameTextPanel/Result", "Success!", 120));

			// Item2 picks a reward card; the panel must then show that the reward was granted.
			string sCard = play.Do("click GameTextPanel/Result", "wait 3", "click PanelRewards/Sprite/Item2", "wait 4", "show PanelRewards");
			Assert.Contains("Des \"The reward is granted!\"", sCard);
			string sResult = play.Do("click PanelRewards/Sprite/ButtonOK", "wait 5", "show PanelSuccess");
			Assert.Contains("Name \"Knight\"", sResult);
			// The digit after the plus must be 1 to 9, so a gain of 0 fails the match.
			Assert.Matches("Gold \"\\+[1-9]", sResult);
			Assert.Matches("AcqExpr \"[1-9]", sResult);
			// Gold is compared with the value read before entering, so the server must have saved
			// the take.
			Assert.True(play.Server.State.Int("Gold") > nGold);

			// ButtonNext must go to the following dungeon, 1 - 3.
			Assert.Contains("Label \"1 - 3\"", play.Do("click PanelSuccess/ButtonNext", "wait 8", "show UI Root/Panel/Area"));
		}
	}

	[Fact]
	public void ADefeatRefusesTheContinueWithoutPaidCashForgesGearAndGoesBackToTheMap()
	{
		using(Play play = new Play())
		{
			OpenGoblinCamp(play);
			// Auto is not turned on here; Until gives the stage up to 200 seconds to show Failed.
			play.Do("click ButtonEnter", "wait 8", "tap Floor");
			Assert.Contains("\"Failed\"", Until(play, "UI Root/GameTextPanel/Result", "Failed", 200));

			Assert.Contains("ButtonYes", play.Do("click GameTextPanel/Result", "wait 5", "show GameTextPanel/PanelAlert"));
			Assert.Contains("Label \"Not enough Diamonds.\"", play.Do("click PanelAlert/Bg/ButtonYes", "wait 1", "show UI Root/PanelAlert"));
			// With no paid cash the continue is refused, and Cash stays 0.
			Assert.Equal(0, play.Server.State.Cash);

			// The alerts are closed and the continue is declined; then the first gear slot is
			// forged, which must not read "No Gears".
			string sForge = play.Do("click PanelAlert/Bg/Sprite/Button", "click GameTextPanel/PanelAlert/Bg/ButtonNo", "click PanelFailure/Item1/ButtonSelect", "wait 3", "show PanelFailure/Item1");
			Assert.DoesNotContain("No Gears", sForge);
			Assert.StartsWith("UI Root Area(Clone)", play.Do("click PanelFailure/ButtonGomap", "wait 3", "show UI Root Area(Clone)"));
		}
	}
}
