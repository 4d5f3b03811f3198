/*
 * Drives the tutorial overlay shown during the tutorial puzzle. StartTutorialPlayMessage marks the
 * overlay active, fades the message and its shadow in over 0.5 s, dims the background to 0.8 alpha
 * and hides the menu buttons. FinishedTutorialPuzzle fades everything out, and the overlay is
 * deactivated and IsActive cleared only when the shadow fade ends. CloseTutorial hides the overlay
 * at once.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	public bool IsActive;
	public bool TutorialTouchMessage;
	public bool TutorialPlayMessage;
	
	public tk2dBaseSprite SpriteTutorialBackground;
	
	public GameObject GoTutorialMessage;
	
	public tk2dTextMesh LabelTutorialMessage;
	public tk2dTextMesh LabelTutorialMessageShadow;
	
	public void CloseTutorial()
	{
		// Does nothing when inactive, so a second call has no effect.
		if ( IsActive )
		{	
			IsActive = false;
			TutorialTouchMessage = false;
			TutorialPlayMessage = false;
			GoTutorialMessage.SetActive(false);
		}
	}

	public void StartTutorialPlayMessage()
	{
		IsActive = true;
		GoTutorialMessage.SetActive(true);
		
		LabelTutorialMessage.text = Globals.TextManager.GetText("tutorial playing");
		// maxChars is sized to the localized text, and the shadow copies that text so both labels
		// render the same string.
		LabelTutorialMessage.maxChars = LabelTutorialMessage.text.Length;
		LabelTutorialMessageShadow.text = LabelTutorialMessage.text;
		LabelTutorialMessageShadow.maxChars = LabelTutorialMessageShadow.text.Length;
		
		LabelTutorialMessage.colorCommit = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		LabelTutorialMessageShadow.colorCommit = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		
		Go.to( LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 1.0f)) );
		Go.to( LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 1.0f)) );
		Go.to( SpriteTutorialBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.8f)) );
		
		SceneMain.Instance.GoButtonMenu.SetActive(false);
		SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
		SceneMain.Instance.GoTutorialPuzzleMenu.SetActive(false);
	}
	
	public void FinishedTutorialPuzzle()
	{
		TutorialPlayMessage = false;
		
		Go.to( LabelTutorialMessage, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(1.0f, 1.0f, 1.0f, 0.0f)) );
		// Only the shadow fade carries the callback; all three fades last 0.5 s.
		Go.to( LabelTutorialMessageShadow, 0.5f, new GoTweenConfig().colorProp("colorCommit", new Color(0.0f, 0.0f, 0.0f, 0.0f)) .onComplete(TweenCompletePlayFadeOut) );
		Go.to( SpriteTutorialBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(0.0f, 0.0f, 0.0f, 0.0f)) );
	}
	
	public void TweenCompletePlayFadeOut(AbstractGoTween at)
	{
		GoTutorialMessage.SetActive(false);
		IsActive = false;
	}
}
