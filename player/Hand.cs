// What the scenes need beyond the generic rule, set by hand as their scene files would hold it: where
// objects sit, which button sends which message, the labels' text IDs, and the lists a job needs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Hand
{
	// A text label on the object, localized by the given text ID.
	static void Label(GameObject go, string textId)
	{
		Scenes.Add<tk2dTextMesh>(go.transform, "Label").gameObject.AddComponent<TextBehavior>().TextID = textId;
	}

	// A panel's list: its contents slide in its scroll area, moved by its scrollbar, which the panel's
	// scroll helper fades (the area the rule made for the helper is not the scene's). The area sits at
	// the top of the list's window, where its first row starts.
	static void ScrollList(tk2dUIScrollableArea area, tk2dUIScrollbar bar, Transform contents, ScrollHelperBehavior helper, float top = 0f)
	{
		area.transform.localPosition = new Vector3(0f, top, 0f);
		if (contents != null)
		{
			contents.parent = area.transform;
			area.contentContainer = contents.gameObject;
		}
		area.scrollBar = bar;
		helper.scrollArea.gameObject.SetActive(false);
		helper.scrollArea = area;
	}

	public static void Set(List<Component> scene)
	{
		SceneMain main = scene.OfType<SceneMain>().FirstOrDefault();
		if (main == null)
		{
			return;
		}
		Object.Destroy(main.FingerGesturesDragRecognizer.gameObject);
		main.FingerGesturesDragRecognizer = main.gameObject.AddComponent<DragRecognizer>();
		main.gameObject.AddComponent<TapRecognizer>();
		main.gameObject.AddComponent<TapRecognizer>().RequiredTaps = 2;
		main.gameObject.AddComponent<PinchRecognizer>();

		main.TransformPanelMainStartup.gameObject.SetActive(false);
		main.TransformPanelMessageBox.gameObject.SetActive(false);
		main.TransformPanelPopupMessage.gameObject.SetActive(false);
		main.TransformPanelPopupProgress.gameObject.SetActive(false);
		// A piece carries its sprite and collider on its root, tagged for the piece raycasts.
		Puzzle puzzle = main.ThePuzzle;
		PuzzlePiece piece = puzzle.PrefabPiece.GetComponent<PuzzlePiece>();
		piece.SpritePiece = piece.gameObject.AddComponent<tk2dSprite>();
		piece.TheCollider = piece.gameObject.AddComponent<BoxCollider>();
		piece.gameObject.tag = "Piece";
		puzzle.PrefabPieceShadow.gameObject.AddComponent<tk2dSprite>();

		// The time's shadow and the description go with the label and the object the game shows and hides.
		main.TextTimeShadow.transform.parent = main.TextTime.transform;
		puzzle.LabelDescription.transform.parent = puzzle.GoDescription.transform;

		Tutorial tutorial = main.TheTutorial;
		tutorial.LabelTutorialMessage.transform.parent = tutorial.GoTutorialMessage.transform;
		tutorial.LabelTutorialMessageShadow.transform.parent = tutorial.GoTutorialMessage.transform;
		tutorial.GoTutorialMessage.SetActive(false);

		// The finished puzzle's stars, and a pack tile's mark for a picture that failed to download.
		foreach (tk2dBaseSprite star in new[] { main.TheFinishedMenuBehaviour.StarCompleted1, main.TheFinishedMenuBehaviour.StarCompleted2, main.TheFinishedMenuBehaviour.StarCompleted3 })
		{
			star.SetSprite(Placeholders.Main(), Placeholders.Main().GetSpriteIdByName("star"));
		}
		main.ThePacksBehaviour.PrefabPackItem.GetComponent<PackItem>().SpriteFailed.AddComponent<tk2dSprite>().SetSprite(Placeholders.Main(), Placeholders.Main().GetSpriteIdByName("cross"));

		StartupBehaviour startup = main.TheStartupBehaviour;
		startup.LabelTutorialMessage.gameObject.AddComponent<TextBehavior>().TextID = "TUTORIAL TOUCH";
		startup.LabelTutorialMessage.gameObject.SetActive(false);
		startup.ButtonTutorialMessage.SetActive(false);
		Scenes.Button(startup.ButtonTutorialMessage, startup, "ButtonTutorialTouch");
		Label(main.TheStartupBehaviour.GoButtonPlay, "PLAY PUZZLE");
		Scenes.Button(main.TheStartupBehaviour.GoButtonPlay, main, "ButtonPuzzles");
		// The paused puzzle's overlay resumes it; the game's own banner shows no ad.
		Scenes.Button(puzzle.GoPaused, main, "ButtonPause");
		puzzle.GoPaused.SetActive(false);
		Scenes.Button(main.TransformPanelNorvitiaAdBanner.gameObject, main, "ButtonNorvitiaBannerAd");
		main.TransformPanelNorvitiaAdBanner.gameObject.SetActive(false);
		main.SpriteCollectionMain = Placeholders.Main();
		main.ScDataBackground = Placeholders.Collection("ScBackground-01", 1024, 768, "ScBackground-01");
		main.SpriteBackground.SetSprite(main.ScDataBackground, 0);
		main.TheMusicPlayer.Songs = new AudioClip[] { Placeholders.Clip("Song-1", 150), Placeholders.Clip("Song-2", 120), Placeholders.Clip("Song-3", 90) };
		main.TheSoundCore.AudioSources = Enumerable.Range(1, 3).Select(i => Scenes.Add<AudioSource>(main.TheSoundCore.transform, "AudioSource" + i)).ToArray();
		PacksBehaviour packs = main.ThePacksBehaviour;
		packs.SpriteStars = Enumerable.Range(1, 3).Select(i => Scenes.Add<tk2dSprite>(packs.transform, "SpriteStar" + i)).ToArray();
		// Packs and pictures:
		// The pack list slides inside its scroll area under GoPacksList, moved by the list's scrollbar.
		packs.ScrollableArea.transform.parent = packs.GoPacksList.transform;
		packs.Scrollbar.transform.parent = packs.GoPacksList.transform;
		ScrollList(packs.ScrollableArea, packs.Scrollbar, packs.TransformListParent, packs.ScrollHelper);
		// A puzzle's options (size slider, stars, rotation, preview, Play) sit under GoGameOptions.
		foreach (Component option in new Component[] { packs.LabelSize, packs.ScrollBarSize, packs.Label2ndStar, packs.Label3rdStar, packs.LabelDescription,
			packs.ItemCheckboxRotate, packs.ToggleRotate, packs.TransformWaiting, packs.GoSpritePreview.transform, packs.GoPreviewShadow.transform }.Concat(packs.SpriteStars))
		{
			option.transform.parent = packs.GoGameOptions.transform;
		}
		GameObject play = Scenes.Child(packs.GoGameOptions.transform, "ButtonPlay");
		Scenes.Button(play, packs, "ButtonPlay");
		packs.LabelButtonPlay.transform.parent = play.transform;
		packs.ToggleRotate.uiItem = packs.ItemCheckboxRotate;
		packs.ToggleRotate.sendMessageTarget = packs.gameObject;
		packs.ToggleRotate.SendMessageOnToggleMethodName = "OnToggleRotation";
		packs.ScrollBarSize.sendMessageTarget = packs.gameObject;
		packs.ScrollBarSize.SendMessageOnScrollMethodName = "OnScrollSize";
		packs.ScrollBarSize.thumbBtn = Scenes.Add<tk2dUIItem>(packs.ScrollBarSize.transform, "Thumb");
		packs.ScrollBarSize.thumbBtn.sendMessageTarget = packs.gameObject;
		packs.ScrollBarSize.thumbBtn.SendMessageOnReleaseMethodName = "OnScrollSizeRelease";
		// The back button of the back bar that a pack list and the puzzle options show (hidden at start).
		Scenes.Button(Scenes.Child(main.TransformPanelBarBackMenu, "ButtonPanelBarBack"), main, "ButtonPanelBarBack");
		main.TransformPanelBarBackMenu.gameObject.SetActive(false);
		PackItem tile = packs.PrefabPackItem.GetComponent<PackItem>();
		tile.TextProgressShadow.transform.parent = tile.TextProgress.transform;
		// The shop's featured bar slides its tiles in its own scroll area.
		PackFeatured featured = packs.PrefabPackFeatured.GetComponent<PackFeatured>();
		featured.TransformItems.parent = featured.ScrollableArea.transform;
		featured.ScrollableArea.contentContainer = featured.TransformItems.gameObject;
		featured.ScrollableArea.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
		PackGroup group = packs.PrefabPackGroup.GetComponent<PackGroup>();
		group.LabelBanner.transform.parent = group.GoBanner.transform;
		// The yes/no box's Yes (continue, delete) confirms as the OK button does.
		Scenes.Button(main.TheMessageBoxBehaviour.GoButtonConfirm, main.TheMessageBoxBehaviour, "ButtonConfirm");
		// A pack tile is touched on its picture: its item carries a collider of the tile's size.
		foreach (Transform prefab in new[] { packs.PrefabPackItem, packs.PrefabPackGroup, packs.PrefabPackFeaturedGroup, packs.PrefabPackProgress })
		{
			prefab.GetComponent<PackBase>().UiItem.gameObject.AddComponent<BoxCollider>().size = new Vector3(PacksBehaviour.PACK_ITEM_WIDTH * 2 - 10, PacksBehaviour.PACK_ITEM_WIDTH * 2 - 10, 1);
		}

		// Options, goals, credits, help, share:
		OptionsBehaviour optionsPanel = main.TheOptionsBehaviour;
		// Download all's progress popup carries its bar; it shows only while a download runs.
		main.TheAutoDownloadManager.Scrollbar.transform.parent = main.TransformPanelAutoProgress;
		main.TransformPanelAutoProgress.gameObject.SetActive(false);
		// The options list: its rows slide in the scroll area; a row's checkbox and button go with the row.
		// The options and goals lists fill the screen; the pack list the lower half.
		float screenTop = main.tk2dCameraGame.ScreenExtents.height / 2f;
		ScrollList(optionsPanel.ScrollableArea, optionsPanel.Scrollbar, optionsPanel.TransformContents, optionsPanel.ScrollHelper, screenTop - OptionsBehaviour.LIST_OFFSET);
		foreach (GameObject row in new[] { optionsPanel.GoItemDownloadHD, optionsPanel.GoItemFullscreen, optionsPanel.GoItemRestorePurchases, optionsPanel.GoItemPromoCode, optionsPanel.GoItemGameCenter })
		{
			row.transform.parent = optionsPanel.TransformContents;
		}
		optionsPanel.ItemCheckboxFullscreen.transform.parent = optionsPanel.GoItemFullscreen.transform;
		optionsPanel.ItemCheckboxGameCenter.transform.parent = optionsPanel.GoItemGameCenter.transform;
		// Each checkbox flips its toggle, which sends its message to the options.
		foreach ((tk2dUIItem item, tk2dUIToggleControl toggle, string textId, string message) checkbox in new[] {
			(optionsPanel.ItemCheckboxTime, optionsPanel.ToggleTime, "OPTION SHOW TIME", "ClickedCheckbox"),
			(optionsPanel.ItemCheckboxPuzzlePreview, optionsPanel.TogglePuzzlePreview, "OPTION PUZZLE PREVIEW", "ClickedCheckbox"),
			(optionsPanel.ItemCheckboxPieceShadow, optionsPanel.TogglePieceShadow, "OPTION PIECE SHADOW", "OnTogglePieceShadow"),
			(optionsPanel.ItemCheckboxNotifications, optionsPanel.ToggleNotifications, "OPTION NOTIFICATIONS", "ClickedCheckbox"),
			(optionsPanel.ItemCheckboxOrganizedScatter, optionsPanel.ToggleOrganizedScatter, "OPTION ORGANIZED SCATTER", "ClickedCheckbox"),
			(optionsPanel.ItemCheckboxFullscreen, optionsPanel.ToggleFullscreen, "OPTION FULLSCREEN", "CheckedFullscreen"),
			(optionsPanel.ItemCheckboxGameCenter, optionsPanel.ToggleGameCenter, null, "ClickedCheckbox") })
		{
			checkbox.toggle.transform.parent = checkbox.item.transform;
			checkbox.toggle.uiItem = checkbox.item;
			checkbox.toggle.sendMessageTarget = optionsPanel.gameObject;
			checkbox.toggle.SendMessageOnToggleMethodName = checkbox.message;
			if (checkbox.textId != null)
			{
				Label(checkbox.item.gameObject, checkbox.textId);
			}
		}
		Label(optionsPanel.ScollBarMusic.gameObject, "OPTION MUSIC");
		Label(optionsPanel.ScollBarSound.gameObject, "OPTION SOUND");
		Label(optionsPanel.ScrollableAreaPieceSet.gameObject, "OPTION PIECE SET");
		Label(optionsPanel.ScrollableAreaBackground.gameObject, "OPTION BACKGROUND");
		// The option buttons with their labels; restore purchases and the promo code sit on their rows.
		foreach ((Transform parent, string method, string textId) button in new[] {
			(optionsPanel.transform, "ButtonCredits", "OPTION CREDITS"),
			(optionsPanel.transform, "ButtonHelp", "OPTION HELP"),
			(optionsPanel.transform, "ButtonMoreGames", "OPTION MORE GAMES"),
			(optionsPanel.transform, "ButtonResetPuzzles", "OPTION RESET PUZZLES"),
			(optionsPanel.transform, "ButtonDownloadPuzzles", "OPTION DOWNLOAD PUZZLES"),
			(optionsPanel.GoItemRestorePurchases.transform, "ButtonRestorePurchases", "OPTION RESTORE PURCHASES"),
			(optionsPanel.GoItemPromoCode.transform, "ButtonPromoCode", "OPTION PROMO CODE") })
		{
			GameObject optionButton = Scenes.Child(button.parent, button.method);
			Scenes.Button(optionButton, optionsPanel, button.method);
			Label(optionButton, button.textId);
		}
		// Three piece sets to choose from (the rule's CurrentPieceSetItem is the first); each item
		// selects itself through its own UI item.
		for (int set = 0; set < 3; set++)
		{
			PieceSetItem pieceSetItem = set == 0 ? optionsPanel.CurrentPieceSetItem : Scenes.Add<PieceSetItem>(optionsPanel.ScrollableAreaPieceSet.transform, "");
			pieceSetItem.name = "PieceSetItem" + (set + 1);
			pieceSetItem.transform.parent = optionsPanel.ScrollableAreaPieceSet.transform;
			pieceSetItem.PieceSet = set;
		}
		// The scene holds no backgrounds under these names: they are set at run time.
		optionsPanel.CurrentBackgroundItem.gameObject.SetActive(false);
		optionsPanel.AskBackgroundItem.gameObject.SetActive(false);
		optionsPanel.DownloadingBackgroundItem.gameObject.SetActive(false);

		// The goal rows slide in the goals' scroll area, moved by its scrollbar.
		GoalList goalList = main.TheGoalList;
		ScrollList(goalList.ScrollableArea, goalList.Scrollbar, goalList.TransformListParent, goalList.ScrollHelper, screenTop - GoalList.LIST_OFFSET);

		// The credits: the address is the scene's own text (the names come with the text tables).
		CreditsBehaviour creditsPanel = main.TheCreditsBehaviour;
		ScrollList(creditsPanel.ScrollableArea, creditsPanel.Scrollbar, null, creditsPanel.ScrollHelper);
		creditsPanel.LabelCreditsUrl.text = "www.studio.example";

		// The help shows the gestures by name.
		foreach (string gesture in new[] { "TAP", "DRAG", "PINCH", "SWIPE" })
		{
			Label(Scenes.Child(main.TransformPanelMainHelp, "Help" + gesture), gesture);
		}

		// The share list's buttons with their labels.
		foreach ((string method, string textId) button in new[] { ("ButtonWebsite", "SHARE WEBSITE"), ("ButtonMoreGames", "OPTION MORE GAMES"), ("ButtonFacebook", "SHARE FACEBOOK"), ("ButtonNewsletter", "SHARE NEWSLETTER") })
		{
			GameObject shareButton = Scenes.Child(main.TransformPanelMainShare, button.method);
			Scenes.Button(shareButton, main.TheShareListBehaviour, button.method);
			Label(shareButton, button.textId);
		}

		// Shop, feed, rate prompt, ads:
		// The message box's OK button confirms; each button's label sits on it; the rate buttons and text sit in GoRate.
		MessageBoxBehaviour box = main.TheMessageBoxBehaviour;
		Scenes.Button(box.GoButtonOK, box, "ButtonConfirm");
		box.LabelButtonOK.transform.parent = box.GoButtonOK.transform;
		box.LabelButtonConfirm.transform.parent = box.GoButtonConfirm.transform;
		box.LabelButtonCancel.transform.parent = box.GoButtonCancel.transform;
		box.LabelMessageRate.transform.parent = box.GoRate.transform;
		foreach (string rate in new[] { "ButtonRateYes", "ButtonRateNo", "ButtonRateMaybe" })
		{
			Scenes.Button(Scenes.Child(box.GoRate.transform, rate), box, rate);
		}
		// The purchase's waiting label and spinner show only while its panel does.
		BuyBehaviour buy = main.TheBuyBehaviour;
		buy.LabelWaiting.transform.parent = buy.PanelWaiting.transform;
		buy.SpriteWaiting.transform.parent = buy.PanelWaiting.transform;
		buy.TransformSpriteWaiting.parent = buy.PanelWaiting.transform;
		buy.PanelWaiting.SetActive(false);
		// The sound effects the game plays, blank clips of a second or two.
		SoundCore sounds = main.TheSoundCore;
		sounds.SoundGotStar = Placeholders.Clip("SoundGotStar", 1);
		sounds.SoundStar = Placeholders.Clip("SoundStar", 1);
		sounds.SoundPlacedPiece = Placeholders.Clip("SoundPlacedPiece", 1);
		sounds.SoundPlacedPiece2 = Placeholders.Clip("SoundPlacedPiece2", 1);
		sounds.SoundFinishedPuzzle = Placeholders.Clip("SoundFinishedPuzzle", 2);

		OptionsBehaviour options = main.TheOptionsBehaviour;
		options.ListBackgroundItems = new List<BackgroundItem>();
		for (int i = 1; i <= 3; i++)
		{
			BackgroundItem item = Scenes.Add<BackgroundItem>(options.transform, "BackgroundItem" + i);
			item.Background = "ScBackground-0" + i;
			item.IsPremium = i == 3;
			options.ListBackgroundItems.Add(item);
		}
	}
}
