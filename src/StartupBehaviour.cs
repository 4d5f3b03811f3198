using UnityEngine;

/// <summary>
/// Title panel shown at startup without ads. Setup shows the title and hides the play button on
/// first launch. ShowTutorialMessage selects the tutorial pack, starts its texture download and
/// pulses a prompt, which Update fades in and out on a one-second timer. Touching the prompt fades
/// out the logo and title, and when the title fade ends the tutorial puzzle starts and the Tutorial
/// overlay takes over.
/// </summary>
public class StartupBehaviour : NorvitiaPanel
{
	public Transform TransformPanel;
	
	public GoTween CurrentTween;
	
	public tk2dBaseSprite SpriteLogo;
	public tk2dBaseSprite SpriteTitle;
	
	public GameObject ButtonTutorialMessage;
	
	public GameObject GoButtonPlay;
	
	public GuiAnchor CenterGuiAnchor;
	
	public tk2dTextMesh LabelTutorialMessage;
	public tk2dTextMesh LabelTutorialShadowMessage;
	
	public kTimer TimerTutorial;
	public bool FadeIn;
	
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainStartup;
	}
	
	public override NorvitiaPanel.PANEL_TYPE GetPanelType()
	{
		return NorvitiaPanel.PANEL_TYPE.MAIN;
	}
	
	public override bool HasAds()
	{
		return false;
	}

	public void Setup()
	{
		SpriteTitle.gameObject.SetActive(true);
		
		GoButtonPlay.SetActive(!Globals.TheOptions.FirstLaunch);
	}
	
	public void ShowTutorialMessage()
	{
		Destroy(CenterGuiAnchor);
		CenterGuiAnchor = null;
		
		FadeIn = true;
		
		ButtonTutorialMessage.SetActive(true);
		
		// Both labels start fully transparent so that the first pulse fades them in from zero.
		LabelTutorialMessage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		LabelTutorialMessage.Commit();
		LabelTutorialShadowMessage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		LabelTutorialShadowMessage.Commit();

		LabelTutorialMessage.gameObject.SetActive(true);
		
		TimerTutorial = new kTimer();
		TimerTutorial.Start(1.0f);
		
		SceneMain.Instance.GoButtonMenu.SetActive(false);
		
		// The tutorial pack item is attached to its group, and both are made current before the
		// texture download starts.
		SceneMain.Instance.ThePacksBehaviour.TutorialPackDataItem.Parent = SceneMain.Instance.ThePacksBehaviour.TutorialPackDataGroup;
		SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = SceneMain.Instance.ThePacksBehaviour.TutorialPackDataItem;
		SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = SceneMain.Instance.ThePacksBehaviour.TutorialPackDataGroup;
		
		SceneMain.Instance.ThePacksBehaviour.DownloadTextureMain();
	}
	
	private void ButtonTutorialTouch()
	{
		SceneMain.Instance.TheTutorial.TutorialTouchMessage = false;
		SceneMain.Instance.TheTutorial.TutorialPlayMessage = true;
		
		// Clearing the timer stops the pulse in Update.
		TimerTutorial = null;
		LabelTutorialMessage.gameObject.SetActive(false);
		ButtonTutorialMessage.SetActive(false);
			
		Go.to( SpriteLogo, 0.5f, new GoTweenConfig().colorProp("color", new Color(1.0f, 1.0f, 1.0f, 0.0f))  );
		// Only the title fade carries the completion callback; both fades last 0.5 s, so they end
		// together.
		Go.to( SpriteTitle, 0.5f, new GoTweenConfig().colorProp("color", new Color(1.0f, 1.0f, 1.0f, 0.0f))  .onComplete(TweenCompleteFadingOut) );
	}
	
	private void Update()
	{
		if ( TimerTutorial != null)
		{
			TimerTutorial.Update();
			if ( FadeIn )
			{
				LabelTutorialMessage.color = new Color(1.0f, 1.0f, 1.0f, TimerTutorial.GetPercentage());
			}
			else
			{
				LabelTutorialMessage.color = new Color(1.0f, 1.0f, 1.0f, TimerTutorial.GetPercentageInv());
			}
			LabelTutorialMessage.Commit();
			if ( FadeIn )
			{
				LabelTutorialShadowMessage.color = new Color(0.0f, 0.0f, 0.0f, TimerTutorial.GetPercentage());
			}
			else
			{
				LabelTutorialShadowMessage.color = new Color(0.0f, 0.0f, 0.0f, TimerTutorial.GetPercentageInv());
			}
			LabelTutorialShadowMessage.Commit();
			
			// FadeIn flips after each second, so alpha ramps from 0 to 1, then from 1 to 0, and
			// repeats until the timer is cleared.
			if ( TimerTutorial.IsFinished() )
			{	
				TimerTutorial.Restart();
				FadeIn = !FadeIn;
			}
		}
	}
	
	public void TweenCompleteFadingOut(AbstractGoTween at)
	{
		// Size index 3 and rotation off are applied before ButtonPlay starts the tutorial puzzle.
		SceneMain.Instance.ThePacksBehaviour.SetPuzzleSizeIndex(3);
		SceneMain.Instance.ThePacksBehaviour.ToggleRotate.IsOn = false;
		SceneMain.Instance.ThePacksBehaviour.ButtonPlay();
		
		SceneMain.Instance.TransformPanelMainStartup.gameObject.SetActive(false);
		SceneMain.Instance.TheTutorial.StartTutorialPlayMessage();
	}
}
