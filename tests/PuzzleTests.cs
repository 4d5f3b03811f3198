using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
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
		// The time (off by default) and the description are not shown while playing.
		Assert.DoesNotContain("label \"00:00\"", started);
		Assert.DoesNotContain("Your first puzzle", started);

		player.SolvePuzzle();
		player.Send("wait 3");
		string finished = string.Join("\n", player.Send("look"));
		Assert.Contains("panel FinishedMenuBehaviour", finished);
		Assert.Contains("TransformPanelBarFinishedMenu/ButtonNext", finished);
		Assert.DoesNotContain("Drag the pieces into place", finished);
		Assert.DoesNotContain("Your first puzzle", finished);
		// A tap on the finished board shows its description.
		player.Send("tap 300 600");
		Assert.Contains("label \"Your first puzzle: drag the pieces into place.\"", string.Join("\n", player.Send("look")));
	}
}

public class PackPuzzleTests
{
	static Dictionary<string, (int x, int y, bool locked)> Pieces(List<string> seen)
	{
		return seen.Select(l => Regex.Match(l, @"^piece (\S+) at \((-?\d+), (-?\d+)\)( locked)?$")).Where(m => m.Success)
			.ToDictionary(m => m.Groups[1].Value, m => (int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), m.Groups[4].Success));
	}

	// A 5 x 5 puzzle of the Samples pack, from the picture server, on a second launch.
	static Player StartSamplePuzzle(FileServer server, string options = "wait 0")
	{
		server.PutPuzzle("sample", "sample-001");
		Player player = new Player(Player.LaunchedBefore(), server.HostsOption);
		foreach (string command in ("click GoButtonPlay; wait 2; click Item-001/UiItem; wait 2; click Item-000/UiItem; wait 2; " + options + "; click ButtonPlay; wait 5").Split("; "))
		{
			player.Send(command);
		}
		return player;
	}

	[Fact]
	public void ThePuzzleMenusScatterMovesTheFreePieces()
	{
		using FileServer server = new FileServer();
		using Player player = StartSamplePuzzle(server);
		Dictionary<string, (int x, int y, bool locked)> before = Pieces(player.Send("look"));
		Assert.Equal(25, before.Count);
		player.Send("click GoButtonPuzzleMenu");
		player.Send("wait 1");
		player.Send("click ButtonMovePieces");
		player.Send("wait 3");
		Dictionary<string, (int x, int y, bool locked)> after = Pieces(player.Send("look"));
		Assert.True(after.Count(p => p.Value != before[p.Key]) > 20);
	}

	[Fact]
	public void WithRotationOnPiecesStartTurnedAndATapTurnsOneAQuarterOn()
	{
		using FileServer server = new FileServer();
		// Four pieces, so that none lies over another.
		using Player player = StartSamplePuzzle(server, "slide ScrollBarSize 0; click ItemCheckboxRotate");
		List<string> turned = player.Send("look").Where(l => l.Contains(" turned ")).ToList();
		Assert.NotEmpty(turned);
		Match piece = Regex.Match(turned[0], @"^piece (\S+) at \((-?\d+), (-?\d+)\) turned (\d+)");
		player.Send("click GoButtonOK");
		player.Send("tap " + piece.Groups[2].Value + " " + piece.Groups[3].Value);
		player.Send("wait 1");
		string after = player.Send("look").Single(l => l.StartsWith("piece " + piece.Groups[1].Value + " "));
		int angle = (int.Parse(piece.Groups[4].Value) + 90) % 360;
		Assert.Equal(angle == 0 ? "" : " turned " + angle, Regex.Match(after, @"( turned \d+)?$").Value);
	}

	// Drags the piece from where it is by the given offset; a piece lying over it is first put aside.
	static Dictionary<string, (int x, int y, bool locked)> Move(Player player, string piece, int dx, int dy)
	{
		Dictionary<string, (int x, int y, bool locked)> before = Pieces(player.Send("look"));
		for (int tries = 0; tries < 8; tries++)
		{
			(int x, int y, bool locked) from = before[piece];
			player.Send("drag " + from.x + " " + from.y + " " + (from.x + dx) + " " + (from.y + dy));
			Dictionary<string, (int x, int y, bool locked)> after = Pieces(player.Send("look"));
			if (after[piece] != before[piece])
			{
				return after;
			}
			string moved = after.Keys.First(k => after[k] != before[k]);
			player.Send("drag " + after[moved].x + " " + after[moved].y + " " + (300 + 70 * tries) + " 150");
			before = Pieces(player.Send("look"));
		}
		throw new Xunit.Sdk.XunitException(piece + " could not be taken");
	}

	[Fact]
	public void NeighboursSnapIntoAGroupThatLocksAtItsPlaceWhileAFarPieceStaysFree()
	{
		using FileServer server = new FileServer();
		using Player player = StartSamplePuzzle(server);
		Dictionary<string, (int x, int y, bool locked)> start = Pieces(player.Send("look"));
		Dictionary<string, (int x, int y, bool locked)> now = Move(player, "01x01", 480 - start["01x01"].x, 420 - start["01x01"].y);
		(int x, int y, bool locked) left = now["01x01"];
		// A piece dropped far from its neighbours stays free.
		Assert.False(now["01x01"].locked);
		// Dropped a little off its neighbour's side (a cell of the 5 x 5 puzzle is 120 pixels), it snaps to it.
		now = Move(player, "02x01", left.x + 125 - now["02x01"].x, left.y - 4 - now["02x01"].y);
		Assert.Equal((now["01x01"].x + 120, now["01x01"].y, false), now["02x01"]);

		// Dragging one drags the group; at its place on the board (from (212, 684)) the group locks.
		player.Send("drag " + now["01x01"].x + " " + now["01x01"].y + " 395 500");
		now = Pieces(player.Send("look"));
		Assert.Equal((392, 504, true), now["01x01"]);
		Assert.Equal((512, 504, true), now["02x01"]);
		Assert.Equal(23, now.Values.Count(v => !v.locked));

		// With the time shown, the clock stands still while the game is in the background.
		foreach (string command in "click GoButtonMenu; wait 1; click TransformPanelBarGameMenu/ButtonOptions; wait 1; click ItemCheckboxTime; click ButtonClose; wait 2".Split("; "))
		{
			player.Send(command);
		}
		string time = Regex.Match(string.Join("\n", player.Send("look")), "label \"00:0\\d\"").Value;
		Assert.NotEmpty(time);
		player.Send("pause");
		player.Send("wait 10");
		player.Send("resume");
		Assert.Contains(time, string.Join("\n", player.Send("look")));
	}
}
