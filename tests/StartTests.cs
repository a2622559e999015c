// The start, sign-in, a lost connection and logging out, through the Player against the server stand-in.
using Xunit;

public class StartTests
{
	[Fact]
	public void IntroSignsInAndOffersTheTapToStart()
	{
		using(Play play = new Play())
		{
			// The intro signs in by itself within the 10-second wait and then shows the
			// tap-to-start image button.
			Assert.Contains("Image Button", play.Do("wait 10", "show UI Root/Camera/Anchor/Panel"));

			// Tapping BG enters the lobby, whose top bar is then read.
			string sTop = play.Do("click BG", "wait 5", "show Account/Nickname", "show TopUI/Gold", "show TopUI/Diamond", "show TopUI/Wing");
			Assert.Contains("Nickname \"Allstar\"", sTop);
			// The expected Gold text uses the server value with a thousands separator, for example
			// 50000 → "50,000".
			Assert.Contains("Gold\n  Label \"" + int.Parse(play.Server.State.Get("Gold")).ToString("###,##0") + "\"", sTop);
			Assert.Contains("Diamond\n  Label \"0\"", sTop);
			Assert.Contains("Wing\n  Label \"" + play.Server.State.Get("Wing") + "/" + play.Server.State.Get("WingMax") + "\"", sTop);
		}
	}

	[Fact]
	public void ADeviceWithCommaDecimalsSignsInAndReadsTheServersNumbers()
	{
		// The second argument sets a French locale, where the comma is the decimal separator.
		using(Play play = new Play(null, "fr_FR.UTF-8"))
		{
			play.SignIn();
			// Gold is still formatted as 50,000 and no exception is logged, so the server's
			// numbers are read the same way under this locale.
			Assert.Contains("Gold\n  Label \"50,000\"", play.Do("show TopUI/Gold"));
			Assert.DoesNotContain("Exception", play.Log.ToString());
		}
	}

	[Fact]
	public void ALostConnectionResendsOnYesAndOnNoRestartsOrQuitsInIntro()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			play.Server.Stop();
			// With the server stopped, the reconnect question appears within the 125-second wait.
			Assert.Contains("Connection Lost. Reconnect?", play.Do("wait 125", "show PanelAlert"));

			// The new server is started on the same Url with the same State, so the account data
			// carries over.
			play.Server = GameServer.Start(play.Url, play.Server.State);
			// Yes resends the request, and the alert is gone.
			Assert.DoesNotContain("Connection Lost", play.Do("click ButtonYes", "wait 1", "show"));

			play.Server.Stop();
			// The wait lets the next connection loss be detected before the server comes back.
			play.Do("wait 120");
			play.Server = GameServer.Start(play.Url, play.Server.State);
			// No in the lobby restarts into the intro with its image button.
			Assert.Contains("Image Button", play.Do("click ButtonNo", "wait 10", "show"));
		}
		using(Play play = new Play())
		{
			// With GameDown set before sign-in, the connection fails while still in the intro.
			play.Server.State.GameDown = true;
			Assert.Contains("Connection Lost. Reconnect?", play.Do("wait 5", "show PanelAlert"));
			play.Do("click ButtonNo");
			// No in the intro quits the game rather than restarting it.
			Assert.True(play.Exited);
		}
	}

	[Fact]
	public void LoggingOutReturnsToIntroAndAsksToLogIn()
	{
		using(Play play = new Play())
		{
			play.SignIn();
			// The logout returns to the intro, which asks for a login with its login button.
			string sIntro = play.Do("send UI Root MobbloLogout", "wait 5", "show");
			Assert.Contains("Please login.", sIntro);
			Assert.Contains("MobbloButton", sIntro);
		}
	}
}
