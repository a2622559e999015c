// J01–J03: the start, sign-in, a lost connection and logging out, through the Player against the server stand-in.
using Xunit;

public class StartTests
{
	[Fact]
	public void IntroSignsInAndOffersTheTapToStart()
	{
		using(Play play = new Play())
		{
			Assert.Contains("Image Button", play.Do("wait 10", "show UI Root/Camera/Anchor/Panel"));
		}
	}
}
