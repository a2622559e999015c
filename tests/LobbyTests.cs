// The lobby "main" (CMainController on "UI Root Main", CMainSceneController), through the Player against the server stand-in.
using Xunit;

public class LobbyTests
{
	/// <summary>
	/// The name the lobby's root object has in show output and in send commands.
	/// </summary>
	const string MAIN = "UI Root Main(Clone)";

	[Fact]
	public void EveryScreenOpensAndGoesBackToTheScreenBefore()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			// Each row: the message sent to the lobby, the object that screen shows, and the
			// message that leaves it.
			foreach(string[] arr in new[] { new[] { "GoDungeon", "UI Root Area(Clone)", "GoHome" }, new[] { "GoTeam", "TeamController", "GoBack" },
				new[] { "GoShop", "ShopController", "GoBack" }, new[] { "GoIllust", "IllustController", "GoBack" }, new[] { "GoJewel", "JewelController", "GoBack" },
				new[] { "GoFriends", "FriendsController", "GoHome" }, new[] { "GoAchieve", "AchieveController", "GoBack" } })
			{
				Assert.StartsWith(arr[1], play.Do("send " + MAIN + " " + arr[0], "wait 1", "show " + arr[1]));
				// After each screen the lobby must show again, so a screen left open would fail
				// the next row.
				Assert.StartsWith(MAIN, play.Do("send " + arr[1] + " " + arr[2], "wait 1", "show " + MAIN));
			}

			// Clicking a hero on the lobby opens the team screen on that hero.
			Assert.Contains("Archer", play.Do("click Charc2", "wait 1", "show UI Root/PanelBg/Bg/Hero/Nm"));
			Assert.StartsWith(MAIN, play.Do("send TeamController GoBack", "wait 1", "show " + MAIN));
			Assert.StartsWith("PostBoxController", play.Do("send " + MAIN + " GoPost", "wait 1", "show PostBoxController"));
			// The shop opened from the postbox must return to the postbox, not to the lobby.
			Assert.StartsWith("ShopController", play.Do("send PostBoxController GoShopWing", "wait 1", "show ShopController"));
			// a frame more: this return to main falls on the frame in which the wing checks of the returns before wake
			Assert.StartsWith("PostBoxController", play.Do("send ShopController GoBack", "wait 1.04", "show PostBoxController"));
			Assert.StartsWith(MAIN, play.Do("send PostBoxController GoBack", "wait 1", "show " + MAIN));
			// The log is standard error, so any exception the game printed during the round trip
			// fails the test.
			Assert.DoesNotContain("Exception", play.Log.ToString());
		}
	}

	[Fact]
	public void SwitchingTheTeamShowsItsHeroesAndTheServerKeepsIt()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			string sTeam = play.Do("send " + MAIN + " ChangeTeamRight", "wait 1", "show " + MAIN + "/PanelWindow");
			Assert.Contains("Team2 [deck_on]", sTeam);
			Assert.Contains("Nm \"Cleric\"", sTeam);
			// ActiveTeam counts from 0: team 2 is stored as "1".
			Assert.Equal("1", play.Server.State.Get("ActiveTeam"));

			// Two steps left from team 2 wrap past team 1 to team 3, which has no deck; ActiveTeam
			// becomes "2".
			sTeam = play.Do("send " + MAIN + " ChangeTeamLeft", "send " + MAIN + " ChangeTeamLeft", "wait 1", "show " + MAIN + "/PanelWindow");
			Assert.Contains("Team3 [deck_on]", sTeam);
			Assert.Contains("NoDeck", sTeam);
			Assert.Equal("2", play.Server.State.Get("ActiveTeam"));
		}
	}

	[Fact]
	public void ChangingTheNicknameShowsItAndRefusesOneLetterOrTooMany()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			Assert.Contains("Nickname \"Hero Two\"", play.Do("send " + MAIN + " OpenChangeNickname", "type PanelNickname/Input Hero Two", "send " + MAIN + " ChangeNickname", "wait 1", "show Account/Nickname"));
			Assert.Equal("Hero Two", play.Server.State.Get("Nickname"));
			// The new name must reach both server fields.
			Assert.Equal("Hero Two", play.Server.State.Get("GameNick"));

			// One letter and fifteen letters both fall outside 2 to 14.
			foreach(string sName in new[] { "A", "ABCDEFGHIJKLMNO" })
				Assert.Contains("ErrMsg \"Enter between 2~14 letters.\"", play.Do("send " + MAIN + " OpenChangeNickname", "type PanelNickname/Input " + sName, "send " + MAIN + " ChangeNickname", "wait 1", "show PanelNickname"));
			// Neither refused name changes the stored nickname.
			Assert.Equal("Hero Two", play.Server.State.Get("Nickname"));
		}
	}

	[Fact]
	public void SoundAndPushTogglesAreKeptByTheServer()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			play.Do("send " + MAIN + " OpenSettings", "wait 1", "click BGM/ToggleOff", "click SND/ToggleOff", "click PUSH/ToggleOff", "send " + MAIN + " CloseSettings", "wait 1");
			// All three toggles turned off must be stored as "N" once the settings are closed.
			Assert.Equal(new[] { "N", "N", "N" }, new[] { play.Server.State.Get("BGM"), play.Server.State.Get("SOUND"), play.Server.State.Get("Noti") });

			// Turning only BGM back on must set BGM to "Y" and leave SOUND at "N".
			string sBgm = play.Do("send " + MAIN + " OpenSettings", "wait 1", "click BGM/ToggleOn", "show BGM");
			Assert.Contains("ToggleOn toggle=True\n  ToggleOff toggle=False", sBgm);
			Assert.Equal("Y", play.Server.State.Get("BGM"));
			Assert.Equal("N", play.Server.State.Get("SOUND"));
		}
	}

	[Fact]
	public void TheAttendancePanelStampsTodayOnce()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			// At sign-in the attendance panel is open, with the first day's reward of 1,000.
			Assert.Contains("AttendReward01\n    Cover\n      Sprite\n    SeqNo \"1\"\n    Sprite [money]\n    Label \"x1,000\"\n  AttendReward02\n    SeqNo", play.Do("show PanelAttend/Bg"));
			// "not found" is what show prints for a path that does not exist, so once closed the
			// panel is gone.
			Assert.Equal("not found: PanelAttend\n", play.Do("send " + MAIN + " CloseAttend", "wait 1", "show PanelAttend"));
			// Going to another screen and back must not open the panel again that day.
			Assert.DoesNotContain("PanelAttend", play.Do("send " + MAIN + " GoTeam", "wait 1", "send TeamController GoBack", "wait 1", "show " + MAIN));
		}
	}

	[Fact]
	public void ActiveSkillsUpgradeForGoldAndForDiamondsOnlyWithPaidCash()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			// The gold upgrade raises the potion to Lv4 and gold falls to 49,700.
			Assert.Equal("TitleLabel \"Lv4 Healing Potion\"\nGold\n  Label \"49,700\"\n",
				play.Do("send " + MAIN + " OpenActiveSkill", "wait 1", "click ActiveItem:00/UpgradeButton", "wait 1", "show ActiveItem:00/TitleLabel", "show TopUI/Gold"));
			Assert.Contains("Not enough Diamonds.", play.Do("click ActiveItem:04/UpgradeButton", "wait 1", "show PanelAlert"));
			// The refused diamond upgrade leaves Focus at Lv5.
			Assert.Equal("TitleLabel \"Lv5 Focus\"\n", play.Do("show ActiveItem:04/TitleLabel"));
		}
		using(Play play = new Play())
		{
			// With 3 paid cash the same upgrade goes through, reaching Lv6 with 2 left on screen
			// and on the server.
			play.Server.State.Cash = 3;
			play.SignIn();
			Assert.Equal("TitleLabel \"Lv6 Focus\"\nDiamond\n  Label \"2\"\n",
				play.Do("send " + MAIN + " OpenActiveSkill", "wait 1", "click ActiveItem:04/UpgradeButton", "wait 1", "show ActiveItem:04/TitleLabel", "show TopUI/Diamond"));
			Assert.Equal(2, play.Server.State.Cash);
		}
	}

	[Fact]
	public void TheLobbysFreeBattleGateShowsTheFieldAndAKeyOpensABox()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			// The lobby's own gate opens the same field panel as the area map does.
			Assert.Contains("LocationLabel \"Flaris Plains\"", play.Do("send " + MAIN + " OpenFreeBattle", "wait 2", "show PanelField"));
			Assert.Contains("Cnt \"0\"\n      Text \"Gold Key\"", play.Do("click Key/Gold:10101", "wait 3", "show PanelBoxReward"));
			Assert.Equal("0", play.Server.State["inventory"].Find("Acnt", 1, "ItemCd", 10101)[2]);
			Assert.DoesNotContain("Exception", play.Log.ToString());
		}
	}

	[Fact]
	public void PollingLightsANewPostAndScrollsAMessage()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			// With no posts, the Postbox has no New child even after 120 seconds of polling.
			Assert.Equal("Postbox\n", play.Do("send " + MAIN + " GoPost", "wait 1", "send PostBoxController GoBack", "wait 120", "show TopUI/Postbox"));

			// A post added on the server must light New at the next poll, within 120 seconds.
			play.Server.State["posts"].Add(1, 100, "GM", 0, 10, "Hi", "", "Gold", 7, "2099-01-01 00:00:00");
			Assert.Equal("Postbox\n  New []\n", play.Do("wait 120", "show TopUI/Postbox"));
			// The scrolling message must appear within another 190 seconds.
			Assert.Contains("Label \"Welcome to Flyff Allstars!\"", play.Do("wait 190", "show PanelMessage"));
		}
	}

	[Fact]
	public void AMissionTutorialAndAGuideRunToTheirEndAndTheServerKeepsThemDone()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			play.Do("send " + MAIN + " OpenTutorial", "wait 1", "click Mission2");
			// Each letter is one step, four seconds apart: G clicks the guide girl's button, B the
			// tutorial's button, ten steps in all.
			foreach(char c in "GBBBGGBGBG")
				play.Do("wait 4", c == 'G' ? "click PanelTutoGirl/Text/Button" : "click PanelTutorial/Button");
			Assert.Contains("Mission2\n      Clear\n    Mission3\n", play.Do("wait 4", "show " + MAIN + "/PanelTuto"));
			// The server keeps mission states as Y or N separated by colons.
			Assert.Equal("Y:N:N", play.Server.State.Get("Missions"));

			play.Do("send " + MAIN + " OpenActiveSkill", "wait 4", "click PanelTutoGirl/Text/Button", "wait 4", "click PanelTutoGirl/Text/Button", "wait 4", "click PanelTutoGirl/Text/Button", "wait 1");
			// Going through the three guide steps must leave Guides at "Y:N:N".
			Assert.Equal("Y:N:N", play.Server.State.Get("Guides"));
		}
	}
}
