/*
 * Drives the in-game puzzle menu bar. Its buttons forward to the puzzle's edge, preview, scatter
 * and pause actions, then dismiss a first-use tutorial. Until that tutorial is marked shown,
 * showing the panel reveals three labels and fades a black overlay in to 0.8 alpha, and hiding
 * fades it out; TweenFadeBlack holds the running fade so the next show or hide stops it first.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class PuzzleMenuBehaviour : NorvitiaPanel
{
	public tk2dBaseSprite SpriteButtonShowEdges = null;
	public tk2dBaseSprite SpriteButtonFullPreview = null;
	public tk2dBaseSprite SpriteButtonPause = null;

	public GameObject GoLabelTutorialShowEdges = null;
	public GameObject GoLabelTutorialFullPreview = null;
	public GameObject GoLabelTutorialScatter = null;

	/// <summary>
	/// Each two-digit hex string is parsed base 16 and divided by 255 to give a 0 to 1 channel.
	/// </summary>
	public static Color COLOR_ACTIVE = new Color(Convert.ToInt32("BA", 16) / 255f, Convert.ToInt32("1C", 16) / 255f, Convert.ToInt32("2A", 16) / 255f);
	public static Color COLOR_NOTACTIVE = new Color(1f, 1f, 1f, 1f);
	
	public GoTween TweenFadeBlack = null;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelBarPuzzleMenu;
	}

	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.EXTRA_BAR;
	}

	void Start()
	{
	}

	public override void OnHideFinished()
	{
		base.OnHideFinished();

	}

	public override void OnShow()
	{
		// Stopping the old fade first keeps two fades from driving the overlay color at once.
		if (TweenFadeBlack != null)
		{
			TweenFadeBlack.destroy();
			TweenFadeBlack = null;
		}

		if (!Globals.TheOptions.TutorialPuzzleMenuShown)
		{
			GoLabelTutorialShowEdges.SetActive(true);
			GoLabelTutorialFullPreview.SetActive(true);
			GoLabelTutorialScatter.SetActive(true);
			
			// Alpha starts at zero so the overlay fades in from clear.
			SceneMain.Instance.SpriteOverlayBlackBackgroundGame.color = new Color(0f, 0f, 0f, 0f);
			SceneMain.Instance.SpriteOverlayBlackBackgroundGame.gameObject.SetActive(true);		
			TweenFadeBlack = Go.to(SceneMain.Instance.SpriteOverlayBlackBackgroundGame, 0.5f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0.8f)));
		}
	}

	public override void OnHide()
	{		
		if (TweenFadeBlack != null)
		{
			TweenFadeBlack.destroy();
			TweenFadeBlack = null;
		}

		if (!Globals.TheOptions.TutorialPuzzleMenuShown)
		{
			// The overlay is switched off only when this fade completes.
			TweenFadeBlack = Go.to(SceneMain.Instance.SpriteOverlayBlackBackgroundGame, 0.5f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0f)).onComplete(TweenFadeOutBlackCompleted));
		}
	}

	public void TweenFadeOutBlackCompleted(AbstractGoTween tween)
	{
		SceneMain.Instance.SpriteOverlayBlackBackgroundGame.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs once: after the flag is set, later presses skip it. Overlay and labels are switched off
	/// at once, with no fade.
	/// </summary>
	private void CloseTutorialMessage()
	{
		if (!Globals.TheOptions.TutorialPuzzleMenuShown)
		{
			Globals.TheOptions.TutorialPuzzleMenuShown = true;
			SceneMain.Instance.SpriteOverlayBlackBackgroundGame.gameObject.SetActive(false);
			
			GoLabelTutorialShowEdges.SetActive(false);
			GoLabelTutorialFullPreview.SetActive(false);
			GoLabelTutorialScatter.SetActive(false);
		}
	}

	public void ButtonShowEdges()
	{		
		SceneMain.Instance.ThePuzzle.ActivateEdgePieces();
		CloseTutorialMessage();
	}
	
	public void ButtonFullPreview()
	{
		SceneMain.Instance.ThePuzzle.ActivateFullPreview();	
		CloseTutorialMessage();
	}

	public void ButtonMovePieces()
	{
		SceneMain.Instance.ThePuzzle.ScatterPieces();
		CloseTutorialMessage();
	}

	public void ButtonClose()
	{
		SceneMain.Instance.ThePuzzleMenuBehaviour.Activate(-1f);
	}
	
	public void ButtonPause()
	{
		SceneMain.Instance.ThePuzzle.ActivatePause();
		CloseTutorialMessage();
	}
}
