/*
 * Runs the panel shown when a puzzle is finished. Show lights the stars the item already had and
 * queues the newly earned ones, then ProcessStar animates them one at a time: each star's scale
 * tween, on completing, calls it again, and a pending fullscreen ad is shown once the queue is
 * empty. The buttons lead to the next puzzle in the same group, back to the pack list, to a
 * recommended pack, or to sharing or saving the image. Hiding the panel picks a random recommended
 * pack and downloads it, and its texture is put on MaterialRecommended for the next time the panel
 * appears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FinishedMenuBehaviour : NorvitiaPanel {
	public tk2dBaseSprite StarCompleted1;
	public tk2dBaseSprite StarCompleted2;
	public tk2dBaseSprite StarCompleted3;
    public GameObject GoButtonSharePuzzle;
    public GameObject GoButtonSavePuzzle;
    public GameObject GoButtonSavePuzzleDesktop;
    public GameObject GoRecommended;
	public Material MaterialRecommended;
	/// <summary>
	/// Pack opened by ButtonRecommended, whose texture MaterialRecommended shows;
	/// NextItemRecommended holds the pick while its download is pending.
	/// </summary>
	public PackDataGroup CurrentItemRecommended;
	public PackDataGroup NextItemRecommended;
	public string sharePuzzleFile = string.Empty;
    public bool showFinishedFullscreenAd;
    public bool isTutorialPuzzle;

	public static Color COLOR_ACTIVE = new Color(186.0f/255.0f, 28.0f/255.0f, 42.0f/255.0f, 255.0f/255.0f);
	public static Color COLOR_NOTACTIVE = new Color(255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f);

	/// <summary>
	/// Stars earned in this finish only, in star order; ProcessStar takes them from the front.
	/// </summary>
	List<tk2dBaseSprite> ListStars = new List<tk2dBaseSprite>();

    public override Transform GetPanelTransform() {
		return SceneMain.Instance.TransformPanelBarFinishedMenu;
	}
	
	public override PANEL_TYPE GetPanelType () {
		return PANEL_TYPE.EXTRA_BAR;
	}

	public override void OnHideFinished () {
		base.OnHideFinished ();
	}

	public override void OnShow () {
        // Show the good button based on OS
        if(!Globals.HasSharePuzzle() && !Globals.HasSavePuzzle()) {
            GoButtonSavePuzzleDesktop.SetActive(false);
            GoButtonSavePuzzle.SetActive(false);
            GoButtonSharePuzzle.SetActive(false);
        } else if(Globals.HasSharePuzzle()) {
            GoButtonSavePuzzleDesktop.SetActive(false);
            GoButtonSavePuzzle.SetActive(true);
            GoButtonSharePuzzle.SetActive(true);
        } else {
            GoButtonSavePuzzleDesktop.SetActive(true);
            GoButtonSavePuzzle.SetActive(false);
            GoButtonSharePuzzle.SetActive(false);
        }
        // Hide if tutorial puzzle
        if(isTutorialPuzzle) {
            GoButtonSavePuzzleDesktop.SetActive(false);
            GoButtonSavePuzzle.SetActive(false);
            GoButtonSharePuzzle.SetActive(false);
        }
	}

	public override void OnHide () {
		SceneMain.Instance.TheStarsBehaviour.Hide();
		SceneMain.Instance.TransformPanelNorvitiaAdBanner.gameObject.SetActive(false);
		PrepareNextRecommended();
	}
	
	/// <summary>
	/// Tries up to 10 random picks to find a pack different from the current one. With a one-entry
	/// list, or if all 10 tries hit the current pack, the current pack is picked and downloaded
	/// again. With an empty list the pick stays null and nothing is downloaded.
	/// </summary>
	public void PrepareNextRecommended() {
		NextItemRecommended = null;
		if(SceneMain.Instance.ThePacksBehaviour.ListRecommendedPackData.Count > 0) {
			for(int i = 0; i < 10; i++) {
				int randNextIndex = UnityEngine.Random.Range(0, SceneMain.Instance.ThePacksBehaviour.ListRecommendedPackData.Count);
				NextItemRecommended = SceneMain.Instance.ThePacksBehaviour.ListRecommendedPackData[randNextIndex];
				if(NextItemRecommended != CurrentItemRecommended) {
					break;
				}
			}
		}
		// Load
		if(NextItemRecommended != null) {
			Globals.ThePackDownloadManager.DownloadItem(NextItemRecommended.GetDownloadUrl(true, false), NextItemRecommended, false, false, true, false, false, OnCompleteDownloadRecommended);
		}
	}
	
	public void OnCompleteDownloadRecommended(PackDataBase pdb) {
		if(NextItemRecommended != null) {
			// The downloaded texture moves to the material and is then cleared from the pack item;
			// the pick becomes the current recommendation.
			MaterialRecommended.mainTexture = NextItemRecommended.TextureRecommended;
			CurrentItemRecommended = NextItemRecommended;
			CurrentItemRecommended.TextureRecommended = null;
			NextItemRecommended.TextureRecommended = null;
			NextItemRecommended = null;
		}
	}
	
	/// <summary>
	/// Opens the pack list on the recommended group from the top. The game menu is activated only
	/// when it is not already showing.
	/// </summary>
	public void ButtonRecommended() {
		if(CurrentItemRecommended != null) {
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = CurrentItemRecommended;
            SceneMain.Instance.ThePacksBehaviour.lastScrollPosition = 0.0f;

            if (SceneMain.Instance.TheGameMenuBehaviour.PanelState != PANEL_STATE.SHOWING) {
                SceneMain.Instance.TheGameMenuBehaviour.Activate(0.01f);
            }
            SceneMain.Instance.ThePacksBehaviour.Activate();
		}
	}

	public void ButtonShare() {
		SceneMain.Instance.TheNorvitiaImagePicker.SharePuzzle();
	}
	
	public void ButtonSave() {
		SceneMain.Instance.TheNorvitiaImagePicker.SavePuzzle();
	}
	
	public void ButtonPuzzles() {
		SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = SceneMain.Instance.ThePuzzle.CurrentPackDataGroup;
        // For a custom photo group, the custom item is marked as having its texture downloaded
        // before the list opens.
        if (SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup != null && SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO) {
            SceneMain.Instance.ThePacksBehaviour.CustomPackDataItem.DownloadedTexture = true;
        }

        if (SceneMain.Instance.TheGameMenuBehaviour.PanelState != PANEL_STATE.SHOWING) {
            SceneMain.Instance.TheGameMenuBehaviour.Activate(0.01f);
        }
        SceneMain.Instance.ThePacksBehaviour.Activate();
	}
	
	public void ButtonNext() {
		// Does nothing while the finish fade tween exists, so taps during the fade are ignored.
		if(SceneMain.Instance.ThePuzzle.TweenFinishedFade != null) {
			return;
		}

		// Get next
		int thePackDataItemIndex = -1;
        List<PackDataBase> thePackDataGroupListChildren = null;
		PackDataGroup thePackDataGroup = SceneMain.Instance.ThePuzzle.CurrentPackDataGroup;
		if(thePackDataGroup != null) {
            // Fix for progress groups
            if (thePackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS && SceneMain.Instance.ThePuzzle.CurrentPackDataItem.Parent != null && SceneMain.Instance.ThePuzzle.CurrentPackDataItem.Parent is PackDataGroup) {
                thePackDataGroup = SceneMain.Instance.ThePuzzle.CurrentPackDataItem.Parent as PackDataGroup;
            }
            thePackDataGroupListChildren = thePackDataGroup.ListChildren;
			thePackDataItemIndex = thePackDataGroupListChildren.IndexOf(SceneMain.Instance.ThePuzzle.CurrentPackDataItem);
			// Both "not found" (IndexOf gives -1) and "last child" end as -1 and fall back to the
			// pack list. For example, with 5 children, index 4 exits and index 2 plays index 3.
			if(thePackDataItemIndex == thePackDataGroupListChildren.Count - 1) {
                thePackDataItemIndex = -1;
			}
		}
		
		// Exit
		if(thePackDataItemIndex == -1) {
            ButtonPuzzles();
            return;
		}
		
		// Play
        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = thePackDataGroup;
        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = thePackDataGroupListChildren[thePackDataItemIndex + 1] as PackDataItem;
        SceneMain.Instance.ThePacksBehaviour.DownloadTextureMain();
        SceneMain.Instance.ThePacksBehaviour.StartLoadingGame();
	}
	
	/// <summary>
	/// newStars needs at least three entries; only its true ones are animated.
	/// </summary>
	public void Show(bool[] newStars, bool setIsTutorialPuzzle) {
		if(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem != null) {
			StarCompleted1.gameObject.SetActive(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem.CompletedStars[0]);
			StarCompleted2.gameObject.SetActive(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem.CompletedStars[1]);
			StarCompleted3.gameObject.SetActive(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem.CompletedStars[2]);

			if(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem != null) {
				sharePuzzleFile = PackDownloadManager.GetCachedPath(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem.GetDownloadUrl(false, false));
			}
		}
		
		// The recommended button shows only after 8 completed puzzles and once a recommended pack
		// has finished downloading.
		GoRecommended.SetActive(Globals.TheGoalManager.NumCompletedPuzzles >= 8 && CurrentItemRecommended != null);
        isTutorialPuzzle = setIsTutorialPuzzle;
		ListStars.Clear();
		
		// ProcessStar turns each queued star on and animates it, whatever state the lines above
		// left it in.
		if(newStars[0]) {
			ListStars.Add(StarCompleted1);
		}
		
		if(newStars[1]) {
			ListStars.Add(StarCompleted2);
		}
		
		if(newStars[2]) {
			ListStars.Add(StarCompleted3);
		}
		
		// The first star animation starts one second after showing; with no new stars, that call
		// goes straight to ShowAdIfAny.
		Invoke("ProcessStar", 1.0f);
        if (!IsActive) {
            Activate();
        }
	}
	
	public void ProcessStar() {
		if(ListStars.Count > 0) {
			// Each star starts transparent at 2.5 times its size and tweens to normal size and
			// full white over half a second.
			ListStars[0].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			ListStars[0].transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
			ListStars[0].gameObject.SetActive(true);
			Go.to(ListStars[0].transform, 0.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.ExpoIn).onComplete( at => { TweenComplete(at); }));
			Go.to(ListStars[0], 0.5f, new GoTweenConfig().colorProp("color", Color.white).setEaseType(GoEaseType.Linear));
			// Removed as soon as its tweens start, so the next call handles the following star.
			ListStars.RemoveAt(0);
		} else {
            ShowAdIfAny();
		}
	}
	
	/// <summary>
	/// Starts the next star before playing the sound for the one that just landed.
	/// </summary>
	public void TweenComplete(AbstractGoTween at) {
		ProcessStar();
		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundGotStar, false);
	}
	
	public void ShowAdIfAny() {
		// The flag is cleared before the ad is shown, so each time it is set yields at most one
		// ad.
		if(Globals.TheAdSystem.showFinishedLevelAd) {
			Globals.TheAdSystem.showFinishedLevelAd = false;
            Globals.TheAdSystem.ShowFullscreenAd("Startup", false);
		}
	}
}
