/*
 * Holds the player's settings, flags and progress markers as public fields and moves them to and
 * from the savegame item lists under keys prefixed "s.o.". Save writes every field through
 * Globals.TheSavegame.save, so it has to run before Savegame.SaveItems serializes the local list.
 * Load reads the fields back, so the lists have to be filled by Savegame.LoadItems first. When
 * Load gets checkIcloud true, chosen fields are merged with the cloud list, each by its own rule
 * (higher, lower, either, both or cloud first), while the rest read only local values. The star
 * count is kept as a list of parts whose sum is the value.
 */
using UnityEngine;
using System.Collections.Generic;

public class Options
{
	/// <summary>
	/// Used both as the field initializers and as the Load fallbacks, so a fresh object and a load
	/// with no saved volume agree.
	/// </summary>
	private const float DefaultSoundVolume = 0.65f;
	private const float DefaultMusicVolume = 0.4f;
	
	// SaveGame Options
	public int RateAskCount;
	
	public bool FirstLaunch = true;
	
	public bool FirstCloudSync = true;
	public bool FirstRotation = true;

	public bool EnabledGameService = false;
	public int AndroidDailyNotificationId = -1;
	public int AndroidWeeklyNotificationId = -1;
	public int AndroidWeeklyNotificationId10 = -1;
	public int AndroidWeeklyNotificationId14 = -1;
    public string Language = string.Empty;
	
	public float MusicVolume = DefaultMusicVolume;
    public float SoundVolume = DefaultSoundVolume;

	public bool DidRate = false;
	public bool RateShow = true;
	
	public bool KulKar = false;
	public bool KulFyr = false;
	
    public bool ShownMessageHdEnabled = false;
    public bool ShownMessageHdAvailable = false;
	
	public string RegistrationKey = string.Empty;
	
	public bool HasExpired = false;
	/// <summary>
	/// Matches the fallback in Load, so a missing entry behaves like a fresh object.
	/// </summary>
	public float DemoTimeLeft = 3600f;
	public string PromoCode = string.Empty;
	public string ShownUpdateMessage = string.Empty;
	
	public int CurrentPlayerDID = -1;
	public int CurrentPlayerDID2 = -1;
	
	
    
    /// <summary>
    /// Parts whose sum is StarsCount; the setter appends differences instead of replacing a total.
    /// </summary>
    List<int> ListStarsCount = new List<int>();

    public bool PieceShadow = false;
    public bool PuzzlePreview = false;
    public bool ShowTime = false;
    public int PieceSet = 0;


    public string Background = string.Empty;
    public string InProgress = string.Empty;
    public string PreviousProgress = string.Empty;

    public bool OrganizedScatter = true;
    public bool Notifications = true;

    public string PreviousDaily = string.Empty;

    public bool TutorialPuzzleMenuShown = false;
    public bool TutorialPuzzleMenuClicked = false;
	
	public string LastOpenedPacks = string.Empty;
	public string BoughtPacks = string.Empty;
	
	public int InstallDate = -1;
	public int LastPlayedDate = -1;
	public int DaysPlayed = -1;
	
	public float LastShownFullscreenAd = 0f;
	public bool ResetFullscreen = false;
	
	public string CurrentAssetBundlePrefix = string.Empty;
	
	public bool UseGameSocial = false;
	
	public int LastUpdateCheck = -1;
    public string LastSaleMessage = string.Empty;
	
	public int StarsCount
	{
		get
		{
			// Sums every part; an empty list gives 0.
			int result = 0;
			for(int i = 0; i < ListStarsCount.Count; i++)
			{
				result += ListStarsCount[i];
			}
			
			return result;
		}
		
		set
		{
			// On the first assignment the value is split into two halves, plus 1 when it is odd: 7
			// becomes [3, 3, 1], which sums back to 7.
			if(ListStarsCount.Count == 0)
			{
				int theValue = value;
				
				ListStarsCount.Add(theValue / 2);
				ListStarsCount.Add(theValue / 2);
			    if (theValue % 2 != 0)
				{
					ListStarsCount.Add(1);
				}
			}
			else
			{
				int currentValue = this.StarsCount;
				int theValue = value;
				
				// Later assignments append the difference. With [3, 3, 1], setting 10 appends 3,
				// and setting the same value again appends 0.
				ListStarsCount.Add(theValue - currentValue);
				
				// Past 20 parts, the first part is folded into the second and dropped, which keeps
				// 20 parts and the same sum.
				if(ListStarsCount.Count > 20)
				{
					ListStarsCount[1] += ListStarsCount[0];
					ListStarsCount.RemoveAt(0);
				}
			}
			
		}
	}
	
	
	/// <summary>
	/// Each write goes to the local item list through NorvitiaSave; storage happens only when
	/// Savegame.SaveItems serializes that list afterwards.
	/// </summary>
	public void Save()
	{
		Globals.TheSavegame.save.SetBool("s.o.FirstLaunch", FirstLaunch, true);
		Globals.TheSavegame.save.SetBool("s.o.FirstCloudSync", FirstCloudSync, true);
		Globals.TheSavegame.save.SetBool("s.o.FirstRotation", FirstRotation, true);
		
		Globals.TheSavegame.save.SetFloat("s.o.MusicVolume", MusicVolume, true);
        Globals.TheSavegame.save.SetFloat("s.o.SoundVolume", SoundVolume, true);
		
		Globals.TheSavegame.save.SetInt("s.o.RateAskCount", RateAskCount, true);
		Globals.TheSavegame.save.SetBool("s.o.RateShow", RateShow, true);
		Globals.TheSavegame.save.SetBool("s.o.EnabledGameService", EnabledGameService, true);
		
		Globals.TheSavegame.save.SetInt("s.o.AndroidDailyNotificationId", AndroidDailyNotificationId, true);
		Globals.TheSavegame.save.SetInt("s.o.AndroidWeeklyNotificationId", AndroidWeeklyNotificationId, true);
		Globals.TheSavegame.save.SetInt("s.o.AndroidWeeklyNotificationId10", AndroidWeeklyNotificationId10, true);
		Globals.TheSavegame.save.SetInt("s.o.AndroidWeeklyNotificationId14", AndroidWeeklyNotificationId14, true);
		
        Globals.TheSavegame.save.SetString("s.o.Language", Language, true);
		Globals.TheSavegame.save.SetBool("s.o.DidRate", DidRate, true);
		
		Globals.TheSavegame.save.SetBool("s.o.KulKar", KulKar, true);
		Globals.TheSavegame.save.SetBool("s.o.KulFyr", KulFyr, true);
		
		Globals.TheSavegame.save.SetBool("s.o.ShownMessageHdEnabled", ShownMessageHdEnabled, true);
		Globals.TheSavegame.save.SetBool("s.o.ShownMessageHdAvailable", ShownMessageHdAvailable, true);
		
		Globals.TheSavegame.save.SetString("s.o.RegistrationKey", RegistrationKey, true);
		Globals.TheSavegame.save.SetBool("s.o.HasExpired", HasExpired, true);
		Globals.TheSavegame.save.SetFloat("s.o.DemoTimeLeft", DemoTimeLeft, true);
		Globals.TheSavegame.save.SetString("s.o.PromoCode", PromoCode, true);
		
		Globals.TheSavegame.save.SetString("s.o.ShownUpdateMessage", ShownUpdateMessage, true);

		Globals.TheSavegame.save.SetInt("s.o.CurrentPlayerDID", CurrentPlayerDID, true);
		Globals.TheSavegame.save.SetInt("s.o.CurrentPlayerDID2", CurrentPlayerDID2, true);
		
		// The part list itself is not saved; Load feeds this total back through the StarsCount
		// setter.
		Globals.TheSavegame.save.SetInt("s.o.StarsCount", this.StarsCount, true);
		
		Globals.TheSavegame.save.SetBool("s.o.PieceShadow", PieceShadow, true);
		Globals.TheSavegame.save.SetBool("s.o.PuzzlePreview", PuzzlePreview, true);
		Globals.TheSavegame.save.SetBool("s.o.ShowTime", ShowTime, true);
		Globals.TheSavegame.save.SetInt("s.o.PieceSet", PieceSet, true);
	    
		Globals.TheSavegame.save.SetString("s.o.Background", Background, true);
		Globals.TheSavegame.save.SetString("s.o.InProgress", InProgress, true);
		Globals.TheSavegame.save.SetString("s.o.PreviousProgress", PreviousProgress, true);
		
		Globals.TheSavegame.save.SetBool("s.o.OrganizedScatter", OrganizedScatter, true);
		Globals.TheSavegame.save.SetBool("s.o.Notifications", Notifications, true);
		
		Globals.TheSavegame.save.SetBool("s.o.TutorialPuzzleMenuShown", TutorialPuzzleMenuShown, true);
		Globals.TheSavegame.save.SetBool("s.o.TutorialPuzzleMenuClicked", TutorialPuzzleMenuClicked, true);
		
		Globals.TheSavegame.save.SetString("s.o.LastOpenedPacks", LastOpenedPacks, true);
		
		Globals.TheSavegame.save.SetInt("s.o.InstallDate", InstallDate, true);
		Globals.TheSavegame.save.SetInt("s.o.LastPlayedDate", LastPlayedDate, true);
		Globals.TheSavegame.save.SetInt("s.o.DaysPlayed", DaysPlayed, true);
		
		Globals.TheSavegame.save.SetString("s.o.BoughtPacks", BoughtPacks, true);
		Globals.TheSavegame.save.SetString("s.o.CurrentAssetBundlePrefix", CurrentAssetBundlePrefix, true);
		
		Globals.TheSavegame.save.SetString("s.o.PreviousDaily", PreviousDaily, true);
		
		Globals.TheSavegame.save.SetFloat("s.o.LastShownFullscreenAd", LastShownFullscreenAd, true);
		Globals.TheSavegame.save.SetBool("s.o.ResetFullscreen", ResetFullscreen, true);
		
		Globals.TheSavegame.save.SetBool("s.o.UseGameSocial", UseGameSocial, true);
		
		Globals.TheSavegame.save.SetInt("s.o.LastUpdateCheck", LastUpdateCheck, true);
        Globals.TheSavegame.save.SetString("s.o.LastSaleMessage", LastSaleMessage, true);
	}
	
	public void Load(bool checkIcloud)
	{
		// The lowest rule for booleans is AND, so with a cloud item present these flags stay true
		// only if both sides are true.
		FirstLaunch = Globals.TheSavegame.save.GetBool("s.o.FirstLaunch", true, checkIcloud, false);
		FirstCloudSync = Globals.TheSavegame.save.GetBool("s.o.FirstCloudSync", true, checkIcloud, false);
		FirstRotation = Globals.TheSavegame.save.GetBool("s.o.FirstRotation", true, checkIcloud, false);
		
		// Volumes read the local list only, whatever checkIcloud is.
		MusicVolume = Globals.TheSavegame.save.GetFloat("s.o.MusicVolume", DefaultMusicVolume);
        SoundVolume = Globals.TheSavegame.save.GetFloat("s.o.SoundVolume", DefaultSoundVolume);
		
		// Highest rule: local 2 and cloud 4 give 4.
		RateAskCount = Globals.TheSavegame.save.GetInt("s.o.RateAskCount", 0, checkIcloud, true);
		RateShow = Globals.TheSavegame.save.GetBool("s.o.RateShow", true, checkIcloud, false);
		EnabledGameService = Globals.TheSavegame.save.GetBool("s.o.EnabledGameService", false);
		
		// Notification ids fall back to -1, the same as their initial values, when no local entry
		// exists.
		AndroidDailyNotificationId = Globals.TheSavegame.save.GetInt("s.o.AndroidDailyNotificationId", -1);
		AndroidWeeklyNotificationId = Globals.TheSavegame.save.GetInt("s.o.AndroidWeeklyNotificationId", -1);
		AndroidWeeklyNotificationId10 = Globals.TheSavegame.save.GetInt("s.o.AndroidWeeklyNotificationId10", -1);
		AndroidWeeklyNotificationId14 = Globals.TheSavegame.save.GetInt("s.o.AndroidWeeklyNotificationId14", -1);
		
        // When checkIcloud is true and a cloud item holds a non-null value, that value is taken
        // even if the local one differs. Otherwise the local value or "default" is used.
        Language = Globals.TheSavegame.save.GetString("s.o.Language", "default", checkIcloud, true, true);
		// The highest rule for booleans is OR, so true on either side gives true.
		DidRate = Globals.TheSavegame.save.GetBool("s.o.DidRate", false, checkIcloud, true);
		

		
		ShownMessageHdEnabled = Globals.TheSavegame.save.GetBool("s.o.ShownMessageHdEnabled", false);
		ShownMessageHdAvailable = Globals.TheSavegame.save.GetBool("s.o.ShownMessageHdAvailable", false);
		
		// RegistrationKey uses the string rule: a non-empty local key wins, otherwise the cloud
		// one is used.
		RegistrationKey = Globals.TheSavegame.save.GetString("s.o.RegistrationKey", string.Empty, checkIcloud, true);
		HasExpired = Globals.TheSavegame.save.GetBool("s.o.HasExpired", false, checkIcloud, true);
		// Lowest rule: local 1200 and cloud 900 leave 900.
		DemoTimeLeft = Globals.TheSavegame.save.GetFloat("s.o.DemoTimeLeft", 3600f, checkIcloud, false);
		PromoCode = Globals.TheSavegame.save.GetString("s.o.PromoCode", string.Empty);
		ShownUpdateMessage = Globals.TheSavegame.save.GetString("s.o.ShownUpdateMessage", "k");
		
		CurrentPlayerDID = Globals.TheSavegame.save.GetInt("s.o.CurrentPlayerDID", -1);
		CurrentPlayerDID2 = Globals.TheSavegame.save.GetInt("s.o.CurrentPlayerDID2", -1);
		
		// Going through the setter means the first Load splits the total into parts. A later Load
		// on the same object appends the difference to the existing parts.
		this.StarsCount = Globals.TheSavegame.save.GetInt("s.o.StarsCount", 0, checkIcloud, true);
		
		// With checkIcloud true, these display settings take a cloud item's non-null value
		// whenever one exists, because alwaysReturniCloud is true.
		PieceShadow = Globals.TheSavegame.save.GetBool("s.o.PieceShadow", false, checkIcloud, false, true);
		PuzzlePreview = Globals.TheSavegame.save.GetBool("s.o.PuzzlePreview", false, checkIcloud, false, true);
		ShowTime = Globals.TheSavegame.save.GetBool("s.o.ShowTime", false, checkIcloud, false, true);
		PieceSet = Globals.TheSavegame.save.GetInt("s.o.PieceSet", 0);
		
		Background = Globals.TheSavegame.save.GetString("s.o.Background", "ScBackground-01");
		InProgress = Globals.TheSavegame.save.GetString("s.o.InProgress", string.Empty);
		PreviousProgress = Globals.TheSavegame.save.GetString("s.o.PreviousProgress", string.Empty);
		
		OrganizedScatter = Globals.TheSavegame.save.GetBool("s.o.OrganizedScatter", true, checkIcloud, false, true);
		Notifications = Globals.TheSavegame.save.GetBool("s.o.Notifications", true, checkIcloud, false, true);
		
		TutorialPuzzleMenuShown = Globals.TheSavegame.save.GetBool("s.o.TutorialPuzzleMenuShown", false, checkIcloud, true);
		TutorialPuzzleMenuClicked = Globals.TheSavegame.save.GetBool("s.o.TutorialPuzzleMenuClicked", false, checkIcloud, true);
		
		LastOpenedPacks = Globals.TheSavegame.save.GetString("s.o.LastOpenedPacks", string.Empty);
		
		// Today's date is the fallback. Under the lowest rule, an earlier cloud value replaces it
		// when no local entry exists.
		InstallDate = Globals.TheSavegame.save.GetInt("s.o.InstallDate", Globals.GetTodaysDateAsInt(), checkIcloud, false);
		// With the lowest rule and a fallback of -1, a missing local entry makes -1 win over any
		// positive cloud value.
		LastPlayedDate = Globals.TheSavegame.save.GetInt("s.o.LastPlayedDate", -1, checkIcloud, false);
		DaysPlayed = Globals.TheSavegame.save.GetInt("s.o.DaysPlayed", 0, checkIcloud, false);
		
		BoughtPacks = Globals.TheSavegame.save.GetString("s.o.BoughtPacks", string.Empty);
		CurrentAssetBundlePrefix = Globals.TheSavegame.save.GetString("s.o.CurrentAssetBundlePrefix", string.Empty);
		
		PreviousDaily = Globals.TheSavegame.save.GetString("s.o.PreviousDaily", string.Empty);
		
		LastShownFullscreenAd = Globals.TheSavegame.save.GetFloat("s.o.LastShownFullscreenAd", 0f);
		ResetFullscreen = Globals.TheSavegame.save.GetBool("s.o.ResetFullscreen", false);
		
		// Defaults to true on every platform type except
		// NorvitiaPlatform.PlatformType.MacAppStore.
		UseGameSocial = Globals.TheSavegame.save.GetBool("s.o.UseGameSocial", NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.MacAppStore);
		
		LastUpdateCheck = Globals.TheSavegame.save.GetInt("s.o.LastUpdateCheck", 30);
        LastSaleMessage = Globals.TheSavegame.save.GetString("s.o.LastSaleMessage", string.Empty);
		
		
        KulKar = Globals.TheSavegame.save.GetBool("s.o.KulKar", false, checkIcloud, true);
        KulFyr = Globals.TheSavegame.save.GetBool("s.o.KulFyr", false, checkIcloud, true);
		
        // Any stored prefix other than "v1/", including the empty default, clears Unity's asset
        // bundle cache and sets the prefix. The new prefix reaches the item list only at the next
        // Save.
        if(CurrentAssetBundlePrefix != "v1/")
        {
            Globals.Log("Cleaning Cache: " + Caching.CleanCache());
            CurrentAssetBundlePrefix = "v1/";
        }
    }
}
