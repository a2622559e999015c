// The collection "illu", friends "friend", visits "visit" and achievements "achieve", through the Player against the server stand-in.
using Xunit;

public class SocialTests
{
	/// <summary>
	/// Path prefixes of the friend list in Panel3 and the search results in Panel4.
	/// </summary>
	const string GRID3 = "Panel3/PanelView/Grid/", GRID4 = "Panel4/PanelView/Grid/";

	/// <summary>
	/// Gives the accounts row with that AccountNo, for reading or setting another account's
	/// counters.
	/// </summary>
	static string[] Acnt(Play play, int nNo) { return play.Server.State["accounts"].Find("AccountNo", nNo); }

	[Fact]
	public void TheCollectionListsTheCharactersAndShowsOnesLv30DetailAndSkills()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			string sList = play.Do("send UI Root GoIllust", "wait 2", "show PanelView/Grid");
			// Cells 000 to 007 hold item numbers 101 to 108, one per character.
			Assert.Contains("000:Item:101\n    Charc [img_knight]", sList);
			Assert.Contains("007:Item:108\n    Charc [img_paladin]", sList);

			// Cell 002 is item 103, the Mage.
			string sMage = play.Do("click 002:Item:103", "wait 2", "show UI Root/PanelCharacter");
			// The collection shows each character at Lv30, not at an owned hero's level.
			Assert.Contains("Nm \"     [E59909]Lv30[-] Mage\"", sMage);
			Assert.Contains("Ap\n    Label \"417\"", sMage);
			Assert.Contains("Label \"Frost Nova\"", sMage);
			Assert.Contains("Des\n    Label \"Burns the target area.\"", sMage);
			// A tap on the second skill replaces the description; the exact Equal checks that only
			// the new text is shown.
			Assert.Equal("Des\n  Label \"Freezes the enemies around.\"\n", play.Do("click PanelCharacter/Skill2", "show PanelCharacter/Des"));
		}
	}

	[Fact]
	public void FriendsGetSocialPointsAndInvitesAndAreFoundRemovedAndAdded()
	{
		using(Play play = new Play())
		{
			foreach(string[] r in play.Server.State["friends"].Rows) r[4] = play.Url + "/img/" + r[1] + ".png";
			play.SignIn();
			play.Do("send UI Root GoFriends", "wait 2", "click TabButton1", "wait 2");
			Assert.Contains("The Social Point has been sent.", play.Do("click Panel1/PanelView/Grid/FriendItem:0000/Button", "wait 2", "show PanelAlert"));
			// After one send, the daily Social Point counter reads 95 and the player's SPt reads
			// 200/500.
			Assert.Equal("Bg\n  TodayCount \"My Daily Social Points : 95\"\n  SPt \"200/500\"\n", play.Do("show Panel1/Bg"));
			// The recipient is account 3, whose SummonPoint the server raises to 205.
			Assert.Equal("205", play.Server.State["accounts"].Get(Acnt(play, 3), "SummonPoint"));
			// BTN:0 on the first cell of the invite tab sends the invitation.
			Assert.Contains("The invitation has been sent.", play.Do("click Button230", "click TabButton2", "wait 2", "click Panel2/PanelView/Grid/FriendItem:0000/BTN:0", "wait 2", "show PanelAlert"));
			// One invite is counted, leaving 19 for the day.
			Assert.Contains("TodayCount \"My Daily Invites : 19\"", play.Do("show Panel2/Bg"));

			// The search text is typed into Panel4/Input, and the search method is then called
			// directly.
			Assert.Contains("Nicknm \"Lv7 Rival\"", play.Do("click Button230", "click TabButton4", "wait 2", "type Panel4/Input Riv", "send FriendsController GetGameFriendsListByNickname", "wait 2", "show Panel4/PanelView"));
			// An add is refused when the found player is already a friend.
			Assert.Contains("Already in the friend list.", play.Do("click " + GRID4 + "FriendItem:0000/ButtonAdd", "wait 2", "show PanelAlert"));

			// The press is held for 2.2 seconds before release, which brings up the removal
			// question answered with ButtonYes below.
			play.Do("click Button230", "click TabButton3", "wait 2", "send " + GRID3 + "FriendItem:0000 OnPress true", "wait 2.2", "send " + GRID3 + "FriendItem:0000 OnPress false");
			Assert.Contains("Removed from the friend list.", play.Do("click ButtonYes", "wait 2", "show PanelAlert"));
			// After the removal, the first cell of the list is Lv4 Comrade.
			Assert.Contains("FriendItem:0000\n        ButtonVst\n        ButtonAdd\n        Nicknm \"Lv4 Comrade\"", play.Do("click Button230", "show Panel3"));

			// The search tab still shows the earlier result for "Riv", so its add button adds the
			// rival back.
			Assert.Contains("A friend has been added.", play.Do("click TabButton4", "wait 2", "click " + GRID4 + "FriendItem:0000/ButtonAdd", "wait 2", "show PanelAlert"));
			Assert.Contains("Nicknm \"Lv7 Rival\"", play.Do("show Panel3"));
			Assert.DoesNotContain("Exception", play.Log.ToString());
		}
	}

	[Fact]
	public void AFullFriendListRefusesAnAdd()
	{
		using(Play play = new Play())
		{
			Table frnd = play.Server.State["gamefriends"];
			// Columns 0 and 1 of gamefriends are the account and the friend; account 1's row for
			// account 3 is removed so that the rival can be offered for adding.
			frnd.Rows.RemoveAll(r => r[0] == "1" && r[1] == "3");
			// The 29 filler friends, numbered 100 to 128, together with the remaining rows make
			// the list full.
			for(int i = 0; i < 29; i++) frnd.Add(1, 100 + i, "2015-03-03 10:00:00");
			play.SignIn();
			// The rival stays in the list as a non-friend cell, with an add button, at index 0001.
			Assert.Contains("Nicknm \"Lv7 Rival\"", play.Do("send UI Root GoFriends", "wait 2", "show " + GRID3 + "FriendItem:0001"));
			Assert.Contains("Your friend list is full.", play.Do("click " + GRID3 + "FriendItem:0001/ButtonAdd", "wait 2", "show PanelAlert"));
			// The refused add writes no row.
			Assert.Null(frnd.Find("Acnt", 1, "Friend", 3));
		}
	}

	[Fact]
	public void AVisitShowsTheTeamsSupportAndSummonTakeTicketsAndTheExhibitionFightLoads()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			string sRival = play.Do("send UI Root GoFriends", "wait 2", "click " + GRID3 + "FriendItem:0000/ButtonVst", "wait 3", "show UI Root/PanelWindow");
			Assert.Contains("Nickname \"Lv7 Rival\"", sRival);
			// The visited rival's first team member is a Lv11 Paladin.
			Assert.Contains("Charc1\n    Lvl \"Lv11\"\n    Nm \"Paladin\"", sRival);
			Assert.Contains("Label \"My Comrades 2\"", sRival);
			// ChangeTeamRight switches the view to the rival's second team.
			Assert.Contains("Team2 [deck_on]", play.Do("send VisitController ChangeTeamRight", "show Team2"));
			// The Arena fight is refused for this rival from the visit screen.
			Assert.Contains("The friend is not ready to participate in Arena.", play.Do("send VisitController GoPVP", "show PanelAlert"));

			string sSupport = play.Do("click Button230", "click Menu/Support", "wait 2", "show UI Root/PanelWindow/Menu");
			// Cnt reads 5 after the support and 4 after the summon below, so each use lowers it by
			// 1.
			Assert.Contains("Cnt \"5\"", sSupport);
			Assert.Contains("Mark [ico_hero_out_s]", sSupport);

			// Frnd1 opens the comrade's page, where the summon is then tried.
			Assert.Contains("Nickname \"Lv4 Comrade\"", play.Do("click Frnd1", "wait 3", "show Account"));
			string sSummon = play.Do("click Menu/Summon", "wait 2", "show UI Root/PanelWindow");
			Assert.Contains("Cnt \"4\"", sSummon);
			// The label 2 / 3 matches 3 minus the server's MercRentCount of 1.
			Assert.Contains("Rent\n    Label \"2 / 3\"", sSummon);
			Assert.Equal("1", play.Server.State["accounts"].Get(Acnt(play, 4), "MercRentCount"));

			// DelFriend swaps the Account button to AddFriend and empties the heart.
			Assert.Contains("AddFriend\n  Mark [ico_heart_3]", play.Do("send VisitController DelFriend", "wait 2", "show Account"));
			Assert.Contains("Removed from the friend list.", play.Do("show PanelAlert"));
			Assert.Contains("DelFriend\n  Mark [ico_heart_0]", play.Do("click Button230", "send VisitController AddFriend", "wait 2", "show Account"));
			Assert.Contains("A friend has been added.", play.Do("show PanelAlert"));

			string sName = play.Do("click Button230", "send VisitController GoRandom", "wait 3", "show Account/Nickname").Trim();
			// GoRandom visits either account, so both nicknames are accepted.
			Assert.Matches("Nickname \"Lv(7 Rival|4 Comrade)\"", sName);
			// The exhibition fight leaves the visit screen, and the visited nickname appears in
			// the fight.
			string sPvp = play.Do("send VisitController GoPVP", "wait 3", "show");
			Assert.DoesNotContain("VisitController", sPvp);
			Assert.Contains(sName, sPvp);
		}
	}

	[Fact]
	public void SupportAndSummonAreRefusedWithoutTicketsOrTheFriendsRoom()
	{
		using(Play play = new Play())
		{
			// MercRcvCount 3 on account 3 blocks the support, and MercRentCount 3 on account 4
			// blocks the summon, the same 3 as in the 2 / 3 label.
			play.Server.State["accounts"].Set(Acnt(play, 3), "MercRcvCount", 3);
			play.Server.State["accounts"].Set(Acnt(play, 4), "MercRentCount", 3);
			play.SignIn();
			play.Do("send UI Root GoFriends", "wait 2", "click " + GRID3 + "FriendItem:0000/ButtonVst", "wait 3");
			Assert.Contains("The friend cannot receive more supports.", play.Do("click Menu/Support", "wait 2", "show PanelAlert"));
			Assert.Contains("No more Comrade heroes to summon today.", play.Do("click Button230", "click Frnd1", "wait 3", "click Menu/Summon", "wait 2", "show PanelAlert"));
		}
		// A second Play starts from a fresh server state, so the counters set above do not carry
		// over.
		using(Play play = new Play())
		{
			// MercUseCount 6 leaves no Comrade Ticket, and the refusals below leave it unchanged.
			play.Server.State.Set("MercUseCount", 6);
			play.SignIn();
			play.Do("send UI Root GoFriends", "wait 2", "click " + GRID3 + "FriendItem:0000/ButtonVst", "wait 3");
			Assert.Contains("No more Comrade Ticket.", play.Do("click Menu/Support", "wait 2", "show PanelAlert"));
			Assert.Contains("No more Comrade Ticket.", play.Do("click Button230", "click Frnd1", "wait 3", "click Menu/Summon", "wait 2", "show PanelAlert"));
			Assert.Equal("6", play.Server.State.Get("MercUseCount"));
		}
	}

	[Fact]
	public void AFinishedQuestsRewardIsClaimedAndMarked()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			play.Do("send UI Root GoAchieve", "wait 2");
			Assert.Contains("Quest Reward received.", play.Do("click Panel1/PanelView/Grid/AchieveItem:00/Button", "wait 2", "show PanelAlert"));
			// The exact Equal shows that Finish replaces the reward Button once the reward is
			// claimed.
			Assert.Equal("AchieveItem:00\n  LevelBg\n    Level \"Day\"\n  Title \"Daily Hunt\"\n  Cnts \"Defeat 20 monsters today.\"\n  Finish\n", play.Do("show Panel1/PanelView/Grid/AchieveItem:00"));
			// The reward raises the default 50,000 Gold to 50,500.
			Assert.Contains("Label \"50,500\"", play.Do("show TopUI/Gold"));

			// The list is loaded again before the first achievement in tab 2 is claimed.
			play.Do("click Button230", "send AchieveController GetAccountAchieveList", "wait 2", "click Panel2/PanelView/Grid/AchieveItem:00/Button", "wait 2");
			// The claimed achievement moves on to Level 2 instead of being marked finished.
			Assert.Contains("Level \"2\"\n  Title \"Monster Hunter\"", play.Do("show Panel2/PanelView/Grid/AchieveItem:00"));
			// This claim adds 1,000 Gold: 50,500 becomes 51,500.
			Assert.Contains("Label \"51,500\"", play.Do("show TopUI/Gold"));
		}
	}

	[Fact]
	public void ADailyRewardThatDoesNotFitIsRefusedAndStaysClaimable()
	{
		using(Play play = new Play())
		{
			// Daily achievement 3 gets Status R, and the steps below find it claimable at cell 02.
			play.Server.State["achievesdy"].Set(play.Server.State["achievesdy"].Find("AchvNo", 3), "Status", "R");
			// SummonPoint 500, the maximum shown as 200/500 elsewhere, leaves no room for a Social
			// Point reward.
			play.Server.State.Set("SummonPoint", 500);
			play.SignIn();
			Assert.Contains("Social Points are full.", play.Do("send UI Root GoAchieve", "wait 2", "click Panel1/PanelView/Grid/AchieveItem:02/Button", "wait 2", "show PanelAlert"));
			// After the refusal the button and its Social Point icon remain, so the reward can
			// still be claimed.
			Assert.Contains("Button\n  Item [ico_s_pt]", play.Do("show Panel1/PanelView/Grid/AchieveItem:02"));
		}
	}
}
