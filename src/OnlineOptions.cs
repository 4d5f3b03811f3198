/*
 * Holds remotely tunable settings as static fields with built-in defaults, updates them from a
 * text payload and keeps them in the savegame. ProcessText parses the payload and then writes
 * every field to the save. Load reads each field back, passing its current value as the default.
 * The payload is semicolon-separated key=value pairs, e.g. "showad1=0; feedurl=x"; unknown keys
 * are only logged. Save and Load do nothing while the savegame or its save store is null.
 */
using UnityEngine;

public class OnlineOptions
{

	public static int showad1 = 1;
	public static int showad2 = 1;
	public static int showad3 = 1;
	public static int showad4 = 1;
	public static int numlevelsad4 = 5;
	public static int showrating = 0;

	public static int interstitialsetup = 0;
	public static string interstitialsetup2 = "admob,chartboost,applovin";

	/// <summary>
	/// The default here is replaced by a payload value or a saved one.
	/// </summary>
	public static string assetbundleurl = "https://cdn.example/app/assets/jigsawpuzzleepic/";
	/// <summary>
	/// As a const, neither the payload nor the savegame changes it.
	/// </summary>
	public const string assetbundleurlFacebook = "https://www.games.example/onlinegames/jigsawpuzzleepic/assets/";
	public static string feedurl = "https://cdn.example/app/feed/";

	public static string code = string.Empty;
	public static string codemessage = string.Empty;
	public static int updatecheck = 0;
	public static string salemessage = string.Empty;

	/// <summary>
	/// Save runs even when ParseText returns early on null or empty text, so the current values are
	/// written anyway.
	/// </summary>
	public static void ProcessText(string text){
		ParseText(text);
		Save();
	}

	private static void ParseText(string text){
		if(string.IsNullOrEmpty(text)){
			return;
		}
		// Line breaks are stripped before splitting, so a pair may span lines; a value containing
		// ';' is cut at that point.
		string[] parts = text.Replace("\n", string.Empty).Replace("\r", string.Empty).Split( ';' );
		foreach(string s in parts){
			string[] keyvalue = s.Split( '=' );
			// Needs at least two pieces, so parts without '=' are skipped, including the empty
			// part after a trailing ';'. Text after a second '=' is dropped, e.g. "code=a=b"
			// stores "a".
			if(keyvalue.GetUpperBound(0)>=1){
				RetrieveValue(keyvalue[0].Trim(),keyvalue[1].Trim());
			}
		}
	}

	/// <summary>
	/// Non-numeric or out-of-range text yields 0 rather than keeping the prior value, e.g.
	/// "showad1=yes" sets showad1 to 0.
	/// </summary>
	private static int TryParseInt(string s){
		int result;
		if(int.TryParse(s,out result)){
			return result;
		}
		return 0;
	}	

	private static void RetrieveValue(string key, string value){
		// Keys match exactly and are case-sensitive after trimming, so "ShowAd1" falls through to
		// the log.
		switch(key){
		case "showad1":
			showad1 = TryParseInt(value);
			break;
		case "showad2":
			showad2 = TryParseInt(value);
			break;
		case "showad3":
			showad3 = TryParseInt(value);
			break;
		case "showad4":
			showad4 = TryParseInt(value);
			break;
		case "numlevelsad4":
			numlevelsad4 = TryParseInt(value);
			break;
		case "showrating":
			showrating = TryParseInt(value);
			break;

		case "interstitialsetup":
			interstitialsetup = TryParseInt(value);
			break;
		case "interstitialsetup2":
			interstitialsetup2 = value;
			break;

		case "assetbundleurl":
			assetbundleurl = value;
			break;
		case "feedurl":
			feedurl = value;
			break;
		
		case "code":
			code = value;
			break;
		case "codemessage":
			codemessage = value;
			break;
		case "updatecheck":
			updatecheck = TryParseInt(value);
			break;
		case "salemessage":
			salemessage = value;
			break;
			
		default:
			Debug.Log("Invalid Update: "+key+": "+value);
			break;
		}
	}

	private static void Save(){
		// Every field is written, not only the ones the payload changed.
		if(Globals.TheSavegame!=null && Globals.TheSavegame.save!=null){
			Globals.TheSavegame.save.SetInt("s.oo.showad1",showad1,true);
			Globals.TheSavegame.save.SetInt("s.oo.showad2",showad2,true);
			Globals.TheSavegame.save.SetInt("s.oo.showad3",showad3,true);
			Globals.TheSavegame.save.SetInt("s.oo.showad4",showad4,true);
			Globals.TheSavegame.save.SetInt("s.oo.numlevelsad4",numlevelsad4,true);
			Globals.TheSavegame.save.SetInt("s.oo.showrating",showrating,true);
			Globals.TheSavegame.save.SetInt("s.oo.interstitialsetup",interstitialsetup,true);
			Globals.TheSavegame.save.SetString("s.oo.interstitialsetup2",interstitialsetup2,true);
			Globals.TheSavegame.save.SetString("s.oo.assetbundleurl",assetbundleurl,true);
			Globals.TheSavegame.save.SetString("s.oo.feedurl",feedurl,true);
			Globals.TheSavegame.save.SetString("s.oo.code",code,true);
			Globals.TheSavegame.save.SetString("s.oo.codemessage",codemessage,true);
			Globals.TheSavegame.save.SetInt("s.oo.updatecheck",updatecheck,true);
			Globals.TheSavegame.save.SetString("s.oo.salemessage",salemessage,true);
		}
	}

	/// <summary>
	/// Call this once the savegame exists; before that the compiled-in defaults stay in effect.
	/// </summary>
	public static void Load(){
		if(Globals.TheSavegame!=null && Globals.TheSavegame.save!=null){
			showad1 = Globals.TheSavegame.save.GetInt("s.oo.showad1",showad1,false,false,false);
			showad2 = Globals.TheSavegame.save.GetInt("s.oo.showad2",showad2,false,false,false);
			showad3 = Globals.TheSavegame.save.GetInt("s.oo.showad3",showad3,false,false,false);
			showad4 = Globals.TheSavegame.save.GetInt("s.oo.showad4",showad4,false,false,false);
			numlevelsad4 = Globals.TheSavegame.save.GetInt("s.oo.numlevelsad4",numlevelsad4,false,false,false);
			showrating = Globals.TheSavegame.save.GetInt("s.oo.showrating",showrating,false,false,false);
			interstitialsetup = Globals.TheSavegame.save.GetInt("s.oo.interstitialsetup",interstitialsetup,false,false,false);
			interstitialsetup2 = Globals.TheSavegame.save.GetString("s.oo.interstitialsetup2",interstitialsetup2,false,false,false);
			assetbundleurl = Globals.TheSavegame.save.GetString("s.oo.assetbundleurl",assetbundleurl,false,false,false);
			feedurl = Globals.TheSavegame.save.GetString("s.oo.feedurl",feedurl,false,false,false);
			code = Globals.TheSavegame.save.GetString("s.oo.code",code,false,false,false);
			codemessage = Globals.TheSavegame.save.GetString("s.oo.codemessage",codemessage,false,false,false);
			updatecheck = Globals.TheSavegame.save.GetInt("s.oo.updatecheck",updatecheck,false,false,false);
			salemessage = Globals.TheSavegame.save.GetString("s.oo.salemessage",salemessage,false,false,false);
		}		
	}

}
