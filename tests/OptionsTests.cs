/*
 * Drives the game through Player, either as one scripted Run whose printed output is searched or
 * as a Player whose Send returns the lines printed for each command; the second class calls the
 * options, language and goal rules directly. Scripts start from OPTIONS to reach the options
 * panel, and several tests launch twice on one data folder to check what was saved. Outputs with
 * several looks are split on the "pieces: " text each look prints, so looks[i] carries the labels
 * of the (i+1)th look.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Options, goals, credits, help, share, message boxes, keys and pause, as a person uses them.
public class OptionsTests
{
	/// <summary>
	/// Opens the options panel from the title screen; interactive tests send its commands one at a
	/// time by splitting on "; ".
	/// </summary>
	const string OPTIONS = "click GoButtonPlay; wait 2; click ButtonOptions; wait 1";

	[Fact]
	public void VolumesAndTogglesChangedInTheOptionsAreKeptForTheNextLaunch()
	{
		// Both launches use this folder, so the second run shows what the first saved.
		string data = Player.LaunchedBefore();
		string changed = Player.Run(data, OPTIONS + "; slide ScollBarMusic 0.9; slide ScollBarSound 0.02; click ItemCheckboxNotifications; click PieceSetItem3/uiItem; click ButtonClose; wait 1");
		// Only the output after the last scheduleNotification is searched, so the cancel must come
		// after it; if nothing was scheduled, LastIndexOf gives -1 and Substring throws, failing
		// the test.
		Assert.Contains("EtceteraAndroid.cancelAllNotifications", changed.Substring(changed.LastIndexOf("scheduleNotification")));

		string next = Player.Run(data, OPTIONS + "; look");
		// A sound volume under 0.05 is kept as silence; notifications turned off are not scheduled.
		Assert.Contains("ScollBarMusic at (512, 384) value 0.90", next);
		Assert.Contains("ScollBarSound at (512, 384) value 0.00", next);
		Assert.DoesNotContain("scheduleNotification", next);
		Assert.Contains("label \"Notifications\"", next);
	}

	[Fact]
	public void TheLanguageButtonAsksOnceThenCyclesTheFifteenTablesAndEveryLabelFollows()
	{
		using Player player = new Player(Player.LaunchedBefore());
		// The commands go through Send one by one so the same game can be looked at between steps.
		foreach (string command in OPTIONS.Split("; "))
		{
			player.Send(command);
		}
		player.Send("click ButtonLanguage");
		string asked = string.Join("\n", player.Send("look"));
		Assert.Contains("label \"Change the language?\"", asked);
		// Cancel must leave the labels in English.
		player.Send("click GoButtonCancel");
		Assert.Contains("label \"Music\"", string.Join("\n", player.Send("look")));

		player.Send("click ButtonLanguage");
		// The first confirmed change moves from English to Finnish, the next table in the cycle.
		player.Send("click GoButtonConfirm");
		string finnish = string.Join("\n", player.Send("look"));
		Assert.Contains("label \"Suomi\"", finnish);
		Assert.Contains("label \"Musiikki\"", finnish);
		Assert.DoesNotContain("label \"Music\"", finnish);
		List<string> names = new List<string> { "Suomi" };
		// Fourteen more clicks with no question, each read back as the first label centred at x
		// 512 that the Regex matches; with Suomi that makes 15 names.
		for (int i = 0; i < 14; i++)
		{
			player.Send("click ButtonLanguage");
			List<string> seen = player.Send("look");
			Assert.DoesNotContain(seen, l => l.Contains("Change the language?"));
			names.Add(seen.Select(l => Regex.Match(l, "^label \"(.+)\" at \\(512, \\d+\\)$")).First(m => m.Success).Groups[1].Value);
		}
		// Fifteen distinct names ending in English mean the cycle visits every table once and
		// wraps back.
		Assert.Equal(15, names.Distinct().Count());
		Assert.Equal("English", names.Last());
		Assert.Contains("label \"Music\"", string.Join("\n", player.Send("look")));
	}

	[Fact]
	public void ABackgroundDownloadsFromThePictureServerAndThePremiumOneStaysLocked()
	{
		using FileServer server = new FileServer();
		// Only background 02 is put on the server.
		server.Put(FileServer.ASSETS + "backgrounds/scbackground-02.jpg", FileServer.Picture(256, new Color32(40, 80, 160, 255)));
		string data = Player.LaunchedBefore();
		// The first try is offline and gets the internet message, the second downloads after
		// switching to wifi, and background 3 is clicked after reopening the options.
		string output = Player.Run(data, OPTIONS + "; network none; click BackgroundItem2/uiItem; look; click GoButtonOK; network wifi; click BackgroundItem2/uiItem; wait 3; look; click GoButtonMenu; click ButtonOptions; wait 1; click BackgroundItem3/uiItem; look", server.HostsOption);
		string[] looks = output.Split("pieces: ");
		Assert.Contains("label \"An internet connection is needed to download this background.\"", looks[0]);
		Assert.Contains("label \"Background downloaded.\"", looks[1]);
		// The downloaded jpg is kept as a .bin file in the data folder's backgrounds folder.
		Assert.True(File.Exists(Path.Combine(data, "backgrounds", "scbackground-02.bin")));
		Assert.Contains("label \"This background comes with the Premium pack.\"", looks[2]);
	}

	[Fact]
	public void PromoCodeRestoreResetAndDownloadAnswerWithTheirBoxes()
	{
		using FileServer server = new FileServer();
		// A code in the feed's options text makes the promo code row appear; the code is SPRING,
		// so typing autumn is refused.
		server.Put("app/feed/options.txt", System.Text.Encoding.UTF8.GetBytes("code=SPRING;\r\n"));
		server.PutPuzzle("sample", "sample-001");
		string data = Player.LaunchedBefore();
		string output = Player.Run(data, OPTIONS + "; click ButtonPromoCode; type autumn; look; click GoButtonOK; click ButtonRestorePurchases; wait 1; look; click GoButtonOK; click ButtonResetPuzzles; look; click GoButtonConfirm; wait 4; click ButtonDownloadPuzzles; look; wait 60; look", server.HostsOption);
		string[] looks = output.Split("pieces: ");
		Assert.Contains("label \"Invalid code.\"", looks[0]);
		Assert.Contains("label \"No purchases were found to restore.\"", looks[1]);
		Assert.Contains("label \"Reset all puzzles? All progress will be lost.\"", looks[2]);
		// looks[3] is taken right after the download starts and looks[4] after 60 seconds, by
		// which time the progress panel must be gone.
		Assert.Contains("label \"Downloading pack...\"", looks[3]);
		Assert.DoesNotContain("GoButtonConfirm", looks[3]);
		// Download all shows its progress until every shown pack's pictures are fetched.
		Assert.Contains("slider SceneMain/TransformPanelAutoProgress/Scrollbar", looks[3]);
		Assert.DoesNotContain("TransformPanelAutoProgress", looks[4]);
		// The pictures fetched by the download are cached as .bin files named after their server
		// paths.
		Assert.True(File.Exists(Path.Combine(data, "puzzles/sample/sample-001.bin")));
		Assert.True(File.Exists(Path.Combine(data, "puzzles/sample/sample-001-preview.bin")));

		// Without a code from the feed the promo code row is hidden.
		Assert.DoesNotContain("ButtonPromoCode", Player.Run(Player.LaunchedBefore(), OPTIONS + "; look"));
	}

	[Fact]
	public void CreditsTakeFiveTouchesToAskForACodeAndRefuseAWrongOneAndTheShareListOpensPages()
	{
		string data = Player.LaunchedBefore();
		// Four touches of ButtonCode must not ask for the code, the fifth does; the later network
		// none makes the second More Games click in the share list fail.
		string output = Player.Run(data, OPTIONS + "; click ButtonCredits; wait 1; click ButtonCode; click ButtonCode; click ButtonCode; click ButtonCode; look; click ButtonCode; look; click GoButtonOK; type wrong; look; key escape; key escape; wait 1; look"
			+ "; click ButtonHelp; wait 1; look; key escape; wait 1; click TransformPanelMainOptions/ButtonMoreGames; wait 1; click ButtonWebsite; click ButtonFacebook; click ButtonNewsletter; click TransformPanelMainShare/ButtonMoreGames; network none; click TransformPanelMainShare/ButtonMoreGames; look");
		string[] looks = output.Split("pieces: ");
		Assert.Contains("panel CreditsBehaviour", looks[0]);
		Assert.Contains("label \"Created by Norvitia Games\"", looks[0]);
		Assert.DoesNotContain("Press OK to enter code.", looks[0]);
		Assert.Contains("label \"Press OK to enter code.\"", looks[1]);
		Assert.Contains("label \"Invalid code.\"", looks[2]);
		// A wrong code never shows the success message.
		Assert.DoesNotContain("Updated!", output);
		// Escape closes the box, then goes back from the credits to the options.
		Assert.Contains("panel OptionsBehaviour", looks[3]);
		Assert.DoesNotContain("GoButtonOK", looks[3]);
		Assert.Contains("panel HelpBehaviour", looks[4]);
		Assert.Contains("label \"Pinch\"", looks[4]);
		foreach (string url in new[] { "http://www.puzzlestudio.example/", "http://www.facebook.com/puzzlestudiogames/", "http://www.puzzlestudio.example/newsletter/", "market://search?q=pub:\"Puzzle Studio Games\"" })
		{
			Assert.Contains("Application.OpenURL: " + url, output);
		}
		// Exactly one market link opens: neither the options' More Games nor the offline click in
		// the share list opens one.
		Assert.Single(Regex.Matches(output, "OpenURL: market://"));
		Assert.Contains("label \"No internet connection. Please try again later.\"", looks[5]);
	}

	[Fact]
	public void FinishingTheTutorialMovesTheGoals()
	{
		using Player player = new Player(Player.NewDataFolder());
		// A new data folder starts the tutorial; its message is dismissed and its puzzle solved.
		player.Send("click ButtonTutorialMessage");
		player.Send("wait 5");
		player.SolvePuzzle();
		player.Send("wait 3");
		player.Send("click GoButtonMenu");
		player.Send("click ButtonGoals");
		player.Send("wait 1");
		string top = string.Join("\n", player.Send("look"));
		Assert.Contains("panel GoalList", top);
		Assert.Contains("label \"Complete a puzzle with 9 pieces\"", top);
		Assert.Contains("label \"Reward: 2\"", top);
		Assert.Contains("label \"5\"", top);
		// Sliding the list's scrollbar to 1 shows its end, where the first goal is out of view.
		player.Send("slide TransformPanelMainGoals/Scrollbar 1");
		string bottom = string.Join("\n", player.Send("look"));
		Assert.Contains("label \"Collect 2000 stars\"", bottom);
		Assert.Contains("label \"Progress: 5 / 100\"", bottom);
		Assert.DoesNotContain("Complete a puzzle with 9 pieces", bottom);
	}

	[Fact]
	public void MessageBoxesQueueAndTheMenuKeyOpensThePuzzleMenuOnlyOutsideTheTutorial()
	{
		// In the tutorial the menu key must not open the puzzle menu.
		string tutorial = Player.Run(Player.NewDataFolder(), "click ButtonTutorialMessage; wait 5; key menu; look");
		Assert.DoesNotContain("panel PuzzleMenuBehaviour", tutorial);

		using FileServer server = new FileServer();
		server.PutPuzzle("sample", "sample-001");
		// Two restore clicks queue two boxes: after the first OK the second still shows, after the
		// second none does. Then a pack puzzle is started so the menu key can open the puzzle
		// menu, whose close button is clicked twice.
		string output = Player.Run(Player.LaunchedBefore(), OPTIONS + "; click ButtonRestorePurchases; click ButtonRestorePurchases; wait 1; click GoButtonOK; look; click GoButtonOK; look"
			+ "; click ButtonClose; click GoButtonMenu; click TransformPanelBarGameMenu/ButtonPuzzles; wait 2; click Item-001/UiItem; wait 2; click Item-000/UiItem; wait 2; click ButtonPlay; wait 5; key menu; wait 1; look; click TransformPanelBarPuzzleMenu/ButtonClose; wait 1; click TransformPanelBarPuzzleMenu/ButtonClose; wait 1; look", server.HostsOption);
		string[] looks = output.Split("pieces: ");
		Assert.Contains("label \"No purchases were found to restore.\"", looks[0]);
		Assert.DoesNotContain("No purchases were found to restore.", looks[1]);
		Assert.Contains("panel PuzzleMenuBehaviour", looks[2]);
		// A button of a menu that has slid away can't be touched.
		Assert.Contains("no button TransformPanelBarPuzzleMenu/ButtonClose", looks[3]);
		Assert.DoesNotContain("panel PuzzleMenuBehaviour", looks[3]);
	}

	[Fact]
	public void PausingWritesTheSave()
	{
		string data = Player.LaunchedBefore();
		using (Player player = new Player(data))
		{
			foreach (string command in (OPTIONS + "; slide ScollBarMusic 0.75; pause").Split("; "))
			{
				player.Send(command);
			}
			player.Send("look");
			// The game is ended while in the background, without quitting.
		}
		// A new launch on the same folder shows the volume set just before the pause.
		Assert.Contains("ScollBarMusic at (512, 384) value 0.75", Player.Run(data, OPTIONS + "; look"));
	}
}

// The rules the options and goals rest on, called directly.
public class OptionsRuleTests
{
	/// <summary>
	/// Each test gets a fresh data folder and new global savegame, options and English text table,
	/// since these globals are shared by every test.
	/// </summary>
	public OptionsRuleTests()
	{
		EngineHost.PersistentDataPath = Player.NewDataFolder();
		PlayerPrefs.Reload();
		Globals.TheSavegame = new Savegame();
		Globals.TheOptions = new Options();
		Globals.TextManager = new TextManager();
		Globals.TextManager.ReadFile("english");
	}

	[Fact]
	public void OptionsAreSavedAndLoadedWithTheirDefaultsWhenMissing()
	{
		// With nothing saved, Load must give the defaults.
		Globals.TheOptions.Load(false);
		Assert.Equal(0.4f, Globals.TheOptions.MusicVolume);
		Assert.Equal("ScBackground-01", Globals.TheOptions.Background);
		Assert.Equal("default", Globals.TheOptions.Language);
		Assert.True(Globals.TheOptions.Notifications);
		Assert.True(Globals.TheOptions.OrganizedScatter);
		Assert.False(Globals.TheOptions.ShowTime);

		Options written = new Options { MusicVolume = 0.9f, SoundVolume = 0f, ShowTime = true, Notifications = false, OrganizedScatter = false, PieceShadow = true, PieceSet = 2, Background = "ScBackground-02", Language = "korean" };
		Globals.TheOptions = written;
		// Each step hands the values one layer on: options into the global savegame, its items
		// into PlayerPrefs, PlayerPrefs to disk, and Reload reads the disk back.
		written.Save();
		Globals.TheSavegame.SaveItems(false);
		PlayerPrefs.Save();
		PlayerPrefs.Reload();

		// Reading back starts with a new savegame loaded from the reloaded PlayerPrefs, then new
		// options loaded from it.
		Globals.TheSavegame = new Savegame();
		Globals.TheSavegame.LoadItems(false);
		Options read = new Options();
		read.Load(false);
		Assert.Equal((0.9f, 0f, true, false, false, true, 2, "ScBackground-02", "korean"),
			(read.MusicVolume, read.SoundVolume, read.ShowTime, read.Notifications, read.OrganizedScatter, read.PieceShadow, read.PieceSet, read.Background, read.Language));
	}

	[Fact]
	public void EverySavedLanguageNameMapsBackToItsTableAndDefaultFollowsTheDevice()
	{
		foreach (Globals.GAME_LANGUAGE_TYPE language in System.Enum.GetValues(typeof(Globals.GAME_LANGUAGE_TYPE)))
		{
			Globals.GameLanguage = language;
			// The saved name is the table name in upper case, so the mapping back must ignore
			// case.
			Globals.TheOptions.Language = Globals.GetLanguageString().ToUpper();
			// The language is first set to another one (Dutch when testing Korean) so
			// SetGameLanguage must change it for the assert to pass.
			Globals.GameLanguage = language == Globals.GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN ? Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH : Globals.GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN;
			Globals.SetGameLanguage();
			Assert.Equal(language, Globals.GameLanguage);
			TextManager table = new TextManager();
			table.ReadFile(Globals.GetLanguageString());
			Assert.False(string.IsNullOrEmpty(table.GetText("OPTION RESTORE PURCHASES")), language.ToString());
		}

		// "default" follows the device language, English here, and is replaced in the options by
		// "english".
		Globals.TheOptions.Language = "default";
		Globals.SetGameLanguage();
		Assert.Equal(Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH, Globals.GameLanguage);
		Assert.Equal("english", Globals.TheOptions.Language);

		// A name without a table leaves the language as it was.
		Globals.GameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
		Globals.TheOptions.Language = "klingon";
		Globals.SetGameLanguage();
		Assert.Equal(Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN, Globals.GameLanguage);
		// GameLanguage is put back to English so tests run afterwards see English.
		Globals.GameLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
	}

	[Fact]
	public void GoalProgressFollowsItsCounterAndAGoalIsOnlyObtainedInsideTheMainScene()
	{
		Globals.CameraGame = new GameObject("CameraGame").AddComponent<Camera>();
		GoalManager goals = new GoalManager();
		Globals.TheGoalManager = goals;
		Goal five = goals.GoalCompletePuzzles1;
		Assert.Equal("Complete 5 puzzles", five.GetDescription());
		Assert.Equal("Complete a puzzle with 16 pieces", goals.GoalCompleteSize4x4.GetDescription());
		// The time goal reports -1 progress.
		Assert.Equal(-1, goals.GoalTimePuzzle1.GetGoalProgress());

		goals.NumCompletedPuzzles = 4;
		goals.NumCompletedPuzzles4x4 = 1;
		Assert.Equal(4, five.GetGoalProgress());
		Assert.Equal(1, goals.GoalCompleteSize4x4.GetGoalProgress());
		// Star goal progress is read from the options' StarsCount.
		Globals.TheOptions.StarsCount = 7;
		Assert.Equal(7, goals.GoalStars1.GetGoalProgress());

		// Reached, but away from the main scene nothing is obtained, so it is reached again later.
		goals.NumCompletedPuzzles = 5;
		Assert.True(goals.CheckGoals());
		Assert.False(five.Obtained);
		Assert.True(goals.CheckGoals());

		five.Obtained = true;
		// Save and then Load on a new manager must keep the obtained flag and the puzzle count,
		// and the count drives progress again.
		goals.Save();
		GoalManager read = new GoalManager();
		Globals.TheGoalManager = read;
		read.Load(false);
		Assert.True(read.GoalCompletePuzzles1.Obtained);
		Assert.False(read.GoalCompletePuzzles2.Obtained);
		Assert.Equal(5, read.NumCompletedPuzzles);
		Assert.Equal(5, read.GoalCompletePuzzles1.GetGoalProgress());
	}
}
