/*
 * Tests the shop, billing, online feed, rate prompt, ads and the other services from three angles.
 * Most tests start the player as its own process with Player, against a FileServer that serves
 * feed text files and pictures, and read what it printed. RunHere instead runs Program.Main inside
 * the test process, using a Script reader that mixes typed commands with the test's own Actions.
 * The last four tests build game components directly. All of these share statics in Globals,
 * OnlineOptions and EngineHost, so each in-process test resets them in a finally block, and tests
 * run one at a time because parallelization is disabled for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The shop and billing, the online feed, the rate prompt, ads and the other services (analytics,
// notifications, the crash report, music and sounds).
public class ShopTests
{
	/// <summary>
	/// Relative folder on the file server that holds the feed files options.txt, packs.txt and
	/// packorder.txt; one test renames its files so that the feed goes missing.
	/// </summary>
	const string Feed = "app/feed/";
	/// <summary>
	/// Relative folder on the file server for pack pictures, such as fruit2's featured banner.
	/// </summary>
	const string Assets = "app/assets/jigsawpuzzleepic/";

	/// <summary>
	/// Stores the text as UTF-8 bytes unchanged, so the "\r\n" and "\n" line endings in the tests
	/// reach the game as written.
	/// </summary>
	static void PutText(FileServer server, string path, string text)
	{
		server.Put(path, System.Text.Encoding.UTF8.GetBytes(text));
	}

	// Feeds the player's program its commands and runs the test's own steps between them.
	sealed class Script : TextReader
	{
		/// <summary>
		/// Holds strings, which are returned as input lines, and Actions, which are run in place.
		/// Any other type throws InvalidCastException at the cast below.
		/// </summary>
		readonly Queue<object> steps;

		public Script(object[] steps)
		{
			this.steps = new Queue<object>(steps);
		}

		/// <summary>
		/// Runs every Action at the head of the queue, in order, then returns the next string. For
		/// "pause", SixMinutesAway, "resume", the first call returns "pause" and the second runs
		/// SixMinutesAway before returning "resume". Actions left at the end run on the last call,
		/// which then returns null, the usual end of input for a TextReader.
		/// </summary>
		public override string ReadLine()
		{
			while (steps.Count > 0)
			{
				object step = steps.Dequeue();
				if (step is Action action)
				{
					action();
				}
				else
				{
					return (string)step;
				}
			}
			return null;
		}
	}

	// Runs the player's program in this test's own process, so that the test's own calls (a
	// purchase the store records, time passing in the background) reach the same game. Returns
	// what it printed; a step may print notes of its own. Once a process: the game's statics keep
	// its first start (SceneLoad starts SceneMain only once), so only one test runs it here.
	static string RunHere(string data, string hosts, params object[] steps)
	{
		// The console streams are saved so that the finally block restores them even if Main
		// throws.
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		StringWriter seen = new StringWriter();
		// Clears the engine and the saved game so that nothing from an earlier in-process test
		// carries over.
		EngineHost.Reset();
		Globals.TheSavegame = null;
		// Fixes the online options this run relies on: all four ad switches on, the rate prompt
		// off, and three networks in the interstitial setup.
		OnlineOptions.showad1 = OnlineOptions.showad2 = OnlineOptions.showad3 = OnlineOptions.showad4 = 1;
		OnlineOptions.showrating = 0;
		OnlineOptions.interstitialsetup2 = "admob,chartboost,applovin";
		// The data path is set before PlayerPrefs.Reload, so the reload runs with this test's
		// folder in place.
		EngineHost.PersistentDataPath = data;
		PlayerPrefs.Reload();
		try
		{
			Console.SetIn(new Script(steps));
			Console.SetOut(seen);
			// hosts is split on single spaces, so an option and its value become separate
			// arguments after "--data" and the folder.
			Program.Main(new[] { "--data", data }.Concat(hosts.Split(' ')).ToArray());
		}
		finally
		{
			Console.SetIn(input);
			Console.SetOut(output);
			// Clearing HostMap keeps later in-process tests from reaching this test's server.
			EngineHost.Reset();
			EngineHost.HostMap = new Dictionary<string, string>();
		}
		// Carriage returns are removed so that splitting on '\n' in Count and the Substring
		// markers see clean lines.
		return seen.ToString().Replace("\r", "");
	}

	// Six minutes pass while the game is in the background (the ad gaps are counted in real time).
	static readonly Action SixMinutesAway = () =>
	{
		// Both values are moved back by six, so that on resume the game sees the gap it would see
		// after six minutes away.
		Globals.TheAdSystem.lastSessionTime = DateTime.Now.AddMinutes(-6);
		Globals.TheOptions.LastShownFullscreenAd -= 6f;
	};

	/// <summary>
	/// Counts matching lines, not matches: two matches on one line count once.
	/// </summary>
	static int Count(string text, string part)
	{
		return text.Split('\n').Count(l => l.Contains(part));
	}

	[Fact]
	public void TheShopShowsFeaturedPacksWithPricesAndAnUnpaidPurchaseLeavesThePackLocked()
	{
		using FileServer server = new FileServer();
		// An unknown pack id sits next to fruit2; the assertions only look for fruit2's item and
		// Premium.
		PutText(server, Feed + "packs.txt", "fruit2=featured\nnosuchpack=featured\n");
		// A generated picture served as fruit2's featured banner.
		server.Put(Assets + "puzzles/fruit2/featured.jpg", FileServer.Picture(200, new Color32(0, 90, 200, 255)));
		using Player player = new Player(Player.Tutored(), server.HostsOption);
		player.Send("click ButtonShop");
		// Polls for up to 15 seconds until the price shows, rather than reading once after a fixed
		// wait.
		string shop = player.LookUntil("label \"$2.99\"");
		Assert.Contains("label \"Fruit 2\"", shop);
		Assert.Contains("label \"Premium\"", shop);
		Assert.Contains("label \"$2.99\"", shop);

		player.Send("click TransformItems/Item-000/UiItem");
		player.Send("wait 1");
		Assert.Contains("label \"Buy $2.99\"", string.Join("\n", player.Send("look")));
		// No purchase is recorded for this separate process, so Buy fails; the log below shows
		// PaymentDeclined.
		player.Send("click GoButtonBuy");
		player.Send("wait 1");
		string failed = string.Join("\n", player.Send("look"));
		Assert.Contains("label \"The purchase could not be completed.\"", failed);
		Assert.DoesNotContain("Please wait...", failed);
		player.Send("click GoButtonOK");
		player.Send("wait 1");
		string after = string.Join("\n", player.Send("look"));
		Assert.Contains("label \"Buy $2.99\"", after);
		Assert.DoesNotContain("could not be completed", after);

		player.Send("click ButtonPanelBarBack");
		player.Send("wait 1");
		player.Send("click TransformPanelBarGameMenu/ButtonOptions");
		player.Send("wait 1");
		// Restore also finds nothing, for the same reason.
		player.Send("click ButtonRestorePurchases");
		player.Send("wait 1");
		Assert.Contains("label \"No purchases were found to restore.\"", string.Join("\n", player.Send("look")));
		// Close returns everything printed, including the service log lines checked below.
		string log = player.Close();
		Assert.Contains("Unibiller.initiatePurchase: fruit2", log);
		Assert.Contains("Purchase failed: fruit2, PaymentDeclined", log);
		Assert.DoesNotContain("Thank you for your purchase", log);
	}

	[Fact]
	public void TheFeedSetsMarksOrderAndMessagesOnceAndAMissingFeedChangesNothing()
	{
		using FileServer server = new FileServer();
		// Uses "\r\n" line endings and trailing semicolons, so parsing must cope with both.
		PutText(server, Feed + "options.txt", "updatecheck=31;\r\nsalemessage=Half price on Mist!;\r\n");
		// A line with no "=" is mixed in; the marks on the other lines must still apply.
		PutText(server, Feed + "packs.txt", "mist=sale2,30\r\nwinter2=hot\r\na line without a mark\r\n");
		PutText(server, Feed + "packorder.txt", "mist\r\nwinter2\r\n");
		string data = Player.Tutored();
		using (Player player = new Player(data, server.HostsOption))
		{
			string update = player.LookUntil("Update now?");
			Assert.Contains("label \"A new version of Jigsaw Puzzle Epic is available.\\n\\nUpdate now?\"", update);
			// Confirming the update opens the store page; the OpenURL line is checked at the end.
			player.Send("click GoButtonConfirm");
			player.Send("wait 0.5");
			Assert.Contains("label \"Half price on Mist!\"", string.Join("\n", player.Send("look")));
			player.Send("click GoButtonOK");
			player.Send("click ButtonShop");
			player.Send("wait 1");
			// The first row of the shop, left to right, under their banners.
			string shop = string.Join("\n", player.Send("look"));
			// First shop row: x steps by 276 (236, 512, 788). packorder.txt puts mist and winter2
			// first, then Premium follows. Each mark label shares its pack's position.
			Assert.Contains("label \"Mist\" at (236, 384)", shop);
			Assert.Contains("label \"Sale -30%\" at (236, 384)", shop);
			Assert.Contains("label \"Winter 2\" at (512, 384)", shop);
			Assert.Contains("label \"Hot\" at (512, 384)", shop);
			Assert.Contains("label \"Premium\" at (788, 384)", shop);

			// The feed goes away: resuming reads it again, fails, and the shop stays as it was.
			foreach (string file in Directory.GetFiles(Path.Combine(server.Folder, Feed)))
			{
				// Renamed files make the server answer 404, as the "failed: 404" log line checks.
				File.Move(file, file + ".gone");
			}
			// Pause and resume make the game read the feed again.
			player.Send("pause");
			player.Send("resume");
			player.Send("wait 1");
			string resumed = string.Join("\n", player.Send("look"));
			Assert.Contains("label \"Mist\" at (236, 384)", resumed);
			Assert.Contains("label \"Sale -30%\" at (236, 384)", resumed);
			string log = player.Close();
			Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=" + Globals.ANDROIDID, log);
			Assert.Contains("Feed packs.txt failed: 404 Not Found", log);
		}

		// The names are restored so the next launch gets the same feed; the dialogs must still not
		// show, so each is shown only once per data folder.
		foreach (string file in Directory.GetFiles(Path.Combine(server.Folder, Feed)))
		{
			File.Move(file, file.Replace(".gone", ""));
		}
		string again = Player.Run(data, "wait 1; look", server.HostsOption);
		Assert.DoesNotContain("Update now?", again);
		Assert.DoesNotContain("Half price on Mist!", again);
	}

	[Fact]
	public void TheRatePromptFollowsTheThirdFinishedPuzzleAndYesOpensTheStoreAndAddsTheRatePack()
	{
		using FileServer server = new FileServer();
		// Turns the rate prompt on through the feed.
		PutText(server, Feed + "options.txt", "showrating=1;");
		server.PutPuzzle("sample", "sample-001");
		server.PutPuzzle("sample", "sample-002");
		using Player player = new Player(Player.NewDataFolder(), server.HostsOption);
		player.Send("click ButtonTutorialMessage");
		player.Send("wait 5");
		player.SolvePuzzle();
		player.Send("wait 3");
		player.Send("click TransformPanelBarFinishedMenu/ButtonPuzzles");
		player.Send("wait 1");
		player.Send("click Item-001/UiItem");
		player.Send("wait 1");
		player.Send("click Item-000/UiItem");
		// slide ScrollBarSize 0 picks the smallest size, which gives the 4-piece puzzles waited
		// for below.
		player.LookUntil("Pieces:");
		player.Send("slide ScrollBarSize 0");
		player.Send("click ButtonPlay");
		player.LookUntil("pieces: 4,");
		player.SolvePuzzle();
		player.Send("wait 6");
		// The tutorial plus this puzzle make two finished puzzles, with no prompt yet; the next
		// one, the third, brings it.
		Assert.DoesNotContain("Rate it", string.Join("\n", player.Send("look")));
		player.Send("click TransformPanelBarFinishedMenu/ButtonNext");
		player.LookUntil("pieces: 4,");
		player.SolvePuzzle();
		player.Send("wait 6");
		string asked = string.Join("\n", player.Send("look"));
		Assert.Contains("label \"Enjoying the game? Rate it and get 12 free puzzles!\"", asked);
		Assert.Contains("GoRate/ButtonRateMaybe", asked);

		// Yes unlocks the Bonus Puzzles pack and opens the store page, as the last assertion
		// checks.
		player.Send("click ButtonRateYes");
		player.Send("wait 2");
		Assert.Contains("label \"Thank you for rating! The pack \"Bonus Puzzles\" is now unlocked.\"", string.Join("\n", player.Send("look")));
		player.Send("click GoButtonOK");
		player.Send("click TransformPanelBarFinishedMenu/ButtonPuzzles");
		player.Send("wait 1");
		player.Send("click TransformPanelBarBackMenu/ButtonPanelBarBack");
		player.Send("wait 1");
		Assert.Contains("label \"Bonus Puzzles\"", string.Join("\n", player.Send("look")));
		Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=" + Globals.ANDROIDID, player.Close());
	}

	// The first launch reads the feed and keeps its options; the next launch asks for its startup ad as they say.
	static string NextLaunch(FileServer server, string options)
	{
		// The first Run saves the feed's options into the folder; only the second launch's output
		// is returned and checked.
		PutText(server, Feed + "options.txt", options);
		string data = Player.NewDataFolder();
		Player.Run(data, "wait 1", server.HostsOption);
		return Player.Run(data, "wait 1; look", server.HostsOption);
	}

	[Fact]
	public void TheStartupAdIsAskedAsTheSavedOnlineOptionsSayAndTheGameGoesOnWithoutOne()
	{
		using FileServer server = new FileServer();
		// No options.txt is served, so the defaults apply: the startup ad is cached and preloaded.
		string asDefault = Player.Run(Player.Tutored(), "wait 1; look", server.HostsOption);
		Assert.Contains("Chartboost.cacheInterstitial: Startup", asDefault);
		Assert.Contains("AppLovin.PreloadInterstitial", asDefault);
		Assert.Contains("panel StartupBehaviour", asDefault);

		// An unknown network name is skipped while the next one is still used.
		string unknownNetwork = NextLaunch(server, "interstitialsetup2=nosuchnetwork,applovin;");
		Assert.DoesNotContain("Chartboost.cacheInterstitial", unknownNetwork);
		Assert.Contains("AppLovin.PreloadInterstitial", unknownNetwork);
		Assert.Contains("panel StartupBehaviour", unknownNetwork);

		// With showad1 off, neither network is asked, yet the startup panel still appears.
		string switchedOff = NextLaunch(server, "showad1=0;");
		Assert.DoesNotContain("Chartboost.cacheInterstitial", switchedOff);
		Assert.DoesNotContain("AppLovin.PreloadInterstitial", switchedOff);
		Assert.Contains("panel StartupBehaviour", switchedOff);
	}

	[Fact]
	public void NotificationsMusicSoundsAndAnalyticsShowInTheLog()
	{
		using FileServer server = new FileServer();
		server.PutPuzzle("sample", "sample-001");
		string data = Player.Tutored();
		using (Player player = new Player(data, server.HostsOption))
		{
			player.Send("wait 151");
			player.Send("click TransformPanelMainStartup/GoButtonPlay");
			player.Send("wait 1");
			player.Send("click Item-001/UiItem");
			player.Send("wait 1");
			player.Send("click Item-000/UiItem");
			player.LookUntil("Pieces:");
			player.Send("slide ScrollBarSize 0");
			player.Send("click ButtonPlay");
			player.LookUntil("pieces: 4,");
			player.SolvePuzzle();
			player.Send("wait 3");
			string log = player.Close();
			Assert.Contains("EtceteraAndroid.cancelNotification: 3", log);
			// Exactly three lines schedule a notification.
			Assert.Equal(3, Count(log, "EtceteraAndroid.scheduleNotification: secondsFromNow="));
			// Takes the digit after "Song-". Each next song is the previous one modulo 3 plus 1,
			// so Song-3 is followed by Song-1 and Song-1 by Song-2.
			string[] songs = log.Split('\n').Where(l => l.StartsWith("AudioSource.Play: Song-")).Select(l => l.Substring("AudioSource.Play: Song-".Length, 1)).ToArray();
			Assert.True(songs.Length >= 2, log);
			Assert.Equal(int.Parse(songs[0]) % 3 + 1, int.Parse(songs[1]));
			Assert.Contains("AudioSource.Play: SoundPlacedPiece", log);
			Assert.Contains("AudioSource.Play: SoundFinishedPuzzle", log);
			// The analytics event for the second finished puzzle carries its size.
			Assert.Contains("UnityAnalytics.CustomEvent(Completed Puzzle 2, {PuzzleInt=", log);
			Assert.Contains("Size=Size 2", log);
		}
	}

	[Fact]
	public void PurchasesTheStoreRecordedUnlockTheirPacksStopTheAdsAndLetACustomPhotoPlay()
	{
		using FileServer server = new FileServer();
		PutText(server, Feed + "packs.txt", "fruit2=featured\n");
		string data = Player.Tutored();
		// A generated picture written into the data folder; the "album" command later picks it as
		// the custom photo.
		File.WriteAllBytes(Path.Combine(data, "album.jpg"), FileServer.Picture(700, new Color32(10, 200, 90, 255)));
		// The startup and resume ads are asked for, then the test's own call records the purchase and Buy succeeds.
		string log = RunHere(data, server.HostsOption,
			"wait 1", "pause", SixMinutesAway, "resume", "wait 1",
			(Action)(() => { Unibiller.TestRecordPurchase("fruit2"); Console.WriteLine("# recorded"); }),
			"click ButtonShop", "wait 1", "click TransformItems/Item-000/UiItem", "wait 1", "click GoButtonBuy", "wait 1", "look",
			"click GoButtonOK", "wait 1", "look",
			"pause", SixMinutesAway, "resume", "wait 1",
			(Action)(() => Console.WriteLine("# ads " + Globals.TheOptions.KulFyr + " " + OnlineOptions.showad1 + OnlineOptions.showad2 + OnlineOptions.showad3 + OnlineOptions.showad4)),
			(Action)(() => { Unibiller.TestRecordPurchase(BuyBehaviour.ID_PREMIUM); Console.WriteLine("# premium"); }),
			"click TransformPanelBarGameMenu/ButtonOptions", "wait 1", "click ButtonRestorePurchases", "wait 2", "look", "click GoButtonOK", "wait 1",
			"click ButtonClose", "wait 1", "click GoButtonMenu", "wait 1", "click TransformPanelBarGameMenu/ButtonPuzzles", "wait 2", "slide GoPacksList/Scrollbar 1", "look", "tap 512 20", "wait 1",
			"click GoButtonCustomPhoto", "album " + Path.Combine(data, "album.jpg"), "look", "click GoGameOptions/ButtonPlay", "wait 5", "look");
		// The log is cut at the markers the Actions print: before runs up to "# recorded", after
		// runs up to "# premium", and premium is the rest. Both markers must be present, or
		// Substring throws.
		string before = log.Substring(0, log.IndexOf("# recorded"));
		string after = log.Substring(log.IndexOf("# recorded"), log.IndexOf("# premium") - log.IndexOf("# recorded"));
		// A restore finds the premium purchase, and the album's photo then plays.
		string premium = log.Substring(log.IndexOf("# premium"));
		Assert.Contains("label \"Your purchases have been restored.\"", premium);
		Assert.Contains("pieces: 25, locked: 0", premium);
		// Two startup ad requests come before the purchase: one at launch and one on resume after
		// six minutes away.
		Assert.Equal(2, Count(before, "Chartboost.cacheInterstitial: Startup"));
		Assert.Contains("Unibiller.initiatePurchase: fruit2", after);
		Assert.Contains("Purchase OK: fruit2", after);
		Assert.Contains("label \"Thank you for your purchase!\"", after);
		Assert.Contains("UnityAnalytics.CustomEvent(Bought Pack #1, {Pack=fruit2})", after);
		// Fruit 2 must appear after the last "My Collection" text in that part of the log.
		Assert.Contains("label \"Fruit 2\"", after.Substring(after.LastIndexOf("My Collection")));
		Assert.DoesNotContain("Chartboost.cacheInterstitial", after);
		// After the fruit2 purchase, KulFyr prints True and all four ad switches print 0.
		Assert.Contains("# ads True 0000", after);

		// A fresh process on the same folder: the purchase is kept and no ads are asked for.
		string next = Player.Run(data, "wait 1; click TransformPanelMainStartup/GoButtonPlay; wait 1; look");
		Assert.Contains("label \"Fruit 2\"", next);
		Assert.DoesNotContain("Chartboost.cacheInterstitial", next);
		Assert.DoesNotContain("AppLovin.PreloadInterstitial", next);
	}

	// The rules below run on the game's classes in this process, without the scenes.

	[Fact]
	public void FinishedPuzzlesAreCountedForTheRateBoxOnlyWhileRatingIsOnAndNotAnsweredForGood()
	{
		// The shared options and the rating switch are restored in finally for later tests.
		Options kept = Globals.TheOptions;
		int keptRating = OnlineOptions.showrating;
		try
		{
			Globals.TheOptions = new Options();
			NorvitiaNetwork network = new GameObject("Network").AddComponent<NorvitiaNetwork>();
			// With rating off, nothing is counted.
			OnlineOptions.showrating = 0;
			network.AskRate(true);
			Assert.Equal(0, Globals.TheOptions.RateAskCount);

			// With rating on, the calls with false and true each add one: 0 becomes 2.
			OnlineOptions.showrating = 2;
			network.AskRate(false);
			network.AskRate(true);
			Assert.Equal(2, Globals.TheOptions.RateAskCount);

			// RateShow off, then DidRate on, each stop the count, which stays at 2.
			Globals.TheOptions.RateShow = false;
			network.AskRate(true);
			Assert.Equal(2, Globals.TheOptions.RateAskCount);
			Globals.TheOptions.RateShow = true;
			Globals.TheOptions.DidRate = true;
			network.AskRate(true);
			Assert.Equal(2, Globals.TheOptions.RateAskCount);
		}
		finally
		{
			Globals.TheOptions = kept;
			OnlineOptions.showrating = keptRating;
			EngineHost.Reset();
		}
	}

	[Fact]
	public void TheFeedMarksAndOrdersOnlyKnownShopPacksAndANewSaleAfterStartHidesThePrice()
	{
		PacksBehaviour packs = new GameObject("Packs").AddComponent<PacksBehaviour>();
		try
		{
			// Packs must exist before the feed text can mark them.
			packs.CreatePacks();
			// true is the first read. "sale2,30" gives mark "sale" and 30 percent, and "HOT" is
			// lowercased. Of the featured lines, only fruit2 ends up in the featured list; unknown
			// ids and the unmarked line are ignored.
			packs.ProcessTextFilePacks("mist=sale2,30\nwinter2=HOT\nfruit2=featured\nsample=featured\nnosuchpack=new\nno mark here\n", true);
			PackDataGroup mist = packs.FindItemInAnyPackDataGroupList("mist");
			Assert.Equal("sale", mist.MarkGroup);
			Assert.Equal("30", mist.SalePercentage);
			Assert.True(mist.ShowPrice);
			Assert.Equal("hot", packs.FindItemInAnyPackDataGroupList("winter2").MarkGroup);
			Assert.Equal(new[] { "fruit2" }, packs.ListFeaturedPackData.Select(p => p.ID).ToArray());

			// Read again on resume: the known sale keeps its price, a new one hides it, an unlisted mark goes.
			packs.ProcessTextFilePacks("mist=sale2,30\nsummer2=sale2,20\n", false);
			Assert.True(mist.ShowPrice);
			Assert.False(packs.FindItemInAnyPackDataGroupList("summer2").ShowPrice);
			Assert.Equal("", packs.FindItemInAnyPackDataGroupList("winter2").MarkGroup);
			Assert.Empty(packs.ListFeaturedPackData);

			string[] before = packs.ListShopPackData.Select(p => p.ID).ToArray();
			// Case and spaces are ignored and unknown ids are skipped. Listed packs move to the
			// front in the given order, and the rest keep their previous order.
			packs.ProcessTextFilePackOrder("Winter2\nnosuchpack\n mist \n");
			string[] after = packs.ListShopPackData.Select(p => p.ID).ToArray();
			Assert.Equal(new[] { "winter2", "mist" }, after.Take(2).ToArray());
			Assert.Equal(before.Where(id => id != "winter2" && id != "mist").ToArray(), after.Skip(2).ToArray());
		}
		finally
		{
			EngineHost.Reset();
		}
	}

	[Fact]
	public void TheExceptionHandlerPostsEachNewErrorToTheCrashLogServerUpToItsLimit()
	{
		using FileServer server = new FileServer();
		TextWriter output = Console.Out;
		StringWriter seen = new StringWriter();
		EngineHost.Reset();
		// Sends crash-log posts to this test's local server.
		EngineHost.HostMap = new Dictionary<string, string> { { "crashlog.example", "127.0.0.1:" + server.Port } };
		try
		{
			Console.SetOut(seen);
			NorvitiaExceptionHandler handler = new GameObject("Handler").AddComponent<NorvitiaExceptionHandler>();
			// The ordinary line and the error line come before any exception. The same exception
			// is then logged twice, followed by six different ones.
			Debug.Log("an ordinary line");
			Debug.LogError("an error line");
			Debug.LogException(new InvalidOperationException("first"));
			Debug.LogException(new InvalidOperationException("first"));
			for (int i = 2; i <= 7; i++)
			{
				Debug.LogException(new InvalidOperationException("error " + i));
			}
			// The server answers a post 404: no answer is fine, nothing is logged as sent.
			for (int i = 0; i < 50; i++)
			{
				EngineHost.Step();
				System.Threading.Thread.Sleep(10);
			}
			Assert.Equal("", handler.result);
		}
		finally
		{
			Console.SetOut(output);
			EngineHost.Reset();
			EngineHost.HostMap = new Dictionary<string, string>();
		}
		// Counted on the captured output after the console is restored: one post per line, equal
		// to the handler's limit.
		Assert.Equal(NorvitiaExceptionHandler.LIMIT_CRASHES, Count(seen.ToString(), "WWW post: https://crashlog.example/logerror.php"));
	}

	[Fact]
	public void MusicPlaysInOrderSkippingMissingSongsOrShuffledWithoutRepeats()
	{
		Options kept = Globals.TheOptions;
		TextWriter output = Console.Out;
		try
		{
			// Keeps any existing options and creates them only when none exist.
			Globals.TheOptions = Globals.TheOptions ?? new Options();
			foreach (bool shuffled in new[] { false, true })
			{
				StringWriter seen = new StringWriter();
				Console.SetOut(seen);
				EngineHost.Reset();
				GameObject go = new GameObject("Music");
				// The object stays inactive until Songs and PickRandomSong are set, so the player
				// starts with them in place.
				go.SetActive(false);
				MusicPlayer music = go.AddComponent<MusicPlayer>();
				music.TheAudioSource = go.AddComponent<AudioSource>();
				// The ordered list has an empty second slot; the shuffled list has three songs.
				music.Songs = shuffled ? new[] { AudioClip.Create("A", 1), AudioClip.Create("B", 1), AudioClip.Create("C", 1) }
					: new[] { AudioClip.Create("A", 1), null, AudioClip.Create("C", 1), AudioClip.Create("D", 1) };
				music.PickRandomSong = shuffled;
				go.SetActive(true);
				// Advances engine time by 12f.
				EngineHost.Advance(12f);
				// "AudioSource.Play: " is 18 characters long, so this takes the first letter of
				// each clip name.
				string[] played = seen.ToString().Split('\n').Where(l => l.StartsWith("AudioSource.Play: ")).Select(l => l.Substring(18, 1)).ToArray();
				Assert.True(played.Length >= 6, string.Join(",", played));
				Assert.DoesNotContain("n", played);
				// Each full block of three holds three different songs. In order mode, each block
				// must also match the first, for example A C D, A C D.
				for (int i = 0; i + 3 <= played.Length; i += 3)
				{
					Assert.Equal(3, played.Skip(i).Take(3).Distinct().Count());
					if (!shuffled)
					{
						Assert.Equal(string.Join("", played.Take(3)), string.Join("", played.Skip(i).Take(3)));
					}
				}
			}
		}
		finally
		{
			Console.SetOut(output);
			Globals.TheOptions = kept;
			EngineHost.Reset();
		}
	}
}
