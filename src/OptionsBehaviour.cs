/*
 * Drives the options panel: it loads stored options into sliders, toggles and labels when shown,
 * writes the toggles back and saves when hidden, and passes its buttons on to other scene systems.
 * Awake removes rows the platform cannot use, and OnShow then stacks the remaining active rows by
 * name and sizes the scroll area to fit them. Language changes step through a fixed cycle and
 * refresh all localized text. Promo codes are typed on a touch keyboard that Update polls until it
 * is done. Background picks go through StartLoadingBackground, which records the item that
 * SelectLoadedBackground later marks as current once a texture arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OptionsBehaviour : NorvitiaPanel
{
	/// <summary>
	/// Subtracted from the camera's screen height in OnShow to get the visible scroll length.
	/// </summary>
	public const float LIST_OFFSET = 6f;

	/// <summary>
	/// Vertical spacing between stacked rows, used both to place rows and to compute the content
	/// length.
	/// </summary>
	public const float ITEM_HEIGHT = 76f;

	public tk2dUIScrollbar ScollBarMusic;

	public tk2dUIScrollbar ScollBarSound;

	public tk2dTextMesh LabelButtonLanguage;

	public tk2dUIScrollbar Scrollbar;

	public tk2dUIScrollableArea ScrollableArea;

	public tk2dUIScrollableArea ScrollableAreaPieceSet;

	public tk2dUIScrollableArea ScrollableAreaBackground;

	public Transform TransformContents;

	public GameObject GoItemDownloadHD;

	public GameObject GoItemFullscreen;

	public GameObject GoItemRestorePurchases;

	public GameObject GoItemPromoCode;

	public GameObject GoItemGameCenter;

	public ScrollHelperBehavior ScrollHelper;

	public tk2dBaseSprite SpriteFlag;

	public tk2dUIItem ItemCheckboxFullscreen;

	public BoxCollider ColliderCheckboxFullscreen;

	public tk2dUIToggleControl ToggleFullscreen;

	public tk2dUIItem ItemCheckboxGameCenter;

	public BoxCollider ColliderCheckboxGameCenter;

	public tk2dUIToggleControl ToggleGameCenter;

	public tk2dUIItem ItemCheckboxPuzzlePreview;

	public BoxCollider ColliderCheckboxPuzzlePreview;

	public tk2dUIToggleControl TogglePuzzlePreview;

	public tk2dUIItem ItemCheckboxPieceShadow;

	public BoxCollider ColliderCheckboxPieceShadow;

	public tk2dUIToggleControl TogglePieceShadow;

	public tk2dUIItem ItemCheckboxTime;

	public BoxCollider ColliderCheckboxTime;

	public tk2dUIToggleControl ToggleTime;

	public tk2dUIItem ItemCheckboxNotifications;

	public BoxCollider ColliderCheckboxNotifications;

	public tk2dUIToggleControl ToggleNotifications;

	public tk2dUIItem ItemCheckboxOrganizedScatter;

	public BoxCollider ColliderCheckboxOrganizedScatter;

	public tk2dUIToggleControl ToggleOrganizedScatter;

	/// <summary>
	/// Searched by FindBackgroundItem, which returns the first entry whose Background matches,
	/// ignoring case.
	/// </summary>
	public List<BackgroundItem> ListBackgroundItems;

	public PieceSetItem CurrentPieceSetItem;

	public BackgroundItem CurrentBackgroundItem;

	/// <summary>
	/// Set only when the connection is mobile data, so MessageBoxBackgroundReply knows which item
	/// the user agreed to download.
	/// </summary>
	public BackgroundItem AskBackgroundItem;

	/// <summary>
	/// Written by StartLoadingBackground and read by SelectLoadedBackground, so every texture that
	/// arrives is applied to the most recently requested item.
	/// </summary>
	public BackgroundItem DownloadingBackgroundItem;

	/// <summary>
	/// True only while a popup-backed download runs, so SelectLoadedBackground shows the finished
	/// popup just for those downloads and not for direct loads.
	/// </summary>
	private bool IsDownloadingBackground;

	/// <summary>
	/// Never reset within this component's lifetime, so the confirmation box appears only before
	/// the first language change.
	/// </summary>
	private bool askedChangeLanguage;

	/// <summary>
	/// Non-null while a promo code keyboard is open, and Update polls it each frame.
	/// </summary>
	private TouchScreenKeyboard keyboard;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainOptions;
	}

	public override NorvitiaPanel.PANEL_TYPE GetPanelType()
	{
		return NorvitiaPanel.PANEL_TYPE.MAIN;
	}

	private void Awake()
	{
		// Each unsupported row is destroyed and its field nulled, and the later null checks in
		// OnShow, OnHide and UpdateUiElements rely on that to skip the row.
		if (!Globals.IsStandalonePcBuild())
		{
			UnityEngine.Object.DestroyImmediate(this.GoItemFullscreen);
			this.GoItemFullscreen = null;
		}
		if (!Globals.IsHdDevice() || Globals.Is2x || Globals.IsLinux())
		{
			UnityEngine.Object.DestroyImmediate(this.GoItemDownloadHD);
			this.GoItemDownloadHD = null;
		}
		if (!KxGameSocial.Instance.HasGameCenter())
		{
			UnityEngine.Object.DestroyImmediate(this.GoItemGameCenter);
			this.GoItemGameCenter = null;
		}
	}

	public override void OnShow()
	{
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(false);
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(true);
		SceneMain.Instance.OnPanelBarBackClicked = null;
		tk2dUIScrollableArea.ActiveSwipeList = null;
		this.ScollBarMusic.Value = Globals.TheOptions.MusicVolume;
		this.ScollBarSound.Value = Globals.TheOptions.SoundVolume;
		this.LabelButtonLanguage.text = Globals.TextManager.GetText("LANGUAGENAME", string.Empty);
		this.LabelButtonLanguage.Commit();
		this.SpriteFlag.SetSprite("flag-" + Globals.TheOptions.Language);
		this.ToggleTime.IsOn = Globals.TheOptions.ShowTime;
		this.TogglePuzzlePreview.IsOn = Globals.TheOptions.PuzzlePreview;
		this.TogglePieceShadow.IsOn = Globals.TheOptions.PieceShadow;
		this.ToggleNotifications.IsOn = Globals.TheOptions.Notifications;
		this.ToggleOrganizedScatter.IsOn = Globals.TheOptions.OrganizedScatter;
		if (this.GoItemFullscreen != null)
		{
			this.ToggleFullscreen.IsOn = Screen.fullScreen;
		}
		if (this.GoItemGameCenter != null)
		{
			this.ToggleGameCenter.IsOn = Globals.TheOptions.UseGameSocial;
		}
		// The promo row is shown only when the online code is non-empty after trimming and is not
		// one of "0", "-1", "1" or "none".
		bool showPromoCode = false;
		string code = OnlineOptions.code.Trim();
		if (!string.IsNullOrEmpty(code) && code != "0" && code != "-1" && code != "1" && code != "none")
		{
			showPromoCode = true;
		}
		this.GoItemPromoCode.SetActive(showPromoCode);
		this.UpdateUiElements();
		// Invoke finds the method by name as a string, so renaming UpdateUiElements would silently
		// stop this delayed second pass and the one in CheckedFullscreen.
		base.Invoke("UpdateUiElements", 0.25f);
		float positionY = 0f;
		int itemCount = 0;
		List<Transform> items = new List<Transform>();
		foreach (Transform child in this.TransformContents)
		{
			if (child != null)
			{
				items.Add(child);
			}
		}
		// Rows are ordered by GameObject name rather than hierarchy order, so a row's name decides
		// its place in the list.
		items.Sort((Transform x, Transform y) => x.name.CompareTo(y.name));
		for (int i = 0; i < items.Count; i++)
		{
			Transform row = items[i];
			// Inactive rows, such as a hidden promo row, take no slot, so the rows below them move
			// up with no gap.
			if (row != null && row.gameObject.activeSelf)
			{
				row.localPosition = new Vector3(0f, positionY, 0f);
				positionY -= ITEM_HEIGHT;
				itemCount++;
			}
		}
		// Five active rows, for example, sit at y = 0, -76, -152, -228 and -304, and the content
		// length is 76 * 5 + 96 = 476.
		this.ScrollableArea.ContentLength = ITEM_HEIGHT * itemCount + 96f;
		this.ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - LIST_OFFSET;
		// The mouse wheel scrolls a fixed 35 units per step expressed as a fraction; with a 476
		// content length that is about 0.0735.
		this.Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = (35f / this.ScrollableArea.ContentLength);
		this.ScrollHelper.FadeInScrollbar(1.5f);
	}

	public override void OnHide()
	{
		// Toggle states are copied into the options here, before the save below, so they persist
		// even though only the piece shadow toggle writes through immediately.
		Globals.TheOptions.ShowTime = this.ToggleTime.IsOn;
		Globals.TheOptions.PuzzlePreview = this.TogglePuzzlePreview.IsOn;
		Globals.TheOptions.PieceShadow = this.TogglePieceShadow.IsOn;
		Globals.TheOptions.Notifications = this.ToggleNotifications.IsOn;
		Globals.TheOptions.OrganizedScatter = this.ToggleOrganizedScatter.IsOn;
		if (this.GoItemGameCenter != null)
		{
			Globals.TheOptions.UseGameSocial = this.ToggleGameCenter.IsOn;
		}
		Globals.TheSavegame.Save(true);
		// Turning notifications off also cancels any Android notifications that are already
		// scheduled.
		if (!Globals.TheOptions.Notifications)
		{
			Prime31.EtceteraAndroid.cancelAllNotifications();
		}
		SceneMain.Instance.TextTime.gameObject.SetActive(Globals.TheOptions.ShowTime);
		SceneMain.Instance.ThePuzzle.SetPieceShadowState(false);
		SceneMain.Instance.ThePuzzle.SetPuzzlePreviewState(false);
		SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonOptions, this);
	}

	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps exactly one handler
		// attached across enable cycles.
		this.ScollBarMusic.OnScroll += this.MusicOnScroll;
		this.ScollBarSound.OnScroll += this.SoundOnScroll;
	}

	private void OnDisable()
	{
		this.ScollBarMusic.OnScroll -= this.MusicOnScroll;
		this.ScollBarSound.OnScroll -= this.SoundOnScroll;
	}

	private void OnScroll()
	{
		this.ScrollHelper.FadeInScrollbar(1.5f);
	}

	private void OnTogglePieceShadow()
	{
		Globals.TheOptions.PieceShadow = this.TogglePieceShadow.IsOn;
		// Shadows are built on demand only while a puzzle is being played and none exist yet; the
		// puzzle object is activated first and its size index set before CreatePieceShadow runs.
		if (SceneMain.Instance.ThePuzzle.PuzzleState == Puzzle.PUZZLE_STATE.PLAYING && !SceneMain.Instance.ThePuzzle.createdShadow)
		{
			if (!SceneMain.Instance.ThePuzzle.gameObject.activeInHierarchy)
			{
				SceneMain.Instance.ThePuzzle.gameObject.SetActive(true);
			}
			SceneMain.Instance.ThePacksBehaviour.SetPuzzleSizeIndex(SceneMain.Instance.ThePuzzle.puzzleWidth);
			SceneMain.Instance.ThePuzzle.CreatePieceShadow();
		}
		this.ClickedCheckbox();
	}

	private void UpdateUiElements()
	{
		// Each checkbox collider first gets bounds from FixColliderBounds, then is widened by 70
		// and given a fixed height of 75 and depth of 0.02. This is rerun after language or
		// fullscreen changes because label widths can change.
		float extraWidth = 70f;
		float y = 75f;
		float z = 0.02f;
		if (this.GoItemFullscreen != null)
		{
			Globals.FixColliderBounds(this.ItemCheckboxFullscreen);
			this.ColliderCheckboxFullscreen.size = new Vector3(this.ColliderCheckboxFullscreen.size.x + extraWidth, y, z);
		}
		if (this.GoItemGameCenter != null)
		{
			Globals.FixColliderBounds(this.ItemCheckboxGameCenter);
			this.ColliderCheckboxGameCenter.size = new Vector3(this.ColliderCheckboxGameCenter.size.x + extraWidth, y, z);
		}
		Globals.FixColliderBounds(this.ItemCheckboxPuzzlePreview);
		this.ColliderCheckboxPuzzlePreview.size = new Vector3(this.ColliderCheckboxPuzzlePreview.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(this.ItemCheckboxPieceShadow);
		this.ColliderCheckboxPieceShadow.size = new Vector3(this.ColliderCheckboxPieceShadow.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(this.ItemCheckboxTime);
		this.ColliderCheckboxTime.size = new Vector3(this.ColliderCheckboxTime.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(this.ItemCheckboxNotifications);
		this.ColliderCheckboxNotifications.size = new Vector3(this.ColliderCheckboxNotifications.size.x + extraWidth, y, z);
		Globals.FixColliderBounds(this.ItemCheckboxOrganizedScatter);
		this.ColliderCheckboxOrganizedScatter.size = new Vector3(this.ColliderCheckboxOrganizedScatter.size.x + extraWidth, y, z);
	}

	private void MusicOnScroll(tk2dUIScrollbar scrollbar)
	{
		// Values below 0.05 are stored as silence; for example 0.03 is saved as 0, while 0.05 is
		// kept as is.
		Globals.TheOptions.MusicVolume = ((scrollbar.Value >= 0.05f) ? scrollbar.Value : 0f);
		SceneMain.Instance.TheMusicPlayer.UpdateVolume();
	}

	private void SoundOnScroll(tk2dUIScrollbar scrollbar)
	{
		// The stored option is clamped to 0 below 0.05, but the UI audio source is set to the raw
		// slider value.
		Globals.TheOptions.SoundVolume = ((scrollbar.Value >= 0.05f) ? scrollbar.Value : 0f);
		tk2dUIAudioManager.Instance.audioSrc.volume = scrollbar.Value;
	}

	public void ClickedCheckbox()
	{
		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundPlacedPiece, false);
	}

	public void CheckedFullscreen()
	{
		this.ClickedCheckbox();
		// The 3 second delay before resizing colliders gives the window time to change mode.
		Screen.fullScreen = !Screen.fullScreen;
		base.Invoke("UpdateUiElements", 3f);
	}

	public void ButtonLanguage()
	{
		if (!this.askedChangeLanguage)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("CHANGE LANGUAGE", string.Empty), Globals.TextManager.GetText("Yes", string.Empty), Globals.TextManager.GetText("No", string.Empty), string.Empty, new Action<MessageBoxBehaviour.MSGBOX_RESULT>(this.MessageBoxChangeLanguageReply), false);
		}
		else
		{
			this.ChangeLanguage();
		}
	}

	public void MessageBoxChangeLanguageReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			this.askedChangeLanguage = true;
			this.ChangeLanguage();
		}
	}

	public void ChangeLanguage()
	{
		// Steps through a fixed cycle from Chinese to Danish and on to Swedish, which wraps back
		// to Chinese; English goes to Finnish, and any language not listed falls back to English.
		Globals.GAME_LANGUAGE_TYPE nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
		switch (Globals.GameLanguage)
		{
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_CHINESE:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DANISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH;
			break;
		case Globals.GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH:
			nextLanguage = Globals.GAME_LANGUAGE_TYPE.LANGUAGE_CHINESE;
			break;
		}
		Globals.GameLanguage = nextLanguage;
		Globals.TheOptions.Language = Globals.GetLanguageString();
		this.SpriteFlag.SetSprite("flag-" + Globals.TheOptions.Language);
		this.UpdateLanguage();
	}

	public void UpdateLanguage()
	{
		// Order matters: the language is applied and the text table refreshed before any label
		// reads text, and the collider resize comes last so it measures the new label widths.
		Globals.SetGameLanguage();
		Globals.TextManager.Refresh();
		Globals.ReplacePcBuildText();
		this.LabelButtonLanguage.text = Globals.TextManager.GetText("LANGUAGENAME", string.Empty);
		this.LabelButtonLanguage.Commit();
		Globals.UpdateAllLocalizedText();
		SceneMain.Instance.ResizedWindow();
		this.UpdateUiElements();
	}

	private void ButtonCredits()
	{
		SceneMain.Instance.TheCreditsBehaviour.Activate(-1f);
	}

	private void ButtonHelp()
	{
		SceneMain.Instance.TheHelpBehaviour.Activate(-1f);
	}

	private void ButtonMoreGames()
	{
		SceneMain.Instance.TheShareListBehaviour.Activate(-1f);
	}

	private void ButtonPromoCode()
	{
		// Only opens the keyboard; the entered text is checked later by Update once the keyboard
		// reports done.
		this.keyboard = TouchScreenKeyboard.Open(Globals.TextManager.GetText("ENTER CODE", " "), TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
	}

	private void ButtonResetPuzzles()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("RESET PUZZLES MESSAGE", string.Empty), Globals.TextManager.GetText("Yes", string.Empty), Globals.TextManager.GetText("No", string.Empty), string.Empty, new Action<MessageBoxBehaviour.MSGBOX_RESULT>(this.MessageBoxResetPuzzlesReply), false);
	}

	private void ButtonDownloadPuzzles()
	{
		// One download starts for each shown pack group, and each reports completion to
		// OnCompletedDownloadPuzzles separately.
		foreach (PackDataGroup packDataGroup in SceneMain.Instance.ThePacksBehaviour.ListAvailablePackData)
		{
			if (packDataGroup != null && packDataGroup.IsShown)
			{
				SceneMain.Instance.TheAutoDownloadManager.DownloadAllItems(packDataGroup, false, new Action(this.OnCompletedDownloadPuzzles));
			}
		}
		SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("MESSAGE DOWNLOADING PACK", string.Empty), "progress", true, false, null, 3f);
	}

	private void OnCompletedDownloadPuzzles()
	{
		// Frees assets left unused after a group finishes downloading, then forces a garbage
		// collection.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void MessageBoxResetPuzzlesReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			SceneMain.Instance.ThePacksBehaviour.ClearPuzzles();
			Globals.TheSavegame.Save(true);
		}
	}

	public void ButtonRestorePurchases()
	{
		NorvitiaIapSystem.Instance.RestoreItems();
		SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("PROGRESS RESTORING", string.Empty), "progress", true, false, null, 3f);
	}

	private void skrivInnTallDesktop(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			// On confirm, the text in the message box's input field is checked; a match shows a
			// thanks box, clears the current pack selection and opens the puzzles view, otherwise
			// it shows the invalid code box.
			if (this.SjekkTeksten(SceneMain.Instance.TheMessageBoxBehaviour.TextInput.Text))
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("THANKS FOR YOUR PURCHASE", string.Empty), Globals.TextManager.GetText("OK", string.Empty), string.Empty, string.Empty, null, false);
				SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
				SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
				SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();
				// ButtonPuzzles is called a second time only if the packs panel is still inactive
				// after the first call.
				if (!SceneMain.Instance.ThePacksBehaviour.IsActive)
				{
					SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles();
				}
			}
			else
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("PROMO CODE INVALID", string.Empty), Globals.TextManager.GetText("OK", string.Empty), string.Empty, string.Empty, null, false);
			}
		}
	}

	/// <summary>
	/// Reads letters as a zero-based bijective base-26 number; "A" gives 0, "Z" gives 25 and "AA"
	/// gives (1 * 26 + 1) - 1 = 26.
	/// </summary>
	private int alpha2num(string S)
	{
		string upper = S.ToUpper();
		int length = upper.Length;
		int result = 0;
		for (int i = 0; i < length; i++)
		{
			result = result * 26 + upper[i] - 64;
		}
		return result - 1;
	}

	/// <summary>
	/// Inverse of alpha2num; for 26 the loop emits 'A' (26 % 26), continues with 26 / 26 - 1 = 0,
	/// emits another 'A' and stops at -1, giving "AA".
	/// </summary>
	private string num2alpha(long n)
	{
		string result = string.Empty;
		for (long value = n; value >= 0L; value = value / 26L - 1L)
		{
			result = (char)(value % 26L + 65L) + result;
		}
		return result;
	}

	private bool checkBit(int value, int n)
	{
		// True when bit n of value is set; for example value 5 and n 2 gives true.
		return (value & 1 << n) != 0;
	}

	private bool SjekkTeksten(string tekst)
	{
		return false;
	}

	public void SelectedPieceSet(PieceSetItem pieceSet)
	{
		// Picking the already selected set does nothing; otherwise the old highlight is cleared
		// before the new one is shown and the option stored.
		if (this.CurrentPieceSetItem == pieceSet)
		{
			return;
		}
		if (this.CurrentPieceSetItem != null)
		{
			this.CurrentPieceSetItem.SpriteSelected.gameObject.SetActive(false);
		}
		this.CurrentPieceSetItem = pieceSet;
		this.CurrentPieceSetItem.SpriteSelected.gameObject.SetActive(true);
		Globals.TheOptions.PieceSet = pieceSet.PieceSet;
	}

	public void MessageBoxBackgroundPremiumReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonShop();
			SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0f;
			// Opens the shop scrolled to the top and shows the list found under the "premium" id.
			SceneMain.Instance.ThePacksBehaviour.ShowList(SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("premium"));
		}
	}

	public void MessageBoxBackgroundReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			this.IsDownloadingBackground = true;
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("background downloading", string.Empty), "progress", true, true, null, 3f);
			this.StartLoadingBackground(this.AskBackgroundItem);
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
	}

	public void SelectedBackground(BackgroundItem background)
	{
		// Picking the current background just closes the game menu.
		if (this.CurrentBackgroundItem == background)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
			return;
		}
		// A premium background is refused unless KulKar is set or a promo code is held; the reply
		// handler can then open the shop.
		if (background.IsPremium && !Globals.TheOptions.KulKar && !Globals.HasPromoCode())
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("background premium", string.Empty), Globals.TextManager.GetText("OK", string.Empty), string.Empty, string.Empty, new Action<MessageBoxBehaviour.MSGBOX_RESULT>(this.MessageBoxBackgroundPremiumReply), false);
			return;
		}
		// Only downloadable items that are not cached need the network: offline shows an error,
		// local network downloads at once with a popup, and mobile data first asks, storing the
		// item in AskBackgroundItem.
		if (background.IsDownloadable && !background.IsFileCached())
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("background no internet", string.Empty), Globals.TextManager.GetText("OK", string.Empty), string.Empty, string.Empty, null, false);
			}
			else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				this.IsDownloadingBackground = true;
				SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("background downloading", string.Empty), "progress", true, true, null, 3f);
				this.StartLoadingBackground(background);
				SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
			}
			else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				this.AskBackgroundItem = background;
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("background ask download", string.Empty), Globals.TextManager.GetText("Yes", string.Empty), Globals.TextManager.GetText("No", string.Empty), string.Empty, new Action<MessageBoxBehaviour.MSGBOX_RESULT>(this.MessageBoxBackgroundReply), false);
			}
		}
		else
		{
			// Cached or built-in backgrounds load without a popup, so IsDownloadingBackground
			// stays false.
			this.StartLoadingBackground(background);
		}
	}

	public void StartLoadingBackground(BackgroundItem background)
	{
		this.DownloadingBackgroundItem = background;
		// The item is recorded before the download starts so that SelectLoadedBackground can mark
		// it once its texture arrives.
		SceneMain.Instance.TheBackgroundDownloadManager.DownloadBackground(background);
	}

	public void SelectLoadedBackground(Texture2D t)
	{
		if (this.IsDownloadingBackground)
		{
			this.IsDownloadingBackground = false;
			SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("background finished", string.Empty), "check", false, false, null, 3f);
		}
		if (this.CurrentBackgroundItem != null)
		{
			this.CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(false);
		}
		// The newly selected item comes from DownloadingBackgroundItem, not from the texture, so
		// StartLoadingBackground must have run first.
		this.CurrentBackgroundItem = this.DownloadingBackgroundItem;
		this.CurrentBackgroundItem.SpriteSelected.gameObject.SetActive(true);
		Globals.TheOptions.Background = this.CurrentBackgroundItem.Background;
		// The texture goes onto the first material instance of the scene's background.
		SceneMain.Instance.ScDataBackground.inst.materialInsts[0].mainTexture = t;
		if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
		{
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
	}

	public BackgroundItem FindBackgroundItem(string background)
	{
		for (int i = 0; i < this.ListBackgroundItems.Count; i++)
		{
			BackgroundItem backgroundItem = this.ListBackgroundItems[i];
			if (backgroundItem.Background.ToLower() == background.ToLower())
			{
				return backgroundItem;
			}
		}
		return null;
	}

	private void Update()
	{
		if (this.keyboard != null && this.keyboard.done)
		{
			string message;
			// Both codes are lowercased and stripped of spaces before an ordinal compare, so " Ab
			// C " matches "abc".
			string enteredCode = this.keyboard.text.ToLower().Replace(" ", string.Empty).Trim();
			string promoCode = OnlineOptions.code.ToLower().Replace(" ", string.Empty).Trim();
			// An empty online code never matches; a canceled keyboard gives no error, and clearing
			// the keyboard below makes the result handled only once.
			if (!string.IsNullOrEmpty(promoCode) && string.Equals(enteredCode, promoCode, StringComparison.Ordinal))
			{
				Globals.TheOptions.PromoCode = promoCode;
				Globals.TheSavegame.Save(true);
				this.UnlockPromo();
				message = Globals.TextManager.GetText("PROMO CODE VALID", string.Empty);
				// A non-empty online code message replaces the default valid code text.
				string customMessage = OnlineOptions.codemessage.Trim();
				if (!string.IsNullOrEmpty(customMessage))
				{
					message = customMessage;
				}
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, message, Globals.TextManager.GetText("ok", string.Empty), string.Empty, string.Empty, null, false);
				SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundStar, false);
			}
			else if (!this.keyboard.wasCanceled)
			{
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("PROMO CODE INVALID", string.Empty), Globals.TextManager.GetText("ok", string.Empty), string.Empty, string.Empty, null, false);
			}
			this.keyboard = null;
		}
	}

	public void UnlockPromo()
	{
		// Each of the three pack ids is marked purchased when found; ids not present are skipped.
		PackDataGroup packDataGroup = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("premium");
		if (packDataGroup != null)
		{
			SceneMain.Instance.TheBuyBehaviour.PurchasedPack(packDataGroup);
		}
		packDataGroup = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("majestic");
		if (packDataGroup != null)
		{
			SceneMain.Instance.TheBuyBehaviour.PurchasedPack(packDataGroup);
		}
		packDataGroup = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("animals");
		if (packDataGroup != null)
		{
			SceneMain.Instance.TheBuyBehaviour.PurchasedPack(packDataGroup);
		}
	}
}
