/*
 * Plays pack puzzles through Player with a FileServer standing for the picture server, then checks
 * what the game cached in its data folder; the last tests call the download, cache and in-progress
 * rules directly. Pictures are JPGs of known sizes, so the game's size check and its crop can be
 * tested. Taps follow the pack grid, whose three columns are at x 236, 512 and 788, so a pack's
 * position shifts when another group is shown before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Packs, pictures from the picture server, the daily puzzle, games in progress and the custom photo.
public class PacksTests
{
	/// <summary>
	/// Same folder as FileServer.ASSETS.
	/// </summary>
	const string Assets = "app/assets/jigsawpuzzleepic/";

	/// <summary>
	/// Red is the column and green the row, cast to byte so they wrap past 255: pixel 601 of a
	/// 600-wide picture is (1, 1, 90), and column 300 gives red 44.
	/// </summary>
	static byte[] Picture(int width, int height)
	{
		Texture2D texture = new Texture2D(width, height);
		Color32[] pixels = new Color32[width * height];
		for (int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = new Color32((byte)(i % width), (byte)(i / width), 90, 255);
		}
		texture.SetPixels32(pixels);
		return texture.EncodeToJPG();
	}

	// The picture server with the Samples pack: sample-002 has no main picture, sample-003 a wrong-sized one.
	static FileServer SampleServer()
	{
		FileServer server = new FileServer();
		server.Put(Assets + "puzzles/sample/preview.jpg", Picture(200, 200));
		// Previews for sample-001 to sample-012; ToString("000") pads, so 1 gives "001".
		for (int i = 1; i <= 12; i++)
		{
			server.Put(Assets + "puzzles/sample/sample-" + i.ToString("000") + "-preview.jpg", Picture(150, 150));
		}
		server.Put(Assets + "puzzles/sample/sample-001.jpg", Picture(600, 600));
		server.Put(Assets + "puzzles/sample/sample-003.jpg", Picture(500, 500));
		return server;
	}

	static string Text(List<string> lines)
	{
		return string.Join("\n", lines);
	}

	[Fact]
	public void APackPuzzleIsChosenAndPlayedWithPicturesFromTheServerAndACachedPictureServesTheNextLaunch()
	{
		string data = Player.Tutored();
		using FileServer server = SampleServer();
		using (Player player = new Player(data, server.HostsOption))
		{
			player.Send("click GoButtonPlay");
			player.Send("wait 2");
			string root = Text(player.Send("look"));
			// The root list puts the daily puzzle in the first column and the Samples pack in the
			// second.
			Assert.Contains("label \"Daily Puzzle\" at (236, 342)", root);
			Assert.Contains("label \"Samples\" at (512, 342)", root);
			// Inside the pack the tiles keep the same columns: 236 is sample-001, 512 sample-002
			// and 788 sample-003.
			player.Send("tap 512 342");
			Assert.Contains("label \"Samples\"", player.LookUntil("label \"Samples\""));

			// sample-002: missing on the server; sample-003: 500 x 500.
			player.Send("tap 512 342");
			Assert.Contains("label \"The puzzle could not be downloaded.\"", player.LookUntil("label \"The puzzle could not be downloaded.\""));
			player.Send("click ButtonPanelBarBack");
			player.Send("tap 788 342");
			Assert.Contains("label \"The puzzle could not be downloaded.\"", player.LookUntil("label \"The puzzle could not be downloaded.\""));
			player.Send("click ButtonPanelBarBack");

			player.Send("tap 236 342");
			player.Send("wait 2");
			string options = Text(player.Send("look"));
			// Sample-001 has a 600 x 600 picture, so it opens the game options with 25 pieces by
			// default.
			Assert.Contains("label \"Pieces: 25\"", options);
			Assert.Contains("slider SceneMain/TransformPanelMainPacks/GoGameOptions/ScrollBarSize", options);
			Assert.DoesNotContain("could not be downloaded", options);
			// The slider at 0.15 gives 9 pieces, the 3 x 3 board.
			player.Send("slide ScrollBarSize 0.15");
			Assert.Contains("label \"Pieces: 9\"", Text(player.Send("look")));
			player.Send("click GoGameOptions/ButtonPlay");
			Assert.Contains("pieces: 9, locked: 0", player.LookUntil("pieces: 9, locked: 0"));
			// The next puzzle's picture, now on the server, is fetched when this one is finished.
			server.Put(Assets + "puzzles/sample/sample-002.jpg", Picture(600, 600));
			player.SolvePuzzle();
			Assert.Contains("panel FinishedMenuBehaviour", player.LookUntil("panel FinishedMenuBehaviour"));
			player.Send("wait 2");
			player.Close();
		}
		Assert.True(File.Exists(Path.Combine(data, "puzzles/sample/sample-002.bin")));
		Assert.True(File.Exists(Path.Combine(data, "puzzles/sample/sample-001.bin")));
		// The preview of sample-005, never opened, is cached too, while sample-003's wrong-sized
		// picture is not kept.
		Assert.True(File.Exists(Path.Combine(data, "puzzles/sample/sample-005-preview.bin")));
		Assert.False(File.Exists(Path.Combine(data, "puzzles/sample/sample-003.bin")));

		// The server no longer has the picture: it comes from the cache on disk.
		File.Delete(Path.Combine(server.Folder, Assets + "puzzles/sample/sample-001.jpg"));
		using Player later = new Player(data, server.HostsOption);
		later.Send("click GoButtonPlay");
		later.Send("wait 2");
		later.Send("tap 512 342");
		later.Send("wait 2");
		later.Send("tap 236 342");
		later.Send("wait 2");
		later.Send("click GoGameOptions/ButtonPlay");
		// With the picture gone from the server, a board means the cached copy was used; the
		// 9-piece size chosen earlier is not carried over.
		Assert.Contains("pieces: 25, locked: 0", later.LookUntil("pieces: 25, locked: 0"));
	}

	[Fact]
	public void TodaysDailyPuzzlePlays()
	{
		string data = Player.Tutored();
		// Whole days since the fixed start, plus one, modulo NUM_DAILY; a remainder of 0 picks
		// file 499. For 10.7 days the cast gives 10, so with NUM_DAILY above 11 the file is
		// daily-011.
		int day = ((int)(DateTime.Now - new DateTime(2014, 12, 27)).TotalDays + 1) % PacksBehaviour.NUM_DAILY;
		string daily = "puzzles/daily/daily-" + (day == 0 ? 499 : day).ToString("000");
		using FileServer server = new FileServer();
		server.Put(Assets + daily + ".jpg", Picture(600, 600));
		server.Put(Assets + daily + "-preview.jpg", Picture(150, 150));
		using Player player = new Player(data, server.HostsOption);
		player.Send("click GoButtonPlay");
		player.Send("wait 2");
		// The daily puzzle is the first tile of the root list.
		player.Send("tap 236 342");
		player.Send("wait 2");
		// 0.25 on the size slider gives 16 pieces.
		player.Send("slide ScrollBarSize 0.25");
		Assert.Contains("label \"Pieces: 16\"", Text(player.Send("look")));
		player.Send("click GoGameOptions/ButtonPlay");
		Assert.Contains("pieces: 16, locked: 0", player.LookUntil("pieces: 16, locked: 0"));
		player.Close();
		Assert.True(File.Exists(Path.Combine(data, daily + ".bin")));
	}

	[Fact]
	public void AGameLeftHalfDoneResumesIsListedInProgressAndIsDeletedInEditMode()
	{
		string data = Player.Tutored();
		using FileServer server = SampleServer();
		using (Player player = new Player(data, server.HostsOption))
		{
			player.Send("click GoButtonPlay");
			player.Send("wait 2");
			player.Send("tap 512 342");
			player.Send("wait 2");
			player.Send("tap 236 342");
			player.Send("wait 2");
			player.Send("slide ScrollBarSize 0.15");
			player.Send("click GoGameOptions/ButtonPlay");
			player.LookUntil("pieces: 9, locked: 0");
			player.Send("wait 3");
			// One piece placed gives the saved game progress to resume.
			DragOnePieceHome(player);
			Assert.Contains("pieces: 9, locked: 1", Text(player.Send("look")));
			player.Send("quit");
			player.Close();
		}

		using Player again = new Player(data, server.HostsOption);
		// Relaunching goes straight back into the unfinished game with its locked piece.
		Assert.Contains("pieces: 9, locked: 1", again.LookUntil("pieces: 9, locked: 1"));
		again.Send("click GoButtonMenu");
		again.Send("wait 1");
		again.Send("click TransformPanelBarGameMenu/ButtonPuzzles");
		// The In Progress group takes the first tile, moving Daily to 512 and Samples to 788.
		Assert.Contains("label \"In Progress\" at (236, 342)", again.LookUntil("label \"In Progress\" at (236, 342)"));
		again.Send("tap 236 342");
		// One of 9 pieces placed shows as 11%.
		Assert.Contains("label \"11%\"", again.LookUntil("label \"11%\""));

		// Started again from its pack, it asks: continue or start new.
		again.Send("click ButtonPanelBarBack");
		// Samples is now at 788; sample-001 is still its first tile.
		again.Send("tap 788 342");
		again.Send("wait 1");
		again.Send("tap 236 342");
		again.Send("wait 2");
		again.Send("click GoGameOptions/ButtonPlay");
		Assert.Contains("label \"This puzzle is in progress. Continue it or start a new game?\"", Text(again.Send("look")));
		// Confirm continues the saved game, keeping its locked piece.
		again.Send("click GoButtonConfirm");
		Assert.Contains("pieces: 9, locked: 1", again.LookUntil("pieces: 9, locked: 1"));

		// Back in the list it was continued from: edit mode deletes it.
		again.Send("click GoButtonMenu");
		again.Send("wait 1");
		again.Send("click TransformPanelBarGameMenu/ButtonPuzzles");
		again.Send("wait 2");
		Assert.Contains("label \"Edit\"", Text(again.Send("look")));
		again.Send("click ButtonEdit");
		// Deleting the one game in progress removes the group, so Daily returns to the first tile.
		again.Send("click GoButtonDelete");
		again.Send("click GoButtonConfirm");
		again.Send("wait 1");
		string after = Text(again.Send("look"));
		Assert.DoesNotContain("In Progress", after);
		Assert.DoesNotContain("%\"", after);
		Assert.Contains("label \"Daily Puzzle\" at (236, 342)", after);
	}

	// Drags one piece that lies alone (not under another) to its place on the 3 x 3 board.
	static void DragOnePieceHome(Player player)
	{
		List<string> seen = player.Send("look");
		Match board = seen.Select(l => Regex.Match(l, @"^board from \((-?\d+), (-?\d+)\) to \((-?\d+), (-?\d+)\)")).First(m => m.Success);
		List<Match> pieces = seen.Select(l => Regex.Match(l, @"^piece (\d+)x(\d+) at (\((-?\d+), (-?\d+)\))$")).Where(m => m.Success).ToList();
		// A piece is taken only if no other piece shares its printed position, so it is not one of
		// a stack; First throws if none is alone.
		Match piece = pieces.First(p => pieces.Count(q => q.Groups[3].Value == p.Groups[3].Value) == 1);
		int[] b = Enumerable.Range(1, 4).Select(i => int.Parse(board.Groups[i].Value)).ToArray();
		// Centre of column c and row r of the 3 x 3 board, at one, three or five sixths of the way
		// across, with integer division. With a board from (100, 400) to (400, 100), piece 2x0
		// goes to x 100 + 300 * 5 / 6 = 350 and y 400 - 300 * 1 / 6 = 350.
		int x = b[0] + (b[2] - b[0]) * (2 * int.Parse(piece.Groups[1].Value) + 1) / 6;
		int y = b[1] - (b[1] - b[3]) * (2 * int.Parse(piece.Groups[2].Value) + 1) / 6;
		// The drag starts at the piece's printed position.
		player.Send("drag " + piece.Groups[4].Value + " " + piece.Groups[5].Value + " " + x + " " + y);
		player.Send("wait 1");
	}

	[Fact]
	public void ACustomPhotoIsCroppedFromTheAlbumAndWithoutPremiumPlayLeadsToThePremiumPack()
	{
		string data = Player.Tutored();
		string photo = Path.Combine(data, "album.jpg");
		// A non-square 800 x 500 photo; the cached custom picture must come out 600 x 600.
		File.WriteAllBytes(photo, Picture(800, 500));
		using Player player = new Player(data);
		player.Send("click GoButtonPlay");
		player.Send("wait 2");
		player.Send("slide GoPacksList/Scrollbar 1");
		Assert.Contains("label \"My Photos\" at (788, 334)", Text(player.Send("look")));
		player.Send("tap 788 334");
		player.Send("wait 1");
		player.Send("click GoButtonCustomPhoto");
		// Cancelling the album leaves the prompt and writes no custom picture.
		player.Send("album cancel");
		string cancelled = Text(player.Send("look"));
		Assert.Contains("label \"Choose a photo to make your own puzzle.\"", cancelled);
		Assert.Contains("label \"Upgrade\"", cancelled);
		Assert.False(File.Exists(Path.Combine(data, "puzzles/custom.bin")));

		player.Send("click GoButtonCustomPhoto");
		player.Send("album " + photo);
		Assert.DoesNotContain("Choose a photo", Text(player.Send("look")));
		Texture2D cropped = new Texture2D(1, 1);
		cropped.LoadImage(File.ReadAllBytes(Path.Combine(data, "puzzles/custom.bin")));
		Assert.Equal((600, 600), (cropped.width, cropped.height));

		player.Send("click GoGameOptions/ButtonPlay");
		player.Send("wait 1");
		string premium = Text(player.Send("look"));
		// Without premium, Play opens the Premium pack instead of a board, so no pieces are shown.
		Assert.Contains("label \"Premium\"", premium);
		Assert.Contains("pieces: 0, locked: 0", premium);
	}

	[Fact]
	public void AnAlbumAnswerGivenWhileTheGameStartsOpensMyPhotosWithThePhotoCropped()
	{
		string data = Player.Tutored();
		string photo = Path.Combine(data, "album.jpg");
		File.WriteAllBytes(photo, Picture(800, 500));
		// The --album option gives the album's answer while the game is starting; the game must
		// then open the packs with My Photos and the cropped picture.
		string seen = Player.Run(data, "wait 1; look", "--album " + photo);
		Assert.Contains("panel PacksBehaviour", seen);
		Assert.Contains("button SceneMain/TransformPanelMainPacks/GoButtonCustomPhoto", seen);
		Assert.Contains("label \"Upgrade\"", seen);
		Texture2D cropped = new Texture2D(1, 1);
		cropped.LoadImage(File.ReadAllBytes(Path.Combine(data, "puzzles/custom.bin")));
		Assert.Equal((600, 600), (cropped.width, cropped.height));
	}

	[Fact]
	public void ManageHidesAPackAndShowsItAgain()
	{
		// After scrolling to the end, the tap at (236, 20) opens the manage view, and each tap at
		// (512, 300) toggles Great Nature between hidden and shown.
		string[] looks = Player.Run(Player.LaunchedBefore(), "click GoButtonPlay; wait 2; slide GoPacksList/Scrollbar 1; tap 236 20; wait 2; tap 512 300; wait 1; look; tap 512 300; wait 1; look").Split("pieces: ");
		Assert.Contains("label \"Hidden\" at (512, 300)", looks[0]);
		Assert.Contains("label \"Great Nature\" at (512, 300)", looks[1]);
		Assert.DoesNotContain("Hidden", looks[1]);
	}

	[Fact]
	public void OnlyAMainPictureOfExactlyPuzzleSizeIsTaken()
	{
		Assert.True(PackDownloadManager.CheckMainTextureSize(new Texture2D(600, 600)));
		Assert.True(PackDownloadManager.CheckMainTextureSize(new Texture2D(1200, 1200)));
		Assert.False(PackDownloadManager.CheckMainTextureSize(new Texture2D(600, 1200)));
		Assert.False(PackDownloadManager.CheckMainTextureSize(new Texture2D(599, 599)));
		Assert.False(PackDownloadManager.CheckMainTextureSize(null));
	}

	[Fact]
	public void PicturesAreAskedForUnderTheServerAndCachedUnderTheDataFolder()
	{
		EngineHost.PersistentDataPath = Player.NewDataFolder();
		PackDataGroup pack = new PackDataGroup("greatnature", "", -1, "FREE", 2, false);
		PackDataItem second = (PackDataItem)pack.ListChildren[1];
		// The first argument picks the preview and the pack's own (true, true) gives featured.jpg;
		// an item with no pack gives "".
		Assert.Equal(OnlineOptions.assetbundleurl + "puzzles/greatnature/greatnature-002-preview.jpg", second.GetDownloadUrl(true, false));
		Assert.Equal(OnlineOptions.assetbundleurl + "puzzles/greatnature/greatnature-002.jpg", second.GetDownloadUrl(false, false));
		Assert.Equal(OnlineOptions.assetbundleurl + "puzzles/greatnature/featured.jpg", pack.GetDownloadUrl(true, true));
		Assert.Equal("", new PackDataItem("loose").GetDownloadUrl(false, false));

		string cached = PackDownloadManager.GetCachedPath(second.GetDownloadUrl(true, false));
		// The cache path drops the server folder, keeps the pack path and swaps .jpg for .bin
		// under the data folder.
		Assert.Equal(EngineHost.PersistentDataPath + "/puzzles/greatnature/greatnature-002-preview.bin", cached);
		Assert.False(PackDownloadManager.IsCached(cached));
		Directory.CreateDirectory(Path.GetDirectoryName(cached));
		File.WriteAllBytes(cached, new byte[] { 1 });
		Assert.True(PackDownloadManager.IsCached(cached));
		// DeleteFolder removes the pack's cached files.
		pack.DeleteFolder();
		Assert.False(PackDownloadManager.IsCached(cached));
	}

	[Fact]
	public void TheInProgressListHoldsTheListedPuzzlesAndDeletingOneLeavesTheOthers()
	{
		EngineHost.PersistentDataPath = Player.NewDataFolder();
		PlayerPrefs.Reload();
		// The global savegame and options are swapped and put back in finally, even when an assert
		// fails, so other tests keep theirs.
		Savegame keptSave = Globals.TheSavegame;
		Options keptOptions = Globals.TheOptions;
		Globals.TheSavegame = new Savegame();
		Globals.TheOptions = new Options();
		try
		{
			InProgressList();
		}
		finally
		{
			Globals.TheSavegame = keptSave;
			Globals.TheOptions = keptOptions;
		}
	}

	static void InProgressList()
	{
		PacksBehaviour packs = new GameObject("packs").AddComponent<PacksBehaviour>();
		packs.CreatePacks();
		// otherDaily is daily-005, or daily-006 when today is day 5, so the listed daily is never
		// today's.
		int day = ((int)(DateTime.Now - new DateTime(2014, 12, 27)).TotalDays + 1) % PacksBehaviour.NUM_DAILY;
		string otherDaily = "daily-" + (day == 5 ? 6 : 5).ToString("000");
		// A pipe-separated list ending in '|', holding an id no pack knows.
		Globals.TheOptions.InProgress = "sample-001|" + otherDaily + "|sample-011|custom|nosuchpack-001|";

		packs.UpdateProgressGroup();
		List<PackDataBase> listed = packs.ProgressPackDataGroup.ListChildren;
		// Listed as custom, then the daily, then pack puzzles, with the unknown id left out.
		Assert.Equal(new[] { "custom", otherDaily, "sample-001", "sample-011" }, listed.Select(p => p.ID));
		// The daily entry's Parent is the daily group itself.
		Assert.Same(packs.DailyPackDataGroup, listed[1].Parent);

		Globals.TheSavegame.save.SetInt("s.s.sample-001.progress", 40, false);
		// Clearing sample-001 removes only its entry from the string, leaving the unknown id, and
		// sets its saved progress to 0.
		packs.ClearPackDataItemSaveProgress("sample-001");
		Assert.Equal(otherDaily + "|sample-011|custom|nosuchpack-001|", Globals.TheOptions.InProgress);
		Assert.Equal(0, Globals.TheSavegame.save.GetInt("s.s.sample-001.progress", 0, false, false, false));
		packs.UpdateProgressGroup();
		Assert.Equal(new[] { "custom", otherDaily, "sample-011" }, packs.ProgressPackDataGroup.ListChildren.Select(p => p.ID));
	}
}
