using Xunit;

public class PuzzleTests
{
	[Fact]
	public void TheTutorialPuzzleIsFinishedByDraggingItsPiecesToTheirPlaces()
	{
		using Player player = new Player(Player.NewDataFolder());
		player.Send("click ButtonTutorialMessage");
		player.Send("wait 5");
		string started = string.Join("\n", player.Send("look"));
		Assert.Contains("label \"Drag the pieces into place. Pinch to zoom.\"", started);
		Assert.Contains("pieces: 9, locked: 0", started);

		player.SolvePuzzle();
		player.Send("wait 3");
		string finished = string.Join("\n", player.Send("look"));
		Assert.Contains("panel FinishedMenuBehaviour", finished);
		Assert.Contains("TransformPanelBarFinishedMenu/ButtonNext", finished);
		Assert.DoesNotContain("Drag the pieces into place", finished);
	}
}
