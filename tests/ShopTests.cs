// The shop "shop" (CShopController, StoreKit) and the post box "post" (CPostBoxController, PostBoxCell), through the Player against the server stand-in.
using System.Threading;
using Xunit;

public class ShopTests
{
	/// <summary>Starts the game (paid cash raised before the start), signs in and opens the shop or the post box as the lobby's buttons do.</summary>
	static Play Open(string sGo, int nCash = 0)
	{
		Play play = new Play();
		// Cash is set before SignIn so that the client reads the raised amount when it loads the
		// account.
		play.Server.State.Cash = nCash;
		play.SignIn();
		// sGo is a UI Root message name such as GoShop or GoPost.
		play.Do("send UI Root " + sGo, "wait 1");
		return play;
	}

	/// <summary>A tap on the goods' Buy button (ShopItem:NNNNN:GoodsNo of the tab shown); gives the alert it brings, then closes it.</summary>
	static string Buy(Play play, string sItem, float fWait = 1)
	{
		// The item key is "tab:goods" as the shop names its cells; the alert's text is captured
		// before it is closed, so the next Buy starts with no alert open.
		return play.Do("click ShopItem:" + sItem + "/SpriteBg/Button230", "wait " + fWait, "show PanelAlert/Bg/Sprite/Label", "click PanelAlert/Bg/Sprite/Button230");
	}

	static int Heroes(Play play)
	{
		// Counts account 1's hero rows on the server; tests compare it before and after a purchase
		// or post.
		return play.Server.State["heroes"].Where("Acnt", 1).Count;
	}

	[Fact]
	public void GoodsPaidInGameArriveAndTakeTheirPrice()
	{
		using(Play play = new Play())
		{
			// Summoning costs 100 Social Points here: 500 becomes the 400/500 shown after the
			// summon.
			play.Server.State.Set("SummonPoint", 500);
			play.SignIn();
			int nHeroes = Heroes(play);
			// Goods 1 on tab 0 is the summon; its hero window is closed with SpriteClose so that
			// the tab buttons can be reached again.
			string sSummon = play.Do("send UI Root GoShop", "wait 1", "click ShopItem:00000:1/SpriteBg/Button230", "wait 3", "show HeroBg/Nm", "show SPoint", "click SpriteClose");
			// The new hero's name can vary, so only the Lv1 prefix is checked.
			Assert.Contains("Nm \"[f7a60a]Lv1[-] ", sSummon);
			Assert.Contains("Label \"400/500\"", sSummon);
			Assert.Equal(nHeroes + 1, Heroes(play));

			// The tab is switched first, so that Buy finds the goods cell on that tab; the two
			// outputs are joined only for the assertion.
			Assert.Contains("\"Purchased 1000 Golds.\"", play.Do("click Tab2") + Buy(play, "00004:13"));
			Assert.Contains("\"Purchased 1 Wings.\"", play.Do("click Tab3") + Buy(play, "00006:22"));
			// Buying 1 Wing leaves 6, so the account held 5 before.
			Assert.Equal("6", play.Server.State.Get("Wing"));
			Assert.Contains("\"Purchased 20 Crystals.\"", play.Do("click Tab5") + Buy(play, "00012:42"));
			Assert.Contains("\"EXP bonus is now active.\"", play.Do("click Tab4") + Buy(play, "00010:36"));
			Assert.Contains("\"The maximum Hero Slots have been increased.\"", Buy(play, "00008:32"));
			// After the purchase the server holds MaxSlot 34, while the label on the goods reads
			// 34 → 38.
			Assert.Contains("Label \"Hero Slots 34 → 38.\"", play.Do("show ShopItem:00008:32/SpriteBg/Label"));
			// Get returns the stored strings, so the values are compared as text.
			Assert.Equal(new[] { "28000", "200", "34" }, new[] { play.Server.State.Get("Gold"), play.Server.State.Get("SummonPoint"), play.Server.State.Get("MaxSlot") });
			// The top bar shows Gold with a thousands separator: 28000 becomes "28,000".
			Assert.Contains("Label \"28,000\"", play.Do("show TopUI/Gold"));
		}
	}

	[Fact]
	public void GoodsPaidInDiamondsAreDeliveredFromPaidCashAndRefusedOnceItIsSpent()
	{
		using(Play play = Open("GoShop", 65))
		{
			int nHeroes = Heroes(play);
			Assert.Contains("Nm \"[f7a60a]Lv1[-] ", play.Do("click ShopItem:00001:2/SpriteBg/Button230", "wait 3", "show HeroBg/Nm", "click SpriteClose"));
			Assert.Equal(nHeroes + 1, Heroes(play));
			Assert.Contains("\"Purchased 10000 Golds.\"", play.Do("click Tab2") + Buy(play, "00002:11"));
			Assert.Contains("\"Purchased 5 Wings.\"", play.Do("click Tab3") + Buy(play, "00005:21"));
			Assert.Contains("\"The maximum Wings capacity increased.\"", play.Do("click Tab4") + Buy(play, "00007:31"));
			// The 65 Diamonds are spent to 0 across the four purchases; Gold goes from the default
			// 50,000 plus the 10,000 bought to 60000, and Wing from 5 plus 5 to 10.
			Assert.Equal(new[] { "0", "60000", "10", "6" }, new[] { play.Server.State.Get("Cash"), play.Server.State.Get("Gold"), play.Server.State.Get("Wing"), play.Server.State.Get("WingMax") });
			Assert.Contains("Label \"0\"", play.Do("show TopUI/Diamond"));

			// With Cash at 0, both the summon and the Gold goods are refused.
			Assert.Contains("\"Not enough Diamonds.\"", play.Do("click Tab1") + Buy(play, "00001:2"));
			Assert.Contains("\"Not enough Diamonds.\"", play.Do("click Tab2") + Buy(play, "00002:11"));
			// A refused summon adds no hero, so the count stays one above the start.
			Assert.Equal(nHeroes + 1, Heroes(play));
		}
	}

	[Fact]
	public void BuyingDiamondsWithMoneyStaysRefused()
	{
		using(Play play = Open("GoShop"))
		{
			// Goods on tab 9 are priced in money rather than Diamonds.
			Assert.Contains("Dia \"₩3,000\"", play.Do("click Tab9", "show ShopItem:00013:91"));
			// No alert appears for a money purchase, so the show step in Buy reports it as not
			// found.
			Assert.Contains("not found: PanelAlert", Buy(play, "00013:91"));
			// The refusal is only logged, and possibly after Buy returns, so the log is polled for
			// up to 5000 ms.
			Assert.True(SpinWait.SpinUntil(() => play.Log.ToString().Contains("Not allowed in unity player!!!"), 5000));
			// No transaction is recorded and the paid cash stays 0.
			Assert.Empty(play.Server.State.Trans.Rows);
			Assert.Equal(0, play.Server.State.Cash);
		}
	}

	[Fact]
	public void PostsAreReceivedOneByOneUntilTheBoxIsEmpty()
	{
		using(Play play = new Play())
		{
			// Social Points start at 0, so the post of 400 Social Points fits and ends at 400.
			play.Server.State.Set("SummonPoint", 0);
			play.SignIn();
			int nHeroes = Heroes(play);
			string sList = play.Do("send UI Root GoPost", "wait 1", "show PanelView/Grid");
			// Posts are listed by index; the Archer is at 002 and the Crystals at 003.
			Assert.Contains("002:PostItem\n    Button\n    ItemImg [shop_1]\n    ItemName \"Archer (x1)\"", sList);
			Assert.Contains("003:PostItem\n    Button\n    ItemImg [jwl]\n    ItemName \"Crystal (x100)\"", sList);

			Assert.Contains("Nm \"[f7a60a]Lv1[-] Archer\"", play.Do("click 002:PostItem/Button", "wait 3", "show HeroBg/Nm", "click SpriteClose"));
			Assert.Equal(nHeroes + 1, Heroes(play));
			// Receiving post 002 removes it, and the Crystal post moves up into index 002.
			Assert.Contains("002:PostItem\n    Button\n    ItemImg [jwl]", play.Do("show PanelView/Grid"));
			play.Do("click 002:PostItem/Button", "wait 1");
			// Column 2 of the inventory row is the count; 400 after receiving 100 means 300 were
			// held before.
			Assert.Equal("400", play.Server.State["inventory"].Find("Acnt", 1, "ItemCd", 10000)[2]);
			Assert.DoesNotContain("Crystal", play.Do("show PanelView/Grid"));

			// Each receipt moves the next post into index 000, so three taps on 000 empty the box
			// and NoPost is shown.
			Assert.Contains("NoPost", play.Do("click 000:PostItem/Button", "wait 1", "click 000:PostItem/Button", "wait 1", "click 000:PostItem/Button", "wait 1", "show Panel"));
			// SummonPoint ends at 400 from the Social Point post, starting from the 0 set above.
			Assert.Equal(new[] { "56000", "400" }, new[] { play.Server.State.Get("Gold"), play.Server.State.Get("SummonPoint") });
		}
	}

	[Fact]
	public void APostThatDoesNotFitStaysAndSaysWhy()
	{
		using(Play play = new Play())
		{
			// MaxSlot is set to the current hero count before SignIn, so the Archer post finds no
			// free hero slot.
			play.Server.State.Set("MaxSlot", Heroes(play));
			play.SignIn();
			play.Do("send UI Root GoPost", "wait 1");
			Assert.Contains("\"Hero Slots are full.\"", play.Do("click 002:PostItem/Button", "wait 1", "show PanelAlert", "click Button230"));
			// The account's default Social Points leave no room for the post's 400.
			Assert.Contains("\"Social Points are full.\"", play.Do("click 001:PostItem/Button", "wait 1", "show PanelAlert", "click Button230"));
			// Both refused posts stay in the list with their original names and counts.
			string sList = play.Do("show PanelView/Grid");
			Assert.Contains("\"Archer (x1)\"", sList);
			Assert.Contains("\"Social Point (x400)\"", sList);
		}
	}
}
