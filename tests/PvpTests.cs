// The arena (CAreaMap's arena panel, CPVPStage, CPVPUIController, CPVPPlayer, CPVPEnemy), through the Player against the server stand-in.
using System;
using Xunit;

public class PvpTests
{
	/// <summary>Starts the game with the arena tries given, signs in, opens the area map as the lobby's battle button does and taps its arena gate.</summary>
	static Play OpenArena(int nTries = 10)
	{
		Play play = new Play();
		play.Server.State["pvp"].Set(Arena(play), "AppBase", nTries);
		play.Server.State["pvp"].Set(Arena(play), "AppDt", DateTime.Now.ToString(ServerState.TIME_FMT));
		play.SignIn();
		// Do runs its steps in order and returns what the show steps print; each wait gives the
		// scene time to load before the next tap.
		play.Do("send UI Root GoDungeon", "wait 3", "click pvp", "wait 1");
		return play;
	}

	/// <summary>The account's arena row of area 1 on the server.</summary>
	static string[] Arena(Play play)
	{
		// Find takes column and value pairs and gives the row array, which Set and Int then take
		// back to read or change that row.
		return play.Server.State["pvp"].Find("Acnt", 1, "AreaCd", 1);
	}

	[Fact]
	public void AMatchPlaysItsRoundsAndShowsTheScoreTheServerSaved()
	{
		using(Play play = OpenArena())
		{
			// The matched rival is checked on the entry panel before the team is confirmed and the
			// match is started.
			Assert.Contains("NickName \"Lv7 Rival\"", play.Do("click ButtonPvp", "wait 5", "show PanelPvpEnter/Bg/Sprite/EnemyTeam"));
			// The 300-second wait is long enough for every round to play out before the result
			// panel is read.
			string sResult = play.Do("click MyTeam/Hero3", "click ButtonStart", "wait 300", "show UI Root/PanelResult");

			// The result is read from the server's Win column rather than the UI, so the test
			// passes whichever side wins, and both branches are asserted.
			bool bWin = play.Server.State["pvp"].Int(Arena(play), "Win") == 6;
			// Together with AcqScr below (+20 on a win, -10 on a loss), 1220 and 1190 both imply a
			// score of 1200 before the match.
			Assert.Equal(bWin ? 1220 : 1190, play.Server.State["pvp"].Int(Arena(play), "Score"));
			// One try is spent by the match: OpenArena set 10, so 9 remains.
			Assert.Equal(9, play.Server.State["pvp"].Int(Arena(play), "AppBase"));
			Assert.Contains(bWin ? "[FF9E10]Victory[-]" : "[DA0707]Defeated[-]", sResult);
			// Splitting on the label and subtracting one counts its occurrences; for example
			// "aXbXc" splits into 3 parts, giving 2 rounds with the same outcome.
			Assert.Equal(2, sResult.Split(bWin ? "Label1 \"[FFD250]Win[-]\"" : "Label1 \"[FF0000]Lose[-]\"").Length - 1);
			Assert.Contains("AcqScr \"" + (bWin ? "20" : "-10") + "\"\n    Scr \"" + (bWin ? "1,220" : "1,190") + "\"", sResult);
			Assert.DoesNotContain("Exception", play.Log.ToString());
			// After the result is closed and the arena reopened, the deck tab still shows the
			// knight in Hero1.
			Assert.Contains("[img_knight]", play.Do("click ButtonOk", "wait 5", "click pvp", "wait 1", "click TabButton2", "wait 1", "show Team/Hero1"));
		}
	}

	[Fact]
	public void TheDeckTakesAHeroFromTheListAndGivesOneBack()
	{
		using(Play play = OpenArena())
		{
			// Hero 18 is picked from the list and placed through Arrow3 into the third deck slot.
			string sPut = play.Do("click TabButton2", "wait 1", "click 000:Item:18", "click ButtonApp", "click Arrow3", "wait 1", "show Team/Hero3", "show TabSprite2/Panel/Grid");
			Assert.Contains("Charc [img_archer]\n    Lv \"Lv30\"", sPut);
			// Shown slot Hero3 is server Slot 2, so slots are counted from zero; column 3 of the
			// decks row holds the hero number.
			Assert.Equal("18", play.Server.State["decks"].Find("Acnt", 1, "Area", 1, "Slot", 2)[3]);
			// A hero placed in the deck leaves the list, while hero 14 stays listed.
			Assert.DoesNotContain(":Item:18", sPut);
			Assert.Contains(":Item:14", sPut);

			// Hero2 is removed from the deck, and then an entry is tried with the deck one hero
			// short.
			string sOut = play.Do("click Team/Hero2", "click ButtonExit", "wait 1", "show Team", "show TabSprite2/Panel/Grid", "click ButtonPvp", "show PanelAlert/Bg/Sprite/Label");
			Assert.Contains("EmptyHero2", sOut);
			// The removal deletes the server row for Slot 1 (shown Hero2) instead of blanking it.
			Assert.Null(play.Server.State["decks"].Find("Acnt", 1, "Area", 1, "Slot", 1));
			// The removed hero returns to the list.
			Assert.Contains(":Item:12", sOut);
			Assert.Contains("Please form your Arena team.", sOut);
		}
	}

	[Fact]
	public void WithNoTriesLeftAnEntryWithoutDiamondsIsRefused()
	{
		// With no tries left, an entry falls back to paying in Diamonds, which a fresh account
		// does not have.
		using(Play play = OpenArena(0))
		{
			string sNone = play.Do("show TabSprite1/Sprite/LabelLarge1", "click ButtonPvp", "wait 5", "show PanelAlert/Bg/Sprite/Label");
			// The tries label counts down from the 10 shown as the maximum.
			Assert.Contains("\"0 / 10\"", sNone);
			Assert.Contains("Not enough Diamonds.", sNone);
		}
	}
}
