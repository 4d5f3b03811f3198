using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the star counter panel and animates star gains one at a time. AddStars updates the saved
/// total at once but queues the amount. Update plays a sound and a scale pulse for the head of the
/// queue, only while no slide or pulse tween runs, and raises the displayed count by that amount.
/// When the queue drains the panel slides back out unless Show was called directly, and the
/// slide-out saves the game.
/// </summary>
public class StarsBehaviour : MonoBehaviour
{
	public tk2dTextMesh LabelStars;

	public AudioSource StarAudioSource;

	public bool isShowing;
	
	public bool wasCalledFromShow;
	
	public GoTween tweenFadeIn;
	public GoTween tweenFadeOut;
	public TweenSequence tweenSequence;
	
	/// <summary>
	/// -1 means the displayed count has not been captured yet; it is set from the saved total on
	/// the first Show or AddStars and reset on Hide.
	/// </summary>
	public int originalStarsCount = -1;
	
	public List<int> ListQueuedPopups = new List<int>();
	
	public void Show(bool setWasCalledFromShow = true)
	{
		wasCalledFromShow = setWasCalledFromShow;
		
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(true);
		
		if ( originalStarsCount == -1 )
		{
			originalStarsCount = Globals.TheOptions.StarsCount;
		}
		
		if ( !isShowing )
		{
			isShowing = true;
			
			if ( tweenFadeOut != null )
			{
				tweenFadeOut.destroy();
				tweenFadeOut = null;
			}
			
			// After a slide-out is cancelled, the panel restarts from the hidden position rather
			// than from where it stopped.
			if ( tweenFadeIn == null && tweenSequence == null && tweenFadeOut == null )
			{
				SetTextStars();
				SceneMain.Instance.TransformPanelStars.SetWithCurrentZ(SceneMain.POSITION_BOTTOM_SMALL_PANEL_HIDE);
				tweenFadeIn = Go.to( SceneMain.Instance.TransformPanelStars, 1.0f, new GoTweenConfig().localPosition( new Vector3(0.0f, 0.0f, SceneMain.Instance.TransformPanelStars.localPosition.z ), false ).setEaseType(GoEaseType.SineOut) .onComplete(TweenCompleteFadeIn) );
			}
		}
	}
	
	public void Hide()
	{
		wasCalledFromShow = false;
		
		// Does nothing while a slide-in or pulse runs; in that case only the direct-show flag is
		// cleared.
		if ( isShowing && tweenSequence == null && tweenFadeIn == null )
		{
			originalStarsCount = -1;
			
			isShowing = false;
			tweenFadeOut = Go.to( SceneMain.Instance.TransformPanelStars, 1.0f, new GoTweenConfig().localPosition( new Vector3(SceneMain.POSITION_BOTTOM_SMALL_PANEL_HIDE.x, SceneMain.POSITION_BOTTOM_SMALL_PANEL_HIDE.y, SceneMain.Instance.TransformPanelStars.localPosition.z ), false ).setEaseType(GoEaseType.SineOut) .onComplete(TweenCompleteFadeOut) );
		}
	}
	
	public void AddStars(int addStars)
	{
		if ( originalStarsCount == - 1)
		{
			originalStarsCount = Globals.TheOptions.StarsCount;
		}
		
		// With 10 stars, AddStars(3) then AddStars(2) saves 15 at once, while the label steps 10,
		// 13, 15 as each pulse plays.
		Globals.TheOptions.StarsCount = Globals.TheOptions.StarsCount + addStars;
		
		ListQueuedPopups.Add(addStars);
		
		if ( !isShowing )
		{
			// Passing false marks this as an automatic show, so the panel hides itself once the
			// queue is empty.
			Show(false);
		}
	}
	
	private void Update()
	{
		if ( ListQueuedPopups.Count > 0 && tweenFadeIn == null && tweenFadeOut == null && tweenSequence == null )
		{
			originalStarsCount = originalStarsCount + ListQueuedPopups[0];
			SetTextStars();
			
			StarAudioSource.clip = SceneMain.Instance.TheSoundCore.SoundStar;
			SceneMain.Instance.TheSoundCore.PlaySound(StarAudioSource);

			tweenSequence = new TweenSequence(LabelStars.transform, OnCompleteTweenSequence);
			tweenSequence.Add( 0.5f, new GoTweenConfig().scale( Vector3.one * 1.2f, false ).setEaseType(GoEaseType.SineInOut) );
			tweenSequence.Add( 0.5f, new GoTweenConfig().scale( Vector3.one, false ).setEaseType(GoEaseType.SineInOut) );
			tweenSequence.Play();
		}
	}
	
	private void SetTextStars()
	{
		LabelStars.text = originalStarsCount.ToString();
		// maxChars is sized to the new text so the mesh has room for every digit.
		LabelStars.maxChars = LabelStars.text.Length;
		LabelStars.Commit();
	}
	
	private void OnCompleteTweenSequence()
	{
		ListQueuedPopups.RemoveAt(0);
		tweenSequence = null;
		
		if ( ListQueuedPopups.Count == 0 && !wasCalledFromShow )
		{
			Hide();
		}
	}
	
	public void TweenCompleteFadeIn(AbstractGoTween at)
	{
		tweenFadeIn = null;
	}
	
	public void TweenCompleteFadeOut(AbstractGoTween at)
	{
		tweenFadeOut = null;
		SceneMain.Instance.TransformPanelStars.gameObject.SetActive(false);
		Globals.TheSavegame.Save(true);
	}
}
