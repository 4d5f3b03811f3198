/*
 * Checks the save store, the language tables and the online options parser by calling them
 * directly, without a running game. The constructor gives each test an empty data folder, and
 * values are read back only after PlayerPrefs is saved and reloaded, so they pass through the file
 * on disk.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameDataTests
{
	public GameDataTests()
	{
		EngineHost.PersistentDataPath = Player.NewDataFolder();
		PlayerPrefs.Reload();
	}

	[Fact]
	public void SaveItemsAreReadBackThroughTheEncryptedPlayerPrefsFile()
	{
		Savegame written = new Savegame();
		written.AddSavegameItem(new SavegameItem("s.o.Language", "Norsk æøå\n\"quoted\""), false);
		written.AddSavegameItem(new SavegameItem("s.o.Count", 42), false);
		System.DateTime date = new System.DateTime(2026, 12, 13, 21, 5, 7, 250);
		Globals.TheSavegame = written;
		written.save.SetDateTime("s.o.Date", date);
		written.SaveItems(false);
		PlayerPrefs.Save();
		// The key name must not appear as plain text in the first file of the data folder.
		Assert.DoesNotContain("Language", File.ReadAllText(Directory.GetFiles(EngineHost.PersistentDataPath)[0]));

		PlayerPrefs.Reload();
		Savegame read = new Savegame();
		read.LoadItems(false);
		Assert.Equal("Norsk æøå\n\"quoted\"", read.GetSavegameItem("s.o.Language", false).Value);
		Assert.Equal(42L, System.Convert.ToInt64(read.GetSavegameItem("s.o.Count", false).Value));
		// Globals.TheSavegame points at the savegame under test whenever its date is written or
		// read.
		Globals.TheSavegame = read;
		Assert.Equal(date, read.save.GetDateTime("s.o.Date"));
		Assert.Equal(date, read.save.GetDateTime("s.o.Date", System.DateTime.MinValue));
	}

	[Fact]
	public void AMissingOrDamagedSaveLoadsAsNoSave()
	{
		Savegame empty = new Savegame();
		empty.LoadItems(false);
		Assert.Empty(empty.ListSaveItems);

		PlayerPrefs.SetString(Savegame.SAVE_KEY, "not base64 !");
		Savegame damaged = new Savegame();
		damaged.LoadItems(false);
		Assert.Empty(damaged.ListSaveItems);
	}

	[Fact]
	public void EveryLanguageTableHoldsEveryEnglishId()
	{
		TextManager english = new TextManager();
		english.ReadFile("english");
		// The ids are the lines of the English text asset that start with '[', split on CRLF and
		// trimmed of brackets before lookup.
		string[] headers = Resources.Load<TextAsset>("text/english").text.Split("\r\n").Where(l => l.StartsWith("[")).ToArray();
		foreach (Globals.GAME_LANGUAGE_TYPE language in System.Enum.GetValues(typeof(Globals.GAME_LANGUAGE_TYPE)))
		{
			Globals.GameLanguage = language;
			TextManager table = new TextManager();
			table.ReadFile(Globals.GetLanguageString());
			foreach (string header in headers)
			{
				Assert.False(string.IsNullOrEmpty(table.GetText(header.Trim('[', ']'))), language + " " + header);
			}
		}
		Assert.Equal("", english.GetText("NO SUCH ID"));
	}

	[Fact]
	public void OnlineOptionsTakeKnownKeysAndSkipBrokenEntries()
	{
		OnlineOptions.showad2 = 1;
		// Expected: showrating reads 3 across the line break, code keeps the part before its
		// second '=', showad2 with no '=' is skipped and keeps 1, and showad3=yes gives 0.
		OnlineOptions.ProcessText("showad1=0;\r\nshowrating=\n3;code=A=B;showad2;unknown=1;showad3=yes;");
		Assert.Equal(0, OnlineOptions.showad1);
		Assert.Equal(3, OnlineOptions.showrating);
		Assert.Equal("A", OnlineOptions.code);
		Assert.Equal(1, OnlineOptions.showad2);
		Assert.Equal(0, OnlineOptions.showad3);
	}
}
