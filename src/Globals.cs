/*
 * Holds the game's shared state and helpers as one static class. It keeps build and identity
 * constants and the shared singletons (options, savegame, platform, download and ad managers, text
 * managers, scene loader, camera), which other code assigns and reads. It also keeps registries of
 * GUI anchors and localizable texts. Language setup runs from the stored option through
 * SetGameLanguage into GameLanguage; GetLanguageString maps it back to a name, and
 * UpdateAllLocalizedText pushes it to every registered text. Most predicates compare the current
 * platform type against fixed lists, and those lists drive asset bundle URLs and bundle
 * identifiers. The last region fits a UI item's collider to the renderer bounds of its child
 * hierarchy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Globals
{
	/// <summary>
	/// Portal name constants; PORTAL below is a mutable static initialised to the first of them, so
	/// it can be reassigned at runtime.
	/// </summary>
	public const string PORTAL_NORVITIA = "Norvitia";
	public const string PORTAL_BIGFISHGAMES = "BigFishGames";
	public const string PORTAL_GAMEHOUSE = "GameHouse";
	public const string PORTAL_IWIN = "iWin";
	/// <summary>
	/// Static fields rather than const, so these identity strings can be reassigned at startup;
	/// anything read before such a change sees these initial values.
	/// </summary>
	public static string GAMENAME = "Jigsaw Puzzle Epic";
	public static string COMPANY = "Norvitia Games";
	public static string PORTAL = "Norvitia";
	public static string ANDROIDID = "com.norvitia.android.jigsawpuzzleepic";
	
	/// <summary>
	/// Members follow the same order as the language names handled in SetGameLanguage and
	/// GetLanguageString. Numeric values follow declaration order from 0 (English), so inserting a
	/// member in the middle shifts every later value.
	/// </summary>
	public enum GAME_LANGUAGE_TYPE
	{
		LANGUAGE_ENGLISH,
		LANGUAGE_NORWEGIAN,
		LANGUAGE_SWEDISH,
		LANGUAGE_DANISH,
		LANGUAGE_FINNISH,
		LANGUAGE_FRENCH,
		LANGUAGE_GERMAN,
		LANGUAGE_AMERICAN_SPANISH,
		LANGUAGE_BRAZIL_PORTUGUESE,
		LANGUAGE_ITALIAN,
		LANGUAGE_JAPANESE,
		LANGUAGE_DUTCH,
		LANGUAGE_RUSSIAN,
		LANGUAGE_CHINESE,
		LANGUAGE_KOREAN,
	}
	
	/**
	 * KEEP in PC/Android/iOS build in sync
	 */
	public const int VERSIONCODE = 30;
	public const string VERSION = "1.1.9";
	public const string MAGICVALUE = "51";
	
	/// <summary>
	/// The two update texts have identical content; both carry inline markup codes around the
	/// heading and use blank lines as section breaks.
	/// </summary>
	public const string UPDATE_MESSAGE = "^cFF0FNew in this version:^cFFFF" + "\n\n" + 
		"- 6 new free 'City Streets' puzzles!" + "\n" +
		"- 12 new puzzles added to 'Alaska' pack!" + "\n" + 
		"- 12 new premium packs in the Shop!" + "\n\n" + 
		"Enjoy!";
	public const string UPDATE_MESSAGE_FREE = "^cFF0FNew in this version:^cFFFF" + "\n\n" + 
		"- 6 new free 'City Streets' puzzles!" + "\n" +
		"- 12 new puzzles added to 'Alaska' pack!" + "\n" + 
		"- 12 new premium packs in the Shop!" + "\n\n" + 
		"Enjoy!";
	public const string UPDATE_VERSION = "k";	
	/// <summary>
	/// Assigned elsewhere. ReplacePcBuildText rewrites TextManager in place, and
	/// UpdatePuzzleTextManager reloads TextPuzzleManager, so each throws if its manager is still
	/// null.
	/// </summary>
	public static TextManager TextManager;
	public static TextManager TextPuzzleManager;
	
	// Set to true to compile debug code for debugging, e.g. AB loading dialogs
	public const bool DEBUG_BUILD = false;
	public const string WEBSITE = "http://www.norvitia.example/jigsawpuzzleepic/";
	public const string BUYLINK = "http://www.norvitia.example/redirect.php?f=PL-JPE0GB&t=HP-JPE";
	
	public const string GAMEID = "jigsawpuzzleepic";	
	public const string BLACKBERRYID = "com.norvitia.blackberry.jigsawpuzzleepic";
	public const string IOSID = "com.norvitia.ios.jigsawpuzzleepic";
	public const string MACID = "com.norvitia.mac.jigsawpuzzleepic";
	public const string MACAPPSTORECATEGORY = "public.app-category.puzzle-games";
	// OSXMINOSVERSION must be <= player version in info.plist, otherwise splash is black screen
	public const string MACAPPSTOREMINOSVERSION = "10.8";		
	public const string OSXMINOSVERSION = "10.8";
	
	/// <summary>
	/// Shared singletons start null and are filled in by startup code; SetGameLanguage and
	/// HasPromoCode dereference TheOptions and throw if it is still null.
	/// </summary>
	public static GoalManager TheGoalManager = null;
	public static Savegame TheSavegame = null;
	public static Options TheOptions = null;
	public static NorvitiaPlatform ThePlatform = null;
	public static PackDownloadManager ThePackDownloadManager = null;
	public static NorvitiaAdSystem TheAdSystem = null;
	
	public static bool HasRunInit = false;
	public static bool ScheduledCloudLoad = false;
	
	// used to figure out if the user should use low or hd resources
	public static bool Is2x = false;
	/// <summary>
	/// tk2d platform names; GetAssetBundleUrl appends the current tk2d platform (or a forced name)
	/// after a dash, so a bundle file ends in '-2x' when that is the platform in use.
	/// </summary>
	public const string TK2DSYSTEM_1X = "1x";
	public const string TK2DSYSTEM_2X = "2x";
	
	public static string GotCrashedCustomPhoto = string.Empty;
	
	public const string OPTION_DEFAULT_BACKGROUND = "ScBackground-01";
	
	/// <summary>
	/// Prefixes each message with Time.time, the seconds since the game started, so log lines can
	/// be ordered and timed against each other.
	/// </summary>
	public static void Log(object message) 
	{
		Debug.Log(Time.time + " - " + message);
	}
	
	/// <summary>
	/// Resolves the stored language option into GameLanguage. The option is lower-cased first, so
	/// 'French' and 'french' both match. Only the value 'default' triggers detection from the OS
	/// language, and the detected name is written back to TheOptions.Language, so later calls skip
	/// detection. A name that matches no case below leaves GameLanguage at its previous value.
	/// TheOptions and its Language must be non-null, since ToLower is called on it.
	/// </summary>
	public static void SetGameLanguage()
	{
		string language = TheOptions.Language.ToLower();
		if (language == "default")
		{
			// Spanish and Portuguese map to the 'american_spanish' and 'brazil_portuguese' names;
			// any unlisted OS language, including Unknown, falls back to English.
			switch (Application.systemLanguage)
			{
				case SystemLanguage.Norwegian:
				language = "norwegian";
				break;
			
				case SystemLanguage.Swedish:
				language = "swedish";
				break;
				
				case SystemLanguage.Danish:
				language = "danish";
				break;
				
				case SystemLanguage.Finnish:
				language = "finnish";
				break;
				
				case SystemLanguage.French:
				language = "french";
				break;
				
				case SystemLanguage.German:
				language = "german";
				break;
				
				case SystemLanguage.Spanish:
				language = "american_spanish";
				break;
				
				case SystemLanguage.Portuguese:
				language = "brazil_portuguese";
				break;
				
				case SystemLanguage.Italian:
				language = "italian";
				break;
				
				case SystemLanguage.Japanese: 
				language = "japanese";
				break;
				
				case SystemLanguage.Dutch: 
				language = "dutch";
				break;
				
				case SystemLanguage.Russian: 
				language = "russian";
				break;
				
				case SystemLanguage.Chinese: 
				language = "chinese";
				break;
				
				case SystemLanguage.Korean: 
				language = "korean";
				break;
				
				default:
				language = "english";
				break;
			}
			TheOptions.Language = language;
		}
		// These names must match the ones produced above and by GetLanguageString exactly; for
		// example, a stored 'spanish' hits no case and keeps the old GameLanguage.
		switch (language)
		{
			
			case "english":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
			break;
			
			case "norwegian":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN;
			break;
			
			case "swedish":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH;
			break;
			
			case "danish":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_DANISH;
			break;
			
			case "finnish":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH;
			break;
			
			case "french":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH;
			break;
			
			case "german":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
			break;
			
			case "american_spanish":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH;
			break;
			
			case "brazil_portuguese":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE;
			break;
			
			case "italian":
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN;
			break;
			
			case "japanese": 
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE;
			break;
			
			case "dutch": 
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH;
			break;
			
			case "russian": 
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN;
			break;
			
			case "chinese": 
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_CHINESE;
			break;
			
			case "korean": 
			GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN;
			break;
		}
	}
	
	/// <summary>
	/// White and black with zero alpha. Both draw nothing while fully transparent; they differ only
	/// in RGB, which shows when alpha is raised or the colour is interpolated toward another.
	/// </summary>
	public static UnityEngine.Color COLOR_INVISIBLE = new UnityEngine.Color(1, 1, 1, 0);
	public static UnityEngine.Color COLOR_INVISIBLE_BLACK = new UnityEngine.Color(0, 0, 0, 0);	
	
	/// <summary>
	/// GetAssetBundleUrl adds a '-N' version suffix only when a bundle's listed version is above
	/// this base version, and every bundle path sits under PREFIX_ASSETBUNDLES.
	/// </summary>
	public const int VERSION_ASSETBUNDLES = 1;
	public const string PREFIX_ASSETBUNDLES = "v1/";
	
	/// <summary>
	/// Registries filled elsewhere; UpdateAllLocalizedText walks ListLocalizeText, so a
	/// TextBehavior never added to it keeps its old text after a language change.
	/// </summary>
	public static List<GuiAnchor> ListGuiAnchor = new List<GuiAnchor>();
	
	/// <summary>
	/// Stays English until SetGameLanguage assigns a matched language.
	/// </summary>
	public static GAME_LANGUAGE_TYPE GameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
	
	public static List<TextBehavior> ListLocalizeText = new List<TextBehavior>();			
	
	public static SceneLoad TheSceneLoad = null;
	public static UnityEngine.Camera CameraGame = null;

	/// <summary>
	/// Rereads the 'puzzles' text file into TextPuzzleManager, which must already be assigned.
	/// </summary>
	public static void UpdatePuzzleTextManager()
	{
		TextPuzzleManager.ReadFile("puzzles");
	}
	
	/// <summary>
	/// Inverse of the name-to-enum switch in SetGameLanguage. The result starts as 'english', so
	/// any value outside the listed members, such as an integer cast past the last member, returns
	/// English.
	/// </summary>
	public static string GetLanguageString()
	{
		string language_code_string = "english";
		switch (GameLanguage)
		{
			case GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH:
			language_code_string = "english";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN:
			language_code_string = "norwegian";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH:
			language_code_string = "swedish";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_DANISH:
			language_code_string = "danish";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH:
			language_code_string = "finnish";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH:
			language_code_string = "french";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN:
			language_code_string = "german";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:
			language_code_string = "american_spanish";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE:
			language_code_string = "brazil_portuguese";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN:
			language_code_string = "italian";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE: 
			language_code_string = "japanese";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH: 
			language_code_string = "dutch";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN: 
			language_code_string = "russian";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_CHINESE: 
			language_code_string = "chinese";
			break;
			
			case GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN: 
			language_code_string = "korean";
			break;			
		}
		return language_code_string;
	}
	
	/// <summary>
	/// Call after GameLanguage changes. foreach over a List throws InvalidOperationException if a
	/// SetLocalizedText call adds to or removes from ListLocalizeText during the loop.
	/// </summary>
	public static void UpdateAllLocalizedText()
	{
		foreach (TextBehavior text in ListLocalizeText)
		{
			text.SetLocalizedText();
		}
	}
	
	public static bool PUZZLE_SHOW_DESCRIPTIONS = false;
	
	/// <summary>
	/// Runs only on builds IsPcBuild accepts, and replaces each localized touch word with its mouse
	/// word across all loaded texts: Tap with Click, Pinch with MouseWheel, Swipe with Drag. Each
	/// pair is applied in the text's own casing and then lower-cased, so 'Tap' and 'tap' both
	/// change, but other casings such as 'TAP' do not. If a touch word is missing or empty in the
	/// current language, that pair is skipped.
	/// </summary>
	public static void ReplacePcBuildText()
	{
		if (IsPcBuild())
		{
			var touchWord = TextManager.GetText("Tap", string.Empty);
			var click = TextManager.GetText("Click", string.Empty);
			if (!string.IsNullOrEmpty(touchWord))
			{
				TextManager.ReplaceOnAll(touchWord, click);
				TextManager.ReplaceOnAll(touchWord.ToLower(), click.ToLower());
			}
			
			touchWord = TextManager.GetText("Pinch", string.Empty);
			var mousewheel = TextManager.GetText("MouseWheel", string.Empty);
			if (!string.IsNullOrEmpty(touchWord))
			{
				TextManager.ReplaceOnAll(touchWord, mousewheel);
				TextManager.ReplaceOnAll(touchWord.ToLower(), mousewheel.ToLower());
			}
			
			touchWord = TextManager.GetText("Swipe", string.Empty);
			var drag = TextManager.GetText("Drag", string.Empty);
			if (!string.IsNullOrEmpty(touchWord))
			{
				TextManager.ReplaceOnAll(touchWord, drag);
				TextManager.ReplaceOnAll(touchWord.ToLower(), drag.ToLower());
			}
		}
	}
	
	/// <summary>
	/// Builds the download URL for an asset bundle key. The parts come in this order: base,
	/// platform folder, PREFIX_ASSETBUNDLES, key, '-' plus platform name, optional '-version', then
	/// '.unity3d'. For example, on a GooglePlay build with key 'pack', platform '2x' and a listed
	/// version of 3, the result is the base plus 'assetbundles/android/v1/pack-2x-3.unity3d'. With
	/// version 1 or no entry, the '-3' is left out.
	/// </summary>
	public static string GetAssetBundleUrl(string key, string forcePlatform = "")
	{
		string platformFolder = string.Empty;
		
		// The default label sits before the web, WindowsUniversal and Blackberry cases, but C#
		// matches explicit cases regardless of their order; only unlisted types such as PC, Linux
		// or MacAppStore get the pc folder.
		switch (NorvitiaPlatform.platformType)
		{
			case NorvitiaPlatform.PlatformType.iOS:		
				platformFolder = "assetbundles/ios/";				
				break;
			
			case NorvitiaPlatform.PlatformType.GooglePlay:
			case NorvitiaPlatform.PlatformType.Amazon:
			case NorvitiaPlatform.PlatformType.Nook:
			case NorvitiaPlatform.PlatformType.Samsung:
				platformFolder = "assetbundles/android/";		
				break;
				
			default:
				platformFolder = "assetbundles/pc/";
				break;
			
			// all web builds can be treated as a webplayer build
			case NorvitiaPlatform.PlatformType.Kongregate:
			case NorvitiaPlatform.PlatformType.ChromeWebStore:
			case NorvitiaPlatform.PlatformType.Web:
			case NorvitiaPlatform.PlatformType.Facebook:
				platformFolder = "assetbundles/webplayer/";			
				break;

			case NorvitiaPlatform.PlatformType.WindowsUniversal:
				platformFolder = "assetbundles/windowsuniversal/";
				break;
				
			case NorvitiaPlatform.PlatformType.Blackberry:
				platformFolder = "assetbundles/blackberry/";
				break;
		}
		
		// Only CasualPortal builds take the base from AssetBundleManager.GetPath(false); every
		// other platform uses GetAssetBundleUrlConst.
		var forceUrlNotToPlatform = !IsPortalBuild();
		
		var version = string.Empty;
		// A non-empty forcePlatform replaces tk2dSystem.CurrentPlatform, so a caller can request a
		// bundle for a platform name other than the current one. The same suffix forms the version
		// lookup key, so versions are tracked per key and platform name.
		var platformName = "-" + (string.IsNullOrEmpty(forcePlatform) ? tk2dSystem.CurrentPlatform : forcePlatform);
		var baseUrl = GetAssetBundleUrlConst();
		var iv = AssetBundleVersions.GetItem(key + platformName);
		// A missing entry, or a version not above VERSION_ASSETBUNDLES, adds no suffix, so version
		// 1 bundles keep the bare file name.
		if (iv != null && iv.Version > VERSION_ASSETBUNDLES)
		{
			version = "-" + iv.Version;
		}
		return (forceUrlNotToPlatform ? baseUrl : AssetBundleManager.GetPath(false)) + platformFolder + PREFIX_ASSETBUNDLES + key + platformName + version + ".unity3d";
	}
	
	/// <summary>
	/// Web builds use a fixed host folder; all others read OnlineOptions.assetbundleurl, which
	/// needs a trailing path separator because the platform folder is concatenated directly after
	/// it.
	/// </summary>
	public static string GetAssetBundleUrlConst()
	{
		return IsWeb() ? "https://www.norvitia.example/onlinegames/jigsawpuzzleepic/assets/" : OnlineOptions.assetbundleurl;
	}
	
	/// <summary>
	/// Starts from a common prefix. iOS, Android-store, MacAppStore and Blackberry builds replace
	/// it with their full ID constant, while the default, web and WindowsUniversal branches append
	/// a platform segment and the game ID.
	/// </summary>
	public static string GetBundleIdentifier()
	{
		string bundleId = "com.norvitia.";
		switch (NorvitiaPlatform.platformType)
		{
			case NorvitiaPlatform.PlatformType.iOS:
				bundleId = IOSID;
				break;
				
			case NorvitiaPlatform.PlatformType.GooglePlay:
			case NorvitiaPlatform.PlatformType.Amazon:
			case NorvitiaPlatform.PlatformType.Nook:
			case NorvitiaPlatform.PlatformType.Samsung:
				bundleId = ANDROIDID;
				break;
				
			case NorvitiaPlatform.PlatformType.MacAppStore:
				bundleId = MACID;
				break;
				
			default:
				bundleId += "pc.jigsawpuzzleepic";
				break;
			
			// all web builds can be treated as a webplayer build
			case NorvitiaPlatform.PlatformType.Kongregate:
			case NorvitiaPlatform.PlatformType.ChromeWebStore:
			case NorvitiaPlatform.PlatformType.Web:
			case NorvitiaPlatform.PlatformType.Facebook:
				bundleId += "web.jigsawpuzzleepic";		
				break;
			
			case NorvitiaPlatform.PlatformType.WindowsUniversal:				
				bundleId += "windowsuniversal.jigsawpuzzleepic";		
				break;
				
			case NorvitiaPlatform.PlatformType.Blackberry:
				bundleId = BLACKBERRYID;
				break;
		}
		
		return bundleId;
	}
	
	/// <summary>
	/// Returns the last path segment and accepts both backslash and forward slash. Empty segments
	/// are dropped, so 'a/b/c.png' gives 'c.png', 'a/b/' gives 'b', and a string of only separators
	/// gives an empty string.
	/// </summary>
	public static string ExtractWwwFilename(string www)
	{
		string[] strings = www.Split(new string[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries);
		
		if (strings == null || (strings != null && strings.Length == 0))
		{
			return string.Empty;
		}
		
		return strings[strings.GetUpperBound(0)];
	}
	
	/// <summary>
	/// Packs the local date into an integer as year*10000 + month*100 + day; month 11, day 5 adds
	/// 1105, so a later day always compares greater. It uses local time, so the value changes at
	/// local midnight.
	/// </summary>
	public static int GetTodaysDateAsInt()
	{
		var now = DateTime.Now;
		
		var year = now.Year;
		var month = now.Month;
		var day = now.Day;

		return year * 10000 + month * 100 + day;
	}
	
	/// <summary>
	/// Minutes elapsed since a fixed local reference date, as a float; times before that date give
	/// negative values.
	/// </summary>
	public static float GetDateTimeNowAsMinutes()
	{
		DateTime referenceDate = new DateTime(2014, 1, 1);
		TimeSpan span = (DateTime.Now - referenceDate);
		return (float)span.TotalMinutes;
	}
	
	#region Helpers
	public const string SCENE_MAIN = "SceneMain";
	public const string SCENE_LOAD = "SceneLoad"; // tk2dConfig requires this to match SceneImportSettings scene name
	
	public const string UNITY_TAG_PIECE = "Piece";
	public const int UNITY_LAYER_DEFAULT = 0;
	/// <summary>
	/// Unity layer indices: 0 is the built-in Default layer and 8 is the first user-definable
	/// layer.
	/// </summary>
	public const int UNITY_LAYER_GUI = 8;
	
	/// <summary>
	/// Converts the mouse's screen position to world space through the main scene's game camera.
	/// customZ is the screen-space z, which ScreenToWorldPoint treats as distance from the camera;
	/// with a perspective camera, the default 0 yields the camera's own position.
	/// </summary>
	public static UnityEngine.Vector3 GetMousePosition(float customZ = 0f)
	{
		return SceneMain.Instance.CameraGame.ScreenToWorldPoint(new UnityEngine.Vector3(Input.mousePosition.x, Input.mousePosition.y, customZ));
	}
	
	/// <summary>
	/// Extension method that copies x and y with customZ; since Vector3 is a struct, the original
	/// is left unchanged.
	/// </summary>
	public static UnityEngine.Vector3 GetVector3CustomZ(this UnityEngine.Vector3 org, float customZ)
	{
		return new UnityEngine.Vector3(org.x, org.y, customZ);
	}
	
	/// <summary>
	/// True if the OS description contains any of the listed Mac OS X version strings; this is
	/// plain substring matching, so it depends on the exact wording of SystemInfo.operatingSystem.
	/// </summary>
	public static bool HasBelowMountainLion()
	{
		var systemInfo = UnityEngine.SystemInfo.operatingSystem;
		return systemInfo.Contains("Mac OS X 10.4") || systemInfo.Contains("Mac OS X 10.5") || systemInfo.Contains("Mac OS X 10.6") 
			|| systemInfo.Contains("Mac OS X 10.7");
	}
	
	/// <summary>
	/// The same check as above without 10.7.
	/// </summary>
	public static bool HasBelowLion()
	{
		var systemInfo = UnityEngine.SystemInfo.operatingSystem;
		return systemInfo.Contains("Mac OS X 10.4") || systemInfo.Contains("Mac OS X 10.5") || systemInfo.Contains("Mac OS X 10.6");
	}
	
	/// <summary>
	/// True if the OS description contains any of the listed 'iPhone OS N.' substrings;
	/// HasBelowIos6 adds 5 to the list.
	/// </summary>
	public static bool HasBelowIos5()
	{
		var systemInfo = UnityEngine.SystemInfo.operatingSystem;
		return systemInfo.Contains("iPhone OS 1.") || systemInfo.Contains("iPhone OS 2.") || systemInfo.Contains("iPhone OS 3.") || systemInfo.Contains("iPhone OS 4.");
	}
	
	public static bool HasBelowIos6()
	{
		var systemInfo = UnityEngine.SystemInfo.operatingSystem;
		return systemInfo.Contains("iPhone OS 1.") || systemInfo.Contains("iPhone OS 2.") || systemInfo.Contains("iPhone OS 3.") || systemInfo.Contains("iPhone OS 4.") 
			|| systemInfo.Contains("iPhone OS 5.");
	}

	/// <summary>
	/// Each platform predicate compares the current platform type against a fixed list, so a newly
	/// added platform type returns false in all of them until it is listed.
	/// </summary>
	public static bool HasNorvitiaFeed()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS;
	}
	
	/// <summary>
	/// True for exactly Blackberry and WindowsUniversal; every other platform, web builds included,
	/// returns false.
	/// </summary>
	public static bool HasNotCustomPhoto()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal;
	}
	
	/// <summary>
	/// Lists the same eight platform types as the method above, but the two lists are separate, so
	/// editing one does not change the other.
	/// </summary>
	public static bool HasNorvitiaCode()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS;
	}
	
	/// <summary>
	/// True means ads are off. Linux and Nook appear here but not in the feed list, while web
	/// types, GooglePlay, Amazon, Samsung, iOS and CasualPortal return false.
	/// </summary>
	public static bool HasNoAds()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Linux 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Nook;
	}
	
	public static bool HasSharePuzzle()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay;
	}
	
	/// <summary>
	/// Shared with HasSharePuzzle only on iOS, Amazon and GooglePlay; saving also covers PC and
	/// MacAppStore.
	/// </summary>
	public static bool HasSavePuzzle()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS;
	}
	
	// all web builds can be treated as a webplayer build
	public static bool IsWeb()
	{	
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Facebook
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Kongregate;
	}
	
	/// <summary>
	/// The threshold is in megabytes as reported by Unity; a reading of 0 or below counts as not
	/// low memory, and 519 counts as low.
	/// </summary>
	public static bool IsLowMemoryDevice()
	{
		if (UnityEngine.SystemInfo.systemMemorySize > 0 && UnityEngine.SystemInfo.systemMemorySize < 520)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Needs a texture limit of at least 4096 and a game camera at least 1080 pixels tall. Any
	/// exception, for example SceneMain.Instance not yet existing, is swallowed and reported as
	/// false.
	/// </summary>
	public static bool IsHdDevice()
	{
		try
		{
			return UnityEngine.SystemInfo.maxTextureSize >= 4096 && SceneMain.Instance.CameraGame.pixelHeight >= 1080;
		}
		catch {}
		return false;
	}
	
	/// <summary>
	/// Estimates the physical screen size as the pixel diagonal divided by dots per inch. For
	/// example, 1920x1080 gives about 2203 pixels; at 400 DPI that is about 5.5 inches, under the
	/// 6-inch limit, so the aspect test decides. The ratio is read from the static CameraGame,
	/// which must be assigned first.
	/// </summary>
	public static bool IsTablet()
	{
		float width = UnityEngine.Screen.width;
		float height = UnityEngine.Screen.height;
		 
		float width_sq = width * width;
		float height_sq = height * height;
		 
		float diagonal_sq = width_sq + height_sq;
		float diagonal = UnityEngine.Mathf.Sqrt(diagonal_sq);
		float diagonalInches = diagonal / FingerGestures.ScreenDPI;
		return CameraGame.pixelWidth/CameraGame.pixelHeight <= 4.0f/3.0f || diagonalInches >= 6.0f;
	}
	
	/// <summary>
	/// Height over width as a truncated percentage: 768/1024 and 1536/2048 both give exactly 75,
	/// while 800/1280 gives 62. The result is true only for 75, and only while the first resolution
	/// override is in FitHeight mode.
	/// </summary>
	public static bool IsAspectRatio43andSmall()
	{
		var ratio = (int)((float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width * 100.0f);
		var ratio_min = 75;
		return SceneMain.Instance.tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight && ratio == ratio_min;
	}
	
	public static bool HasUpdateMessage()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung;
	}
	
	public static bool HasPromoCode()
	{
		return TheOptions.PromoCode == "appoftheday";
	}
	
	public static bool IsNorvitiaPcBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC;
	}
	
	public static bool IsPcBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Kongregate 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Facebook
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Linux
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal;
	}
	
	public static bool IsLinux()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Linux;
	}
	
	public static bool IsStandalonePcBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Linux
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal;
	}
	
	public static bool IsPortalBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal;
	}
	
	public static bool IsRateBuild()
	{
		return NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.ChromeWebStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal 
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung
			|| NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry;
	}
	
	/// <summary>
	/// Sets the tk2d camera's first resolution override. The four exact sizes 1024x768, 2048x1536,
	/// 1024x720 and 2048x1440 get mode None with an integer scale, for example 1536/768 = 2. Every
	/// other size ends in FitHeight. UpdateCameraMatrix runs last so the changed mode and scale
	/// take effect.
	/// </summary>
	public static void SetGameResolutionScale(UnityEngine.Camera theCamera, tk2dCamera thetk2dCamera)
	{		
		// at minimum this resolution is drawn and scaled up
		if (theCamera.pixelHeight < 640)
		{
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
		}
		
		// iPad 3 retina 2048 x 1536 and 1024 x 768 resolution
		if ((theCamera.pixelWidth == 1024 && theCamera.pixelHeight == 768)
		  || (theCamera.pixelWidth == 2048 && theCamera.pixelHeight == 1536))
		{
			// already there, so don't need to scale
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;			
			thetk2dCamera.resolutionOverride[0].scale = theCamera.pixelHeight / 768;
		}
		else if ((theCamera.pixelWidth == 1024 && theCamera.pixelHeight == 720)
		  || (theCamera.pixelWidth == 2048 && theCamera.pixelHeight == 1440))
		{
			// already there, so don't need to scale
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.None;			
			thetk2dCamera.resolutionOverride[0].scale = theCamera.pixelHeight / 720;
		}
		else
		{
			// all other resolutions should be just scaled
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
		}
		thetk2dCamera.UpdateCameraMatrix();
	}
	
	/// <summary>
	/// Parse helpers: any exception, whether from null, a bad format or an out-of-range value such
	/// as '3000000000' for int, returns defaultValue instead of propagating.
	/// </summary>
	public static int TryParseInt(string str, int defaultValue)
	{
		try
		{
			return int.Parse(str);
		}
		catch
		{
			return defaultValue;
		}
	}
	
	/// <summary>
	/// float.Parse follows the current culture's decimal separator, so '1.5' can parse differently,
	/// or fall back to the default, under a locale that uses a comma.
	/// </summary>
	public static float TryParseFloat(string str, float defaultValue)
	{
		try
		{
			return float.Parse(str);
		}
		catch
		{
			return defaultValue;
		}
	}
	
	public static long TryParseLong(string str, long defaultValue)
	{
		try
		{
			return long.Parse(str);
		}
		catch
		{
			return defaultValue;
		}
	}
	#endregion

	#region Collider Bounds Fix
	/// <summary>
	/// Resizes the item's collider to cover its renderers in the item's local space. Transforms in
	/// editorIgnoreBounds are skipped along with their subtrees, and children that carry their own
	/// collider are left out. A box keeps its own z size and z centre. A sphere centres on the xy
	/// midpoint at z 0 with a radius of half the larger of width and height, so a 4 by 2 area gives
	/// radius 2.
	/// </summary>
	public static void FixColliderBounds(tk2dUIItem item)
	{
		var ignoreItems = new HashSet<Transform>(item.editorIgnoreBounds);
		Transform transform = item.transform;
		Collider colliderComponent = item.collider;
		// If the item's own tree has no meshes, this is a zero box at the origin, so after
		// encapsulating extra bounds the origin still lies inside the result.
		Bounds combinedBounds = GetRendererBoundsInChildren(transform, ignoreItems, transform, false);
		foreach (var b in item.editorExtraBounds)
		{
			if (b != null)
			{
				Bounds bounds = GetRendererBoundsInChildren(transform, ignoreItems, b, false);
				// An extra transform whose subtree has no meshes measures zero size and is not
				// merged.
				if (bounds.size != Vector3.zero)
				{
					combinedBounds.Encapsulate(bounds);
				}
			}
		}
		var boxCollider = colliderComponent as BoxCollider;
		if (boxCollider != null)
		{
			combinedBounds.size = new Vector3(combinedBounds.size.x, combinedBounds.size.y, boxCollider.size.z);
			combinedBounds.center = new Vector3(combinedBounds.center.x, combinedBounds.center.y, boxCollider.center.z);
				
			boxCollider.size = combinedBounds.size;
			boxCollider.center = combinedBounds.center;
		}
		var sphereCollider = colliderComponent as SphereCollider;
		if (sphereCollider != null)
		{
			sphereCollider.center = new Vector3(combinedBounds.center.x, combinedBounds.center.y, 0);
			sphereCollider.radius = 0.5f * Mathf.Max(combinedBounds.size.x, combinedBounds.size.y);
		}
	}
	
	/// <summary>
	/// Sign patterns for the eight corners of a box; scaling a mesh's extents by each pattern and
	/// adding the centre gives every corner of its local bounding box.
	/// </summary>
	private static readonly Vector3[] boxExtents = new Vector3[] {
        new Vector3(-1, -1, -1),
        new Vector3(1, -1, -1),
        new Vector3(-1, 1, -1),
        new Vector3(1, 1, -1),
        new Vector3(-1, -1, 1),
        new Vector3(1, -1, 1),
        new Vector3(-1, 1, 1),
        new Vector3(1, 1, 1)
        };

    /// <summary>
    /// Recursive worker. For each mesh, it transforms all eight corners of the mesh's local box
    /// into the root's local space and widens minMax[0] (running minimum) and minMax[1] (running
    /// maximum). An ignored transform stops recursion into its whole subtree. Unless
    /// includeAllChildren is set, a child with its own collider is skipped together with its
    /// descendants.
    /// </summary>
    private static void GetRendererBoundsInChildren(Matrix4x4 rootWorldToLocal,
                                                    Vector3[] minMax,
													HashSet<Transform> ignoreItems,
                                                    Transform t,
                                                    bool includeAllChildren)
    {
        if (!ignoreItems.Contains(t))
        {
            var mf = t.GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null)
            {
                var meshBounds = mf.sharedMesh.bounds;
                // Composes mesh-to-world with world-to-root, so corners land in the root's local
                // frame whatever rotation and scale the parents in between carry.
                var relativeMatrix = rootWorldToLocal * t.localToWorldMatrix;
                for (var i = 0; i < 8; i++)
                {
                    var p = meshBounds.center + Vector3.Scale(meshBounds.extents, boxExtents[i]);
                    var p2 = relativeMatrix.MultiplyPoint(p);
                    minMax[0] = Vector3.Min(minMax[0], p2);
                    minMax[1] = Vector3.Max(minMax[1], p2);
                }
            }

            for (var i = 0; i < t.childCount; ++i)
            {
                var c = t.GetChild(i);
                if (!includeAllChildren && (c.collider != null))
                {
                    continue;
                }

                GetRendererBoundsInChildren(rootWorldToLocal, minMax, ignoreItems, c, includeAllChildren);
            }
        }
    }

    // Calculates the bounds of all children of the transform in local space, optionally including all children
    private static Bounds GetRendererBoundsInChildren(Transform root, HashSet<Transform> ignoreItems, Transform transform, bool includeAllChildren)
    {
        var min = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        var max = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        // minMax[0] starts at float.MaxValue and minMax[1] at float.MinValue, so the first corner
        // seen replaces both.
        var minMax = new[] { max, min };

        GetRendererBoundsInChildren(root.worldToLocalMatrix, minMax, ignoreItems, transform, includeAllChildren);

        var bounds = new Bounds();
        // Unchanged sentinels mean no mesh contributed; the default Bounds then has zero centre
        // and size, which FixColliderBounds treats as nothing to add.
        if ((minMax[0] != max) &&
            (minMax[1] != min))
        {
            bounds.SetMinMax(minMax[0], minMax[1]);
        }
        return bounds;
    }
	
	/// <summary>
	/// Public form with no ignore set and includeAllChildren true, so meshes under child colliders
	/// count too; the result is in the root's local space.
	/// </summary>
	public static Bounds GetRendererBoundsInChildren(Transform root, Transform transform)
	{
		return GetRendererBoundsInChildren(root, new HashSet<Transform>(), transform, true);
	}
	#endregion
}
