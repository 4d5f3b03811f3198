/*
 * Checks that a fresh data folder makes the first launch show the tutorial prompt, while a second
 * launch on the same folder shows the play button instead.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void TheFirstLaunchShowsTheTutorialPromptAndTheSecondThePlayButton()
	{
		string data = Player.NewDataFolder();
		string first = Player.Run(data, "look");
		Assert.Contains("panel StartupBehaviour", first);
		Assert.Contains("label \"Touch here to start the tutorial\"", first);
		Assert.DoesNotContain("GoButtonPlay", first);

		// The same data folder is passed again, and two escape presses with waits between them are
		// expected to quit the game.
		string second = Player.Run(data, "look; key escape; wait 1; key escape; wait 1");
		Assert.Contains("panel StartupBehaviour", second);
		Assert.Contains("button SceneMain/TransformPanelMainStartup/GoButtonPlay", second);
		Assert.DoesNotContain("Touch here to start the tutorial", second);
		Assert.Contains("the game quit", second);
	}
}
