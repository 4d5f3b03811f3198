/*
 * Runs the loading panel shown before a puzzle starts. It waits for the pack texture, or skips
 * ahead when the texture is already downloaded or cached. It then loads the piece, shadow and
 * parts sprite collections and the parts texture for the chosen piece set and size, and asks the
 * puzzle to start. OnShow resets state and either loads at once or waits for DownloadFinished,
 * while UpdateDownloadStatus feeds the progress bar. Update spins the icon and, six seconds after
 * showing, fades in a cancel button if the download is still running. FinishedLoading shrinks the
 * panel away and reactivates the visible panel.
 */
using UnityEngine;

public class LoadingGameBehaviour : NorvitiaPanel
{
	/// <summary>
	/// Seconds after OnShow before the cancel button may appear; Update shows it then only if
	/// isDownloading is still true.
	/// </summary>
	public const float TIME_WAIT_CANCEL = 6.0f;
	public const float TIME_FADE_CANCEL = 0.25f;
	
	public tk2dUIScrollbar Scrollbar;
	public tk2dTextMesh LabelMessage;
	public Transform TransformIcon;
	public TweenSequence TweenFade;

	public GameObject GoButtonCancel;
	public tk2dBaseSprite SpriteButtonCancel;
	public tk2dTextMesh TextButtonCancel;
	
	// Variables
	private bool isDownloading;
	/// <summary>
	/// Set by ButtonCancel and cleared in OnShow; when true, DownloadFinished resets the labels but
	/// loads no set.
	/// </summary>
	private bool cancelled;
	
	/// <summary>
	/// Created in OnShow and set to null when it fires or when loading finishes, so the cancel
	/// button is offered at most once per show.
	/// </summary>
	private kTimer TimerShowCancel;
	private GoTween TweenFadeCancelSprite;
	private GoTween TweenFadeCancelText;
	
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainLoadingGame;
	}
	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
	public override bool HasAds()
	{
		return false;
	}
	
	public override void OnShow()
	{
		// FinishedLoading tweens this panel's scale to zero, so the scale is restored every time
		// the panel is shown.
		GetPanelTransform().localScale = Vector3.one;

		SceneMain.Instance.ThePuzzle.Show();
		SceneMain.Instance.GoUiBackground.SetActive(false);
		
		TransformIcon.localRotation = Quaternion.identity;
		
		cancelled = false;
		
		GoButtonCancel.SetActive(false);
		// Both parts of the cancel button start invisible so the tweens in Update can fade the
		// sprite to white and the text to black.
		SpriteButtonCancel.color = Globals.COLOR_INVISIBLE;
		TextButtonCancel.colorCommit = Globals.COLOR_INVISIBLE_BLACK;
		
		TimerShowCancel = new kTimer();
		TimerShowCancel.Start(new float[]{TIME_WAIT_CANCEL});

		// Begin Download Texture if needed
		if(SceneMain.Instance.ThePuzzle.CurrentPackDataItem != null && SceneMain.Instance.ThePuzzle.CurrentPackDataItem.DownloadedTexture)
		{
			// When the current item's DownloadedTexture flag is already set, the download phase is
			// skipped and the set loads immediately.
			DownloadFinished();
		}
		else
		{
			// A cached texture only switches the label to the loading text; the panel still enters
			// the downloading state and waits for DownloadFinished with the progress bar visible.
			bool doesNeedDownload = true;
			
			if(SceneMain.Instance.ThePuzzle.CurrentPackDataItem != null)
			{
				string path = PackDownloadManager.GetCachedPath(SceneMain.Instance.ThePuzzle.CurrentPackDataItem.GetDownloadUrl(false, false));
				
				if(PackDownloadManager.IsCached(path))
				{
					doesNeedDownload = false;
				}
			}
			
			LabelMessage.text = Globals.TextManager.GetText(doesNeedDownload ? "DOWNLOAD PROGRESS" : "LOADING PROGRESS", string.Empty); 
			LabelMessage.maxChars = LabelMessage.text.Length;
			LabelMessage.Commit();

			isDownloading = true;

			Scrollbar.Value = 0;
			Scrollbar.gameObject.SetActive(true);
		}
	}
	
	public void DownloadFinished()
	{
		// Clearing isDownloading makes UpdateDownloadStatus ignore later progress and keeps Update
		// from revealing the cancel button.
		isDownloading = false;
		GoButtonCancel.SetActive(false);
		Scrollbar.gameObject.SetActive(false);
		
		LabelMessage.text = Globals.TextManager.GetText("LOADING PROGRESS", string.Empty); 
		LabelMessage.maxChars = LabelMessage.text.Length;
		LabelMessage.Commit();

		if(!cancelled)
		{
			StartLoadingSet();
		}
	}
	
	public void StartLoadingSet()
	{
		ThreadLoadSet();
	}
	
	private void ThreadLoadSet()
	{
		// step records how far each try block got: block A counts from 0, or from 200 on the
		// saved-progress branch, and block B counts from 400. The value at the moment of an
		// exception is logged, so a missing pieces collection shows up as block B, step 406, where
		// its materialInsts are read.
		int step = 0;
		string pathPieces = string.Empty;
		string pieceSetString = string.Empty;
		int size = 0;
	
		try
		{
			// Progress groups restore the size index, rotation and piece set saved under keys of
			// the form s.s.<ID>.size. Other groups take the global piece set option and keep the
			// size and rotation already chosen.
			if(SceneMain.Instance.ThePuzzle.CurrentPackDataGroup != null && SceneMain.Instance.ThePuzzle.CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
			{
				step = 200;
				step++;
				// CurrentPackDataItem must be non-null here; a null throws inside the try and is
				// reported as block A.
				string savePrefix = "s.s." + SceneMain.Instance.ThePuzzle.CurrentPackDataItem.ID + ".";
				step++;
				
				int theSizeIndex = Globals.TheSavegame.save.GetInt(savePrefix + "size", 2); // save default as index 2, not the actual size
				step++;
				
				SceneMain.Instance.ThePacksBehaviour.SetPuzzleSizeIndex(theSizeIndex);
				step++;
				
				SceneMain.Instance.ThePacksBehaviour.ToggleRotate.IsOn = Globals.TheSavegame.save.GetInt(savePrefix + "rotation", 0) == 1;
				step++;
				
				SceneMain.Instance.ThePuzzle.pieceSet = Globals.TheSavegame.save.GetInt(savePrefix + "pieceset", 0);
			}
			else
			{
				step++;
				SceneMain.Instance.ThePuzzle.pieceSet = Globals.TheOptions.PieceSet;
			}
			
			step++;
			pieceSetString = SceneMain.Instance.GetPieceSetString(SceneMain.Instance.ThePuzzle.pieceSet);
			
			step++;
			size = SceneMain.Instance.ThePacksBehaviour.GetPuzzleSize();
			
			step++;
			Resources.UnloadUnusedAssets();
			
			step++;
			System.GC.Collect();
		}
		catch(System.Exception ex)
		{
			HandleLoadException(ex, "A", step, pieceSetString, size);
			return;
		}
		
		// Load Data
		try
		{
			step = 400;
			// clear current assets
			if(SceneMain.Instance.ThePuzzle.MaterialPieces != null)
			{
				SceneMain.Instance.ThePuzzle.MaterialPieces.mainTexture = null;	
			}			
			if(SceneMain.Instance.ThePuzzle.MaterialPiecesShadow != null)
			{
				SceneMain.Instance.ThePuzzle.MaterialPiecesShadow.mainTexture = null;	
			}	
			step++;			
			
			// With a size of 6 this gives sets/<set>/6x6/ScSet<set>6x6-Pieces
			// Data/ScSet<set>6x6-Pieces, where <set> is the piece set string.
			pathPieces = string.Format("sets/{0}/{1}x{1}/ScSet{0}{1}x{1}-Pieces Data/ScSet{0}{1}x{1}-Pieces", pieceSetString, size);
			step++;
			
			SceneMain.Instance.ThePuzzle.ScDataPieces = Resources.Load(pathPieces, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
			step++;
			
			pathPieces = string.Format("sets/{0}/{1}x{1}/ScSet{0}{1}x{1}-PiecesShadow Data/ScSet{0}{1}x{1}-PiecesShadow", pieceSetString, size);
			step++;
			SceneMain.Instance.ThePuzzle.ScDataPiecesShadow = Resources.Load(pathPieces, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
			step++;
			
			LoadPartsSpriteCollectionData();
			step++;
			
			// Element 0 of each collection's material instances becomes the puzzle material. If
			// Resources.Load found nothing above, the as cast yielded null and these reads throw
			// into the catch.
			SceneMain.Instance.ThePuzzle.MaterialPieces = SceneMain.Instance.ThePuzzle.ScDataPieces.inst.materialInsts[0];
			step++;
			SceneMain.Instance.ThePuzzle.MaterialPiecesShadow = SceneMain.Instance.ThePuzzle.ScDataPiecesShadow.inst.materialInsts[0];
			step++;
			
			LoadPartsTexture();
			step++;
			
			Resources.UnloadUnusedAssets();
			step++;
			System.GC.Collect();
			
		}
		catch(System.Exception ex)
		{
			HandleLoadException(ex, "B", step, pieceSetString, size);
			return;
		}
		
		// Finish
		StartGeneratingPuzzle();
	}
	
	/// <summary>
	/// Returns the player to the pack screen with game options open and shows a generic error box.
	/// It logs the block, step, piece set, size, item ID and puzzle texture size, writing NULL for
	/// a missing item and -1x-1 for a missing texture.
	/// </summary>
	private void HandleLoadException(System.Exception ex, string where, int step, string pieceSet, int size)
	{
		// Log and show error, make the user choose another pack or set for now
		SceneMain.Instance.ThePacksBehaviour.isLoadingGame = false;
		SceneMain.Instance.ThePacksBehaviour.Activate(-1f);
		SceneMain.Instance.ThePacksBehaviour.ShowGameOptions();
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, 
							Globals.TextManager.GetText("MESSAGE GENERATE ERROR", string.Empty), 
							Globals.TextManager.GetText("OK", string.Empty), 
							string.Empty, string.Empty, null, false);
		
		string errDetail = string.Format("{0}, {1}, {2}, {3}, {4}, Texture:{5}x{6}", where, step, pieceSet, size, 
			SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == null ? "NULL" : SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem.ID,
			SceneMain.Instance.ThePuzzle.TexturePuzzle == null ? -1 : SceneMain.Instance.ThePuzzle.TexturePuzzle.width, 
			SceneMain.Instance.ThePuzzle.TexturePuzzle == null ? -1 : SceneMain.Instance.ThePuzzle.TexturePuzzle.height);
			
		Globals.Log(errDetail + " - " + ex.ToString());
	}

	/// <summary>
	/// Loads the parts collection for the current piece set and size; a missing resource leaves
	/// ScDataParts null without throwing.
	/// </summary>
	public void LoadPartsSpriteCollectionData()
	{
		string pieceSetString = SceneMain.Instance.GetPieceSetString(SceneMain.Instance.ThePuzzle.pieceSet);
		int size = SceneMain.Instance.ThePacksBehaviour.GetPuzzleSize();
		string path = string.Format("sets/{0}/{1}x{1}/ScSet{0}{1}x{1}-Parts Data/ScSet{0}{1}x{1}-Parts", pieceSetString, size);

		SceneMain.Instance.ThePuzzle.ScDataParts = Resources.Load(path, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
	}
	
	/// <summary>
	/// Reads the parts atlas as raw PNG bytes from a TextAsset, picking 2x or 1x from Globals.Is2x.
	/// LoadImage resizes the 1x1 placeholder to the image size, and a missing asset leaves
	/// TextureParts unchanged.
	/// </summary>
	public void LoadPartsTexture()
	{
		int size = SceneMain.Instance.ThePacksBehaviour.GetPuzzleSize();
		
		string path = string.Format("setsatlases/ScSet{0}{1}x{1}-Parts-" + (Globals.Is2x ? "2x" : "1x") + ".png", SceneMain.Instance.GetPieceSetString(SceneMain.Instance.ThePuzzle.pieceSet), size);
		TextAsset assetFile = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		if(assetFile != null)
		{
			Texture2D newTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
			newTexture.LoadImage(assetFile.bytes);
			assetFile = null;

			SceneMain.Instance.ThePuzzle.TextureParts = newTexture;
		}	
	}

	/// <summary>
	/// Called last in ThreadLoadSet. Clearing DownloadedTexture makes the next OnShow for this item
	/// go through the cache check again instead of loading at once.
	/// </summary>
	public void StartGeneratingPuzzle()
	{
		// Reset the should dl for future
		SceneMain.Instance.ThePuzzle.CurrentPackDataItem.DownloadedTexture = false;

		// Create the puzzle
		SceneMain.Instance.ThePuzzle.StartGame(SceneMain.Instance.ThePacksBehaviour.GetPuzzleSize(), 
			SceneMain.Instance.ThePacksBehaviour.ToggleRotate.IsOn);
	}
	
	/// <summary>
	/// Stops any cancel-button fade and the pending timer so the button cannot reappear, then
	/// scales the panel to zero over 0.5 seconds and calls OnFadeFinished when done.
	/// </summary>
	public void FinishedLoading()
	{
		// Stop Animations
		if(TweenFadeCancelSprite != null)
		{
			TweenFadeCancelSprite.destroy();
			TweenFadeCancelSprite = null;
		}
		if(TweenFadeCancelText != null)
		{
			TweenFadeCancelText.destroy();
			TweenFadeCancelText = null;
		}
		
		TimerShowCancel = null;
		GoButtonCancel.SetActive(false);
		
		TweenFade = new TweenSequence(GetPanelTransform(), OnFadeFinished);
		TweenFade.Add(0.5f, new GoTweenConfig().scale(Vector3.zero, false).setEaseType(GoEaseType.SineInOut));
		TweenFade.Play();
		
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);
	}
	
	public void OnFadeFinished()
	{
		// A bar panel that is still SHOWING takes priority over the current main panel.
		if(SceneMain.Instance.CurrentBarPanel != null && SceneMain.Instance.CurrentBarPanel.PanelState == PANEL_STATE.SHOWING)
		{
			SceneMain.Instance.CurrentBarPanel.Activate();
		}
		else if(SceneMain.Instance.CurrentMainPanel != null)
		{
			SceneMain.Instance.CurrentMainPanel.Activate();
		}
	}
	
	private void Update()
	{
		if(PanelState != PANEL_STATE.SHOWING)
		{
			return;	
		}
		
		// Loading Rotate
		if(TransformIcon != null)
		{
			// One full turn per second, scaled by frame time.
			TransformIcon.Rotate(-Vector3.forward * 360f * Time.deltaTime);
		}
	
		// Cancel Button Show
		if(TimerShowCancel != null)
		{
			TimerShowCancel.Update();
			if(TimerShowCancel.IsFinished())
			{
				TimerShowCancel = null;
				// If loading has already started when the timer expires, no cancel button appears.
				if(isDownloading)
				{
					GoButtonCancel.SetActive(true);
					TweenFadeCancelSprite = Go.to(SpriteButtonCancel, TIME_FADE_CANCEL, new GoTweenConfig().colorProp("color", Color.white, false).setEaseType(GoEaseType.QuadIn));
					TweenFadeCancelText = Go.to(TextButtonCancel, TIME_FADE_CANCEL, new GoTweenConfig().colorProp("colorCommit", Color.black, false).setEaseType(GoEaseType.QuadIn));
				}
			}
		}
	}
	
	public void UpdateDownloadStatus(float percentage)
	{
		// Progress arriving after DownloadFinished is ignored.
		if(isDownloading)
		{
			Scrollbar.Value = percentage;
		}
	}
	
	/// <summary>
	/// Works only while downloading. It sets cancelled so the later DownloadFinished loads nothing,
	/// brings the bar panel back into view and asks the packs screen to cancel the download.
	/// </summary>
	private void ButtonCancel()
	{
		if(isDownloading)
		{
			cancelled = true;
			SceneMain.Instance.TransformPanelBarGameMenu.SetWithCurrentZ(SceneMain.POSITION_BAR_PANEL_SHOW);
			SceneMain.Instance.ThePacksBehaviour.CancelDownloadTextureMain();
		}
	}
}
