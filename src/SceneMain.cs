/*
 * Acts as the scene's central controller. It holds inspector references to the panels, sprites and
 * helpers, exposes itself through a lazily found static Instance, and wires startup, pause, resume
 * and input to them. Awake loads or creates the savegame, prepares packs, ads, purchases, options
 * and notifications, then saves. Start counts the play day and runs LateStart, which lays out
 * panels, sets up anchors and either resumes the saved in-progress puzzle or opens the startup
 * panel. Static hide positions derived from screen height are shared with other panels, gestures
 * are forwarded to the Puzzle, and Escape walks the active panels in priority order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using Prime31;
using UnityEngine.Cloud.Analytics;

public class SceneMain : MonoBehaviour
{
	/// <summary>
	/// Side bar panels are 180 units wide; SetupPositions hides bars at plus or minus 190, which is
	/// ten units past this width.
	/// </summary>
	public const float BAR_MENU_WIDTH = 180;

	public GameObject PrefabSceneLoad;
	public GameObject PrefabPackDownloadManager;
	public GameObject PrefabAutoDownloadManager;
	
	public Camera CameraGame;
	
	public tk2dCamera tk2dCameraGame;
	
	public GoalList TheGoalList;
	
	public OptionsBehaviour TheOptionsBehaviour;
	public CreditsBehaviour TheCreditsBehaviour;
	public GameMenuBehaviour TheGameMenuBehaviour;
	public PuzzleMenuBehaviour ThePuzzleMenuBehaviour;
	public FinishedMenuBehaviour TheFinishedMenuBehaviour;
	public MessageBoxBehaviour TheMessageBoxBehaviour;
	public HelpBehaviour TheHelpBehaviour;
	public PopupMessageBehaviour ThePopupMessageBehaviour;
    public PopupProgressBehaviour ThePopupProgressBehaviour;
    public PacksBehaviour ThePacksBehaviour;
	public StarsBehaviour TheStarsBehaviour;
	public LoadingGameBehaviour TheLoadingGameBehaviour;
	public NorvitiaAdInterstitial TheNorvitiaAdInterstitial;
	public NorvitiaAdBanner TheNorvitiaAdBanner;
	public ShareListBehaviour TheShareListBehaviour;
	
	public AutoDownloadManager TheAutoDownloadManager;
	public BackgroundDownloadManager TheBackgroundDownloadManager;
	public NorvitiaImagePicker TheNorvitiaImagePicker;
	
	public BuyBehaviour TheBuyBehaviour;
	public StartupBehaviour TheStartupBehaviour;
	
	public DragRecognizer FingerGesturesDragRecognizer;
	
	public tk2dFontData FontNormal;
	public tk2dFontData FontNormal26;
	
	public Puzzle ThePuzzle;
	
	public tk2dSpriteCollectionData ScDataBackground;

	public Tutorial TheTutorial;
	
	public SoundCore TheSoundCore;
	
	public MusicPlayer TheMusicPlayer;
	
	public Transform TransformPanelMainPacks;
	public Transform TransformPanelMainOptions;
	public Transform TransformPanelMainGoals;
	public Transform TransformPanelMainCredits;
	public Transform TransformPanelMainHelp;
	public Transform TransformPanelMainLoadingGame;
	public Transform TransformPanelMainShare;
	public Transform TransformPanelMainStartup;
	
	public Transform TransformPanelBarGameMenu;
	public Transform TransformPanelBarBackMenu;
	public Transform TransformPanelBarPuzzleMenu;
	public Transform TransformPanelBarFinishedMenu;
	
	public Transform TransformPanelFps;
	public Transform TransformPanelMessageBox;
	public Transform TransformPanelPopupMessage;
	public Transform TransformPanelPopupProgress;
	public Transform TransformPanelAutoProgress;
	public Transform TransformPanelStars;
	public Transform TransformPanelNorvitiaAdBanner;
	public Transform TransformPanelNorvitiaAdInterstitial;
	
	public tk2dSprite SpriteBackground;
	public tk2dSprite SpriteUiBackground;
	public tk2dSprite SpriteLoadingBackground;
	public tk2dSlicedSprite SpriteOverlayBlackBackground;
	public tk2dSlicedSprite SpriteOverlayBlackBackgroundGame;
	
	public GameObject GoButtonMenu;
	public GameObject GoButtonPuzzleMenu;
	public GameObject GoTutorialPuzzleMenu;
	
	public GameObject GoUiBackground;
	
	public tk2dSpriteCollectionData SpriteCollectionMain;
	
	public tk2dTextMesh TextTime;
	public tk2dTextMesh TextTimeShadow;
	
	public BoxCollider ColliderButtonMenu;
	public BoxCollider ColliderButtonPuzzleMenu;
	
	public static Vector3 UNDO_LIST_HIDDEN 						= new Vector3(0, -60, 0);
	public static Vector3 POSITION_EXTRA_BAR_PANEL_SHOW 		= new Vector3(0, 0, 0);
	public static Vector3 POSITION_EXTRA_BAR_PANEL_HIDE			= new Vector3(0, 0, 0);
	public static Vector3 POSITION_BAR_PANEL_SHOW		 		= new Vector3(0, 0, 0);
	public static Vector3 POSITION_BAR_PANEL_HIDE				= new Vector3(0, 0, 0);
	/// <summary>
	/// Show positions stay at the origin. The hide positions start at zero and are filled from the
	/// camera's screen height by SetupPositions, so they only hold real values after Awake has run.
	/// </summary>
	public static Vector3 POSITION_MAIN_PANEL_SHOW 				= new Vector3(0, 0, 0);
	public static Vector3 POSITION_MAIN_PANEL_HIDE 				= new Vector3(0, 0, 0);
	public static Vector3 POSITION_BOTTOM_PANEL_HIDE 			= new Vector3(0, 0, 0);
	public static Vector3 POSITION_BOTTOM_SMALL_PANEL_HIDE 		= new Vector3(0, 0, 0);
	public static Vector3 POSITION_TOP_SMALL_PANEL_HIDE 		= new Vector3(0, 0, 0);
	/// <summary>
	/// A fixed offset far above the view that does not depend on screen size, unlike the values
	/// SetupPositions computes.
	/// </summary>
	public static Vector3 POSITION_COMPLETELY_HIDDEN 			= new Vector3(0, 5000, 0);
	
	static SceneMain s_Instance = null;
	/// <summary>
	/// Found on first access and cached. With no SceneMain this returns null and logs only in the
	/// editor; with several, FindObjectOfType returns whichever it finds first.
	/// </summary>
	public static SceneMain Instance {
		get {
			if( s_Instance == null ) {
				s_Instance = FindObjectOfType( typeof( SceneMain ) ) as SceneMain;
				if( s_Instance == null && Application.isEditor ) {
					Debug.Log( "Could not locate a SceneMain object. You have to have exactly one SceneMain in the scene." );
				}
			}
			
			return s_Instance;
		}
	}
	
	/// <summary>
	/// Handler for the bar back button, invoked by ButtonPanelBarBack and by Escape when the back
	/// bar is visible; when null, back does nothing from the button.
	/// </summary>
	public Action OnPanelBarBackClicked;

	/// <summary>
	/// Set in Awake when the update message is due, then consumed once in LateStart, which clears
	/// it before showing the message box.
	/// </summary>
	private bool showUpdateMessage = false;

	public NorvitiaPanel CurrentBarPanel;
	public NorvitiaPanel CurrentExtraBarPanel;
	/// <summary>
	/// UpdateKeys uses a non-null CurrentMainPanel to decide that Escape closes or navigates a
	/// panel rather than counting toward quitting.
	/// </summary>
	public NorvitiaPanel CurrentMainPanel;
	
	/// <summary>
	/// On pause this saves progress, stamps the time for the ad system and, except on PC builds,
	/// covers the screen with the opaque overlay. On resume the stamp decides whether a fullscreen
	/// ad may show and whether the overlay fades or is hidden at once.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		// Marks that the fade tween now owns the overlay, so the last step of resume does not hide
		// it and cut the fade short.
		bool overlayFading = false;
		if (paused)
		{
			if (Globals.TheSavegame != null)
			{
				Globals.TheSavegame.Save(false);
			}
			
			if (Globals.TheAdSystem != null)
			{
				Globals.TheAdSystem.lastSessionTime = DateTime.Now;
			}
			
			if (Globals.IsPcBuild() == false && SpriteOverlayBlackBackground != null)
			{
				SpriteOverlayBlackBackground.color = Color.black;
				SpriteOverlayBlackBackground.gameObject.SetActive(true);
			}
		}
		else
		{
			// An interstitial still marked as showing on resume is closed through the events
			// handler.
			if (NorvitiaAdmobEvents.ShowingInterstitial)
			{
				NorvitiaAdmobEvents.ClosedInterstitial();
			}
			
			if (Globals.TheAdSystem != null)
			{
				TimeSpan difference = DateTime.Now.Subtract(Globals.TheAdSystem.lastSessionTime);
				// Example: paused at 12:00 and resumed at 12:04 gives 4 minutes, so no ad shows
				// and the overlay is simply hidden; resumed at 12:06 gives 6 minutes and takes
				// this branch.
				if (difference.TotalMinutes >= 5)
				{
					if (OnlineOptions.showad2 == 1)
					{
						Globals.TheAdSystem.ShowFullscreenAd("Startup", false);
					}
					
					if (Globals.IsPcBuild() == false)
					{
						FadeOutOverlayBlack();
						overlayFading = true;
					}
				}
			}
			
			// Runs on each resume regardless of elapsed time; Awake calls it with false.
			NorvitiaNetwork.Instance.CheckFeed(true);

			if (overlayFading == false && SpriteOverlayBlackBackground != null)
			{
				SpriteOverlayBlackBackground.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Mirrors the pause save; skipped when no savegame has been created yet.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (Globals.TheSavegame != null)
		{
			Globals.TheSavegame.Save(false);
		}
	}

	// Use this for initialization
	void Awake()
	{
		// Seeds the random generator from the clock, so each launch gets a different sequence.
		SimpleRNG.SetSeedFromSystemTime();
		
		tk2dUIManager.KxCheckForModification();

		// The camera must be registered and scaled before SetupPositions, which reads its
		// ScreenExtents height.
		Globals.CameraGame = CameraGame;

		Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
		
		SetupPositions();
		
		// Packs are created before the later pack calls in this method, which all work on them.
		ThePacksBehaviour.CreatePacks();
		
		// The savegame lives on Globals, so it is created and loaded only once per process and a
		// reloaded scene reuses it. A scheduled cloud load runs after the local load, so its data
		// wins, and the flag is then cleared. Language and texts are set only after loading.
		if (Globals.TheSavegame == null) {
			Globals.TheSavegame = new Savegame();
			Globals.TheSavegame.Load(false);
			if ( Globals.ScheduledCloudLoad==true ){
				Globals.TheSavegame.Load(true);
				Globals.ScheduledCloudLoad =false;
			}
			Globals.SetGameLanguage();
			Globals.TextManager.Refresh();
			Globals.ReplacePcBuildText();
		}
		
		ThePacksBehaviour.CleanDailyPuzzles();
		
		// A puzzle counts as in progress when its id followed by '|' appears in InProgress; for
		// example, PreviousProgress "a7" matches when InProgress contains "a7|". In that case
		// LateStart will resume it, so the UI background is shown at once and no fade runs;
		// otherwise the black overlay fades out.
		if (string.IsNullOrEmpty(Globals.TheOptions.PreviousProgress) || Globals.TheOptions.InProgress.Contains(Globals.TheOptions.PreviousProgress + "|") == false){
			FadeOutOverlayBlack();
		} else {
			GoUiBackground.SetActive(true);
			SpriteOverlayBlackBackground.gameObject.SetActive(false);
		}
		
		// The ad system is recreated on each Awake and replaces any earlier instance on Globals.
		Globals.TheAdSystem = new NorvitiaAdSystem();
		Globals.TheAdSystem.Init();
		
		NorvitiaIapSystem.Instance.UpdatePrices();
		NorvitiaIapSystem.Instance.UpdatePurchasedItems();

        if (Globals.TheOptions.FirstLaunch == true)
        {
            ThePacksBehaviour.RemoveShopNewMarks();
        }

        ThePacksBehaviour.AddRatePack(false);

        ThePacksBehaviour.UpdateAvailablePacks();
		
		SetBackgroundScale();
		
		SetupOptions();
		
		NorvitiaNetwork.Instance.CheckFeed(false);
	
		// FirstLaunch is cleared only later in this method, so this check and the earlier one both
		// see true on a first launch, which opens the startup panel with the tutorial message
		// right away.
		if (Globals.TheOptions.FirstLaunch == true)
		{
			TheTutorial.TutorialTouchMessage = true;
			
			TheStartupBehaviour.Setup();
			TransformPanelMainStartup.gameObject.SetActive(true);
			
			TheStartupBehaviour.ShowTutorialMessage();
			TheStartupBehaviour.Activate(-1);
		}
		
        ProcessNotifications();

		TheNorvitiaImagePicker.Setup();
		
		// The FPS panel is destroyed on each launch, so TransformPanelFps must not be used
		// afterwards.
		UnityEngine.Object.Destroy(TransformPanelFps.gameObject);

		// The update message shows at most once per marker. ShownUpdateMessage is set to the
		// marker on both branches, so a later launch with the same marker skips it, and a first
		// launch records the marker without showing anything.
		if (Globals.HasUpdateMessage() == true && string.IsNullOrEmpty("k") == false && Globals.TheOptions.FirstLaunch == false && Globals.TheOptions.ShownUpdateMessage != "k")
		{
			Globals.TheOptions.ShownUpdateMessage = "k";
			showUpdateMessage = true;
		}
		else 
		{
		    Globals.TheOptions.ShownUpdateMessage = "k";
		}

		if (Globals.TheOptions.FirstLaunch == true)
		{
			Globals.TheOptions.FirstLaunch = false;
		}
		
	  	// One save after startup persists the new notification ids, the cleared FirstLaunch flag
	  	// and the shown marker.
	  	Globals.TheSavegame.Save(false);
		
		Globals.Log("HD: " + Globals.Is2x + ", Tablet: " + Globals.IsTablet() + ", Low Memory Device: " + Globals.IsLowMemoryDevice() + " (" + SystemInfo.systemMemorySize + ")");
	}
	
	/// <summary>
	/// Counts distinct days played. For example, LastPlayedDate 100 with today 101 stores 101 and
	/// adds one; a second launch while today is still 101 changes nothing.
	/// </summary>
	private void LogDayManager()
    {
        if (Globals.TheOptions.LastPlayedDate < Globals.GetTodaysDateAsInt())
        {
            Globals.TheOptions.LastPlayedDate = Globals.GetTodaysDateAsInt();
            Globals.TheOptions.DaysPlayed++;
        }
        else
        {
            return;
        }
	}
	
	/// <summary>
	/// Runs only when the camera's first resolution override is not fit-height. It scales the
	/// background so its sprite height matches the visible screen height and copies that uniform
	/// scale to the UI and loading backgrounds. For example, extents 768 high over sprite bounds
	/// 512 high give a scale of 1.5.
	/// </summary>
	public void SetBackgroundScale()
	{
		if (tk2dCameraGame.resolutionOverride[0].autoScaleMode != tk2dCameraResolutionOverride.AutoScaleMode.FitHeight)
		{
			float scaleFactor = tk2dCameraGame.ScreenExtents.height / SpriteBackground.CurrentSprite.GetBounds().size.y;
			SpriteBackground.scale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			SpriteUiBackground.scale = SpriteBackground.scale;
			SpriteLoadingBackground.scale = SpriteBackground.scale;
		}
	}

    /// <summary>
    /// Replaces the reminder notifications on each launch. Earlier ids are cancelled, then all
    /// pending notifications, and when notifications are enabled three are scheduled 7, 10 and 14
    /// days out, with their ids saved for the next launch.
    /// </summary>
    private void ProcessNotifications()
    {
        Prime31.EtceteraAndroid.checkForNotifications();

        DateTime dateNow = DateTime.Now;
        DateTime timeNow = dateNow;
        // Outside the 10 to 22 hour window, the base time moves to 11:00 today. The delays below are
        // counted from now, so reminders from a night launch come at 11:00.
        if (timeNow.Hour < 10 || timeNow.Hour > 22)
        {
            timeNow = new DateTime(dateNow.Year, dateNow.Month, dateNow.Day, 11, 0, 0, dateNow.Kind);
        }

        // Delays run from now to the shifted base time. For example, a launch at 23:30 uses 11:00
        // today, giving 6 days 11.5 hours to 11:00 seven dates later, and a launch at 03:00 gives
        // 7 days 8 hours. Hour 22 counts as inside the window, so 22:59 keeps an exact 7 days.
        TimeSpan diffTimeWeekly = timeNow.AddDays(7).Subtract(dateNow);
        TimeSpan diffTimeWeekly10 = timeNow.AddDays(10).Subtract(dateNow);
        TimeSpan diffTimeWeekly14 = timeNow.AddDays(14).Subtract(dateNow);

        if (Globals.TheOptions.AndroidWeeklyNotificationId != -1)
        {
            Prime31.EtceteraAndroid.cancelNotification(Globals.TheOptions.AndroidWeeklyNotificationId);
        }

        if (Globals.TheOptions.AndroidWeeklyNotificationId10 != -1)
        {
            Prime31.EtceteraAndroid.cancelNotification(Globals.TheOptions.AndroidWeeklyNotificationId10);
        }

        if (Globals.TheOptions.AndroidWeeklyNotificationId14 != -1)
        {
            Prime31.EtceteraAndroid.cancelNotification(Globals.TheOptions.AndroidWeeklyNotificationId14);
        }

        Prime31.EtceteraAndroid.cancelAllNotifications();

        if (Globals.TheOptions.Notifications == true)
        {
            string msgWeekly = Globals.TextManager.GetText("notification weekly").Replace("#", Globals.GAMENAME);

            // A single configuration is reused and only secondsFromNow changes between the three
            // schedule calls, so all three share their text and extra data.
            Prime31.AndroidNotificationConfiguration configWeekly = new Prime31.AndroidNotificationConfiguration((long)diffTimeWeekly.TotalSeconds, Globals.GAMENAME, msgWeekly, msgWeekly);
            configWeekly.extraData = "notification weekly";
            configWeekly.sound = false;
            configWeekly.vibrate = false;
            configWeekly.secondsFromNow = (long)diffTimeWeekly.TotalSeconds;
            Globals.TheOptions.AndroidWeeklyNotificationId = Prime31.EtceteraAndroid.scheduleNotification(configWeekly);

            configWeekly.secondsFromNow = (long)diffTimeWeekly10.TotalSeconds;
            Globals.TheOptions.AndroidWeeklyNotificationId10 = Prime31.EtceteraAndroid.scheduleNotification(configWeekly);

            configWeekly.secondsFromNow = (long)diffTimeWeekly14.TotalSeconds;
            Globals.TheOptions.AndroidWeeklyNotificationId14 = Prime31.EtceteraAndroid.scheduleNotification(configWeekly);
        }
    }
	
	// Use this for initialization
	void Start()
	{
		// Runs in Start, after Awake has loaded the options it updates.
		LogDayManager();
		// Started by name so ResizedWindow can stop it by the same name; true marks the launch
		// run.
		StartCoroutine("LateStart", true);
	}
	
	/// <summary>
	/// SetupPositions runs both before and after two end-of-frame waits, so the final positions use
	/// the camera extents as they stand two frames later. Anchors are set up only after that.
	/// </summary>
	IEnumerator LateStart(bool isStartup)
	{
		LateStartCode();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		LateStartCode();

		// Each anchor is set up on its own, and an exception in one is swallowed so the rest still
		// run.
		for (int i = 0; i < Globals.ListGuiAnchor.Count; ++i)
		{
			GuiAnchor ga = Globals.ListGuiAnchor[i];
			if (ga != null)
			{
				try
				{
					ga.Setup();
				}
				catch {}
			}
		}
		
		// Launch-only steps; a resize restart passes false and goes straight to the update message
		// and cleanup.
		if (isStartup == true)
		{
			bool loadingGame = false;
			// Resumes the saved puzzle only when no crashed custom photo is pending and
			// PreviousProgress still appears in InProgress with its '|' terminator. The group
			// comes from the progress group and the item is looked up by id; if either is missing,
			// both are cleared and no game loads.
			if (string.IsNullOrEmpty(Globals.GotCrashedCustomPhoto) && string.IsNullOrEmpty(Globals.TheOptions.PreviousProgress) == false && Globals.TheOptions.InProgress.Contains(Globals.TheOptions.PreviousProgress + "|"))
			{
				ThePacksBehaviour.UpdateDailyItem();
			    ThePacksBehaviour.CurrentPackDataGroup = ThePacksBehaviour.ProgressPackDataGroup;
			    
				if (ThePacksBehaviour.CurrentPackDataGroup != null)
				{
					ThePacksBehaviour.UpdateProgressGroup();
					
					PackDataBase pdb = ThePacksBehaviour.FindItemInPackDataBaseList(ThePacksBehaviour.CurrentPackDataGroup.ListChildren, Globals.TheOptions.PreviousProgress);
					ThePacksBehaviour.CurrentPackDataItem = pdb as PackDataItem;
                    
				}

				if (ThePacksBehaviour.CurrentPackDataGroup != null && ThePacksBehaviour.CurrentPackDataItem != null)
				{
					loadingGame = true;
					ThePacksBehaviour.DownloadTextureMain();
					ThePacksBehaviour.StartGame();
					// Only the group is cleared after StartGame; the item stays set.
					ThePacksBehaviour.CurrentPackDataGroup = null;
				}
				else
				{
					ThePacksBehaviour.CurrentPackDataGroup = null;
					ThePacksBehaviour.CurrentPackDataItem = null;
				}
			}
			
			// Opens the startup panel unless a game is loading or the panel is already active, as
			// it is after a first launch in Awake.
			if (loadingGame == false && TransformPanelMainStartup.gameObject.activeInHierarchy == false)
			{
				TheStartupBehaviour.Setup();
				TransformPanelMainStartup.gameObject.SetActive(true);
				TheGameMenuBehaviour.Activate(-1);
				TheStartupBehaviour.Activate(-1);
			}
			
			// A photo path left from an interrupted picker is replayed through the album chooser
			// success handler on the custom photo list, then cleared so it is handled once.
			if (string.IsNullOrEmpty(Globals.GotCrashedCustomPhoto) == false)
			{
				ThePacksBehaviour.Activate(-1);
				ThePacksBehaviour.ShowList(ThePacksBehaviour.CustomPhotoPackDataGroup);
				NorvitiaEtceteraAndroidEvents.albumChooserSucceededEvent(Globals.GotCrashedCustomPhoto);
				Globals.GotCrashedCustomPhoto = string.Empty;
			}
			
			Invoke("LateResetFullscreen", 1);
		}
		
		// Checked on both launch and resize runs; clearing the flag first keeps the box to a
		// single showing.
		if (showUpdateMessage == true)
		{
			showUpdateMessage = false;
			TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, (Globals.TheOptions.KulKar ? "^cFF0FNew in this version:^cFFFF\n\n- 6 new free 'City Streets' puzzles!\n- 12 new puzzles added to 'Alaska' pack!\n- 12 new premium packs in the Shop!\n\nEnjoy!" : "^cFF0FNew in this version:^cFFFF\n\n- 6 new free 'City Streets' puzzles!\n- 12 new puzzles added to 'Alaska' pack!\n- 12 new premium packs in the Shop!\n\nEnjoy!"), Globals.TextManager.GetText("OK"), string.Empty, string.Empty, null, true);
        }
		
		Globals.UpdatePuzzleTextManager();
		// Frees unused assets and memory after the startup work; this also runs after each resize
		// restart.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
	
	private void LateStartCode()
	{
		SetupPositions();
	}

	private void LateResetFullscreen()
	{
	}
	
	/// <summary>
	/// The hide offsets depend on the camera's screen height, so they are recomputed whenever the
	/// resolution changes. For example, a height of 768 puts the main panel hide at y 778, the
	/// bottom hide at -778 and the small panels at plus or minus 394.
	/// </summary>
	private void SetupPositions()
	{
		POSITION_EXTRA_BAR_PANEL_HIDE 			= new Vector3(190, 0, 0);
		POSITION_BAR_PANEL_HIDE 				= new Vector3(-190, 0, 0);
		POSITION_MAIN_PANEL_HIDE 				= new Vector3(0, tk2dCameraGame.ScreenExtents.height + 10, 0);
		POSITION_BOTTOM_PANEL_HIDE 				= new Vector3(0, -(tk2dCameraGame.ScreenExtents.height + 10), 0);
		POSITION_BOTTOM_SMALL_PANEL_HIDE 		= new Vector3(0, -(tk2dCameraGame.ScreenExtents.height / 2 + 10), 0);
		POSITION_TOP_SMALL_PANEL_HIDE 			= new Vector3(0, tk2dCameraGame.ScreenExtents.height / 2 + 10, 0);
	}
	
	/// <summary>
	/// Applies the saved sound volume and background. When the saved background needs a download
	/// that is not cached, "ScBackground-01" is loaded first; the saved background is then still
	/// requested, and LoadBackground ignores names it cannot find.
	/// </summary>
	public void SetupOptions()
	{
		tk2dUIAudioManager.Instance.audioSrc.volume = Globals.TheOptions.SoundVolume;
		BackgroundItem bi = TheOptionsBehaviour.FindBackgroundItem(Globals.TheOptions.Background);
		if (bi != null)
		{
			bi.Init();
			if (bi.IsDownloadable == true && bi.IsFileCached() == false)
			{
				LoadBackground("ScBackground-01");
			}
		}
		LoadBackground(Globals.TheOptions.Background);
	}
	
	
	/// <summary>
	/// Gesture callbacks are forwarded unchanged to ThePuzzle.
	/// </summary>
	private void OnTap( TapGesture gesture )
	{
		ThePuzzle.OnTap( gesture );
	}
	
	private void OnPinch(PinchGesture gesture)
	{
		ThePuzzle.OnPinch(gesture);
	}

   private void OnDoubleTap(TapGesture gesture)
	{
		ThePuzzle.OnDoubleTap(gesture);
	}
	
	private void OnDrag(DragGesture gesture)
	{
		ThePuzzle.OnDrag(gesture);
	}
	
	
	/// <summary>
	/// Maps a piece set index to its name; any other value gives an empty string.
	/// </summary>
	public string GetPieceSetString(int theSet)
	{
		switch(theSet)
		{
			case 0:
				return "Standard";
			case 1:
				return "Spike";
			case 2:
				return "Rectangle";
			default:
				return string.Empty;
		}
	}
	
	private void ButtonGooglePlusSignIn()
	{
	}
	
	/// <summary>
	/// Opens the game menu only when its state is HIDING. Activate is also used elsewhere in this
	/// class to close panels that are SHOWING.
	/// </summary>
	public void ButtonMenu()
	{
		if (Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
		{
			Instance.TheGameMenuBehaviour.Activate();
		}
	}

	/// <summary>
	/// Records that the tutorial hint was used and hides it before opening the puzzle menu.
	/// </summary>
	public void ButtonPuzzleMenu()
	{
		Globals.TheOptions.TutorialPuzzleMenuClicked = true;
		
		Instance.GoTutorialPuzzleMenu.SetActive(false);
		
		ThePuzzle.StopTweenPuzzleMenuButton();
		if (Instance.ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
		{
			Instance.ThePuzzleMenuBehaviour.Activate();
		}
	}
	
	/// <summary>
	/// Makes sure the game menu is showing, then forwards the click to its puzzles button.
	/// </summary>
	public void ButtonPuzzles()
	{
	    if (TheGameMenuBehaviour.PanelState != NorvitiaPanel.PANEL_STATE.SHOWING)
	    {
	        TheGameMenuBehaviour.Activate();
	    }

	    TheGameMenuBehaviour.ButtonPuzzles();
	}
    
	public void ButtonPause()
	{
		ThePuzzleMenuBehaviour.ButtonPause();
	}
	
	public void ButtonNorvitiaBannerAd()
	{
		if (TheNorvitiaAdBanner != null)
		{
			TheNorvitiaAdBanner.ButtonClickedAd();
		}
	}
	
	public void ButtonPanelBarBack()
	{
		if (OnPanelBarBackClicked != null)
		{
			OnPanelBarBackClicked();
		}
	}
	
	/// <summary>
	/// Background names that are not found are ignored.
	/// </summary>
	public void LoadBackground(string background)
	{
		BackgroundItem bi = TheOptionsBehaviour.FindBackgroundItem(background);
		if (bi != null)
		{
			bi.Init();
			TheOptionsBehaviour.SelectedBackground(bi);
		}
	}
	
	/// <summary>
	/// Hides the overlay once it has faded to fully transparent.
	/// </summary>
	public void TweenFadeOutOverlayBlackCompleted(AbstractGoTween tween)
	{
		SpriteOverlayBlackBackground.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Sets the overlay to opaque black with no fade; FadeOutOverlayBlack reveals the screen again.
	/// </summary>
	public void MakeScreenBlack()
	{
		SpriteOverlayBlackBackground.color = new Color(0, 0, 0, 1);
		SpriteOverlayBlackBackground.gameObject.SetActive(true);
	}
	
	private GoTween TweenFadeoutBlack;
	/// <summary>
	/// Any running fade is completed and destroyed first, so only one tween drives the overlay. The
	/// overlay then resets to opaque and fades to transparent over one second after a 0.75 second
	/// delay, and the completion callback hides it.
	/// </summary>
	public void FadeOutOverlayBlack()
	{
		if (SpriteOverlayBlackBackground == null)
		{
			return;
		}
		
		if (TweenFadeoutBlack != null)
		{
			TweenFadeoutBlack.complete();
			TweenFadeoutBlack.destroy();
			TweenFadeoutBlack = null;
		}
		
		SpriteOverlayBlackBackground.color = Color.black;
		SpriteOverlayBlackBackground.gameObject.SetActive(true);
		TweenFadeoutBlack = Go.to(SpriteOverlayBlackBackground, 1, new GoTweenConfig()
								.colorProp("color", new Color(0, 0, 0, 0), false)
								.setDelay(0.75f)
								.onComplete(new System.Action<AbstractGoTween>(TweenFadeOutOverlayBlackCompleted)));
	}
	
	/// <summary>
	/// Takes the next source from SoundCore and returns it, so the caller can stop a looping sound
	/// later.
	/// </summary>
	public AudioSource PlaySoundClip(AudioClip theSound, bool loop = false)
	{
		AudioSource source = TheSoundCore.GetNextAudioSource();
		source.clip = theSound;
		source.loop = loop;
		TheSoundCore.PlaySound(source);
		return source;
	}

    /// <summary>
    /// Wraps a single string under the key "Parameter".
    /// </summary>
    public void AnalyticsLogEvent(string name, string parameter)
    {
        Dictionary<string, object> eventParameter = new Dictionary<string, object> {{ "Parameter", parameter }};
        
        UnityAnalyticsLogEventWithParameters(name, eventParameter);
    }
    
    /// <summary>
    /// A failed result is only logged, and any exception from the analytics call is swallowed so it
    /// does not reach the caller.
    /// </summary>
    public void UnityAnalyticsLogEventWithParameters(string eventName, Dictionary<string, object> eventParameters)
	{
	    try
		{
		    AnalyticsResult result = UnityAnalytics.CustomEvent(eventName, eventParameters);
			if (result != AnalyticsResult.Ok)
			{
			    Globals.Log("Unity Analytics Failed: " + result);
			}
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Rescales the camera and restarts LateStart without the launch steps, so panel positions and
	/// anchors follow the new size.
	/// </summary>
	public void ResizedWindow()
	{
		Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);
		
		StopCoroutine("LateStart");
		StartCoroutine("LateStart", false);
		Globals.Log("Resized window.");
	}
	
	/// <summary>
	/// Opens the finished panel only when it is hidden, closing the puzzle menu first. The stars
	/// panel appears when either of the first two flags is set, so newStars needs at least two
	/// entries, and a banner ad follows.
	/// </summary>
	public void ShowPanelFinished(bool[] newStars, bool setIsTutorialPuzzle)
	{
		if (TheFinishedMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
		{
			if (ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
			{
				ThePuzzleMenuBehaviour.Activate();
			}
			TheFinishedMenuBehaviour.Show(newStars, setIsTutorialPuzzle);

	        if (newStars[0] == true || newStars[1] == true)
	        {
	            TheStarsBehaviour.Show(true);
	        }

			Globals.TheAdSystem.ShowBannerAd();
		}
    }
	
	// Update is called once per frame
	void Update()
	{
		UpdateKeys();
		UpdateResize();
	}
	
	private void UpdateResize()
	{
	}
	
	/// <summary>
	/// After a 0.75 second wait, windowed mode is set to 1186 by 720 and fullscreen to the last
	/// entry of Screen.resolutions, then the layout is refreshed.
	/// </summary>
	private IEnumerator ThreadWaitFullscreen()
	{
		yield return new WaitForSeconds(0.75f);
		if (Screen.fullScreen == false)
		{
			Screen.SetResolution(1186, 720, false);
		}
		else
		{
			Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length - 1].width, Screen.resolutions[Screen.resolutions.Length - 1].height, true);
		}
		
		ResizedWindow();
	}

	/// <summary>
	/// Counts Escape presses toward quitting; each press schedules a reset to zero five seconds
	/// later.
	/// </summary>
	int numBackExitTapped = 0;
	
	private void InvokeResetExitTaps()
	{
		numBackExitTapped = 0;
	}
	
	/// <summary>
	/// Escape goes to the first match. An open message box takes it first. Otherwise, with a main
	/// panel, it does nothing while loading, goes back in packs, counts toward quitting on startup,
	/// calls the bar back handler when that bar is visible, or toggles the panel. With no main
	/// panel it opens the game menu on PC or counts toward quitting elsewhere.
	/// </summary>
	private void UpdateKeys()
	{
		if (Input.GetKeyUp(KeyCode.Escape) == true)
		{
			if (TheMessageBoxBehaviour.IsActive == true)
			{
				TheMessageBoxBehaviour.ButtonBack();
			}
			else if (CurrentMainPanel != null)
			{
				if (TheLoadingGameBehaviour.IsActive == true)
				{
				}
				else if (ThePacksBehaviour.IsActive == true)
				{
					ThePacksBehaviour.ButtonGoBack();
				}
				else if (TheStartupBehaviour.IsActive == true)
				{
					if (NorvitiaChartboostEvents.ShowingInterstitial == false)
					{
						// A second press before a pending reset fires quits. For example, presses
						// at 0s and 3s quit; with presses at 0s and 6s, the count was reset at 5s,
						// so the second press counts as the first. Presses are ignored while an
						// interstitial shows.
						Invoke("InvokeResetExitTaps", 5);
						numBackExitTapped++;
						if(numBackExitTapped >= 2)
						{
							Application.Quit();
						}
					}
				}
				else if (TransformPanelBarBackMenu.gameObject.activeSelf == true && OnPanelBarBackClicked != null)
				{
					OnPanelBarBackClicked();
				}
				else
				{
					CurrentMainPanel.Activate();
				}
			}
			else
			{
				if (Globals.IsPcBuild() == true)
				{
					TheGameMenuBehaviour.Activate();
				}
				else
				{
					if (NorvitiaChartboostEvents.ShowingInterstitial == false)
					{					
						Invoke("InvokeResetExitTaps", 5);
						numBackExitTapped++;
						if(numBackExitTapped >= 2)
						{
							Application.Quit();
						}
					}
				}
			}
		}
		
		// The Menu key opens the puzzle menu only outside the tutorial and while the puzzle menu
		// button is visible.
		if (Input.GetKeyUp(KeyCode.Menu) == true && TheTutorial.IsActive == false && TheTutorial.TutorialTouchMessage == false && GoButtonPuzzleMenu.activeInHierarchy == true)
		{
			ThePuzzleMenuBehaviour.Activate();
		}
	}
}
