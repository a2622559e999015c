// The tutorial of a new account (Tutorial "N"), through the Player against the server stand-in: the lessons of
// "a03_tutorial", the first dungeon its portal leads to, and back in "main" with the tutorial done.
using Xunit;

public class TutorialTests
{
	const string NEXT = "click PanelTutorial/Text/Button", LABEL = "show PanelTutorial/Text/Label";

	[Fact]
	public void ANewAccountLearnsEachLessonClearsTheFirstDungeonAndIsBackInMain()
	{
		using(Play play = new Play("2"))
		{
			play.SignIn();
			Assert.Contains("I am Batty", play.Do("wait 7", LABEL));
			Assert.StartsWith("Complete", play.Do(NEXT, "wait 3", NEXT, "wait 3", NEXT, "wait 1", "tap Arrow1/Plane", "wait 5", "show Panel/Complete"));
			Assert.Contains("not found", play.Do("send UI Root GoNextStep", "wait 3", NEXT, "wait 1", "tap TutoMonster(Clone)/001_slime(Clone)", "wait 8", "show TutoMonster(Clone)"));
			Assert.Contains("too many of them", play.Do("send UI Root GoNextStep", "wait 3", NEXT, "wait 1", "click Panel/Attack", "wait 4", LABEL));
			Assert.Contains("easy button", play.Do(NEXT, "wait 1", "click Panel/SkillButton1", "wait 3", "send UI Root GoNextStep", "wait 3", LABEL));
			Assert.Contains("Background [img_archer]", play.Do(NEXT, "wait 3", NEXT, "wait 3", NEXT, "wait 1", "click Panel/Char2:2", "wait 2", "show Panel/Char1:2"));
			Assert.Contains("portal", play.Do("send UI Root GoNextStep", "wait 3", LABEL));

			Assert.Contains("auto-combat", play.Do(NEXT, "wait 1", "tap Arrow2/Plane", "wait 15", LABEL));
			Assert.Contains("ready for the real adventure", play.Do(NEXT, "wait 3", NEXT, "wait 120", LABEL));
			Assert.Equal("Y", play.Server.State.Get("Tutorial"));
			Assert.StartsWith("MainController", play.Do(NEXT, "wait 3", NEXT, "wait 8", "show MainController"));
		}
	}
}
