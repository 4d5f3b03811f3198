using UnityEngine;

/// <summary>
/// Base of the sliding panels. SceneMain holds one showing panel of each type; showing a panel
/// hides the one of its type, and hiding the bar also hides the main panel opened from it. While a
/// main panel shows, the puzzle is hidden behind it.
/// </summary>
public class NorvitiaPanel : MonoBehaviour
{
	public enum PANEL_TYPE
	{
		MAIN,
		BAR,
		EXTRA_BAR,
	}
	
	public enum PANEL_STATE
	{
		HIDING,
		SHOWING,
	}
	
	private const float DEFAULT_TWEEN_TIME = 0.5f;
	
	public PANEL_STATE PanelState = PANEL_STATE.HIDING;
	
	private GoTween tweenSlide;
	
	public bool IsActive
	{
		get { return PanelState == PANEL_STATE.SHOWING; }
	}
	
	public virtual Transform GetPanelTransform()
	{
		return transform;
	}
	
	public virtual PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.MAIN;
	}
	
	public virtual bool HasAds()
	{
		return true;
	}
	
	public virtual void OnShow()
	{
	}
	
	public virtual void OnHide()
	{
	}
	
	public virtual void OnHideFinished()
	{
	}
	
	/// <summary>
	/// Toggles the panel: a hidden panel shows, a showing one hides. -1 uses the default time.
	/// </summary>
	public void Activate(float time = -1f)
	{
		if (PanelState == PANEL_STATE.SHOWING)
		{
			Hide(time);
		}
		else
		{
			Show(time);
		}
	}
	
	private void Show(float time)
	{
		NorvitiaPanel previous = GetCurrentPanel();
		SetCurrentPanel(this);
		PanelState = PANEL_STATE.SHOWING;
		
		if (previous != null && previous != this)
		{
			previous.Hide(time);
		}
		
		GetPanelTransform().gameObject.SetActive(true);
		// Starting from rest the panel comes in from its hide position; a panel caught sliding out
		// turns back from where it is.
		if (tweenSlide == null)
		{
			GetPanelTransform().SetWithCurrentZ(GetHidePosition());
		}
		Slide(GetShowPosition(), time, TweenCompleteShow);
		
		if (GetPanelType() == PANEL_TYPE.MAIN)
		{
			SceneMain.Instance.ThePuzzle.Hide();
			if (!HasAds() && Globals.TheAdSystem != null)
			{
				Globals.TheAdSystem.HideBannerAd();
			}
		}
		
		OnShow();
	}
	
	public void Hide(float time)
	{
		if (PanelState == PANEL_STATE.HIDING)
		{
			return;
		}
		
		PanelState = PANEL_STATE.HIDING;
		bool wasCurrent = (GetCurrentPanel() == this);
		if (wasCurrent)
		{
			SetCurrentPanel(null);
		}
		
		OnHide();
		
		Slide(GetHidePosition(), time, TweenCompleteHide);
		
		// The startup screen stays when the bar closes over it.
		if (GetPanelType() == PANEL_TYPE.BAR && SceneMain.Instance.CurrentMainPanel != null && SceneMain.Instance.CurrentMainPanel != SceneMain.Instance.TheStartupBehaviour)
		{
			SceneMain.Instance.CurrentMainPanel.Hide(time);
		}
		
		if (wasCurrent && GetPanelType() == PANEL_TYPE.MAIN)
		{
			SceneMain.Instance.ThePuzzle.Show();
		}
	}
	
	private void Slide(Vector3 target, float time, System.Action<AbstractGoTween> onDone)
	{
		if (tweenSlide != null)
		{
			tweenSlide.destroy();
			tweenSlide = null;
		}
		
		Transform trans = GetPanelTransform();
		tweenSlide = Go.to(trans, time < 0f ? DEFAULT_TWEEN_TIME : time, new GoTweenConfig().localPosition(new Vector3(target.x, target.y, trans.localPosition.z), false).setEaseType(GoEaseType.SineOut).onComplete(onDone));
	}
	
	private void TweenCompleteShow(AbstractGoTween tween)
	{
		tweenSlide = null;
	}
	
	private void TweenCompleteHide(AbstractGoTween tween)
	{
		tweenSlide = null;
		if (PanelState == PANEL_STATE.HIDING)
		{
			OnHideFinished();
		}
	}
	
	private NorvitiaPanel GetCurrentPanel()
	{
		switch (GetPanelType())
		{
			case PANEL_TYPE.BAR: return SceneMain.Instance.CurrentBarPanel;
			case PANEL_TYPE.EXTRA_BAR: return SceneMain.Instance.CurrentExtraBarPanel;
			default: return SceneMain.Instance.CurrentMainPanel;
		}
	}
	
	private void SetCurrentPanel(NorvitiaPanel panel)
	{
		switch (GetPanelType())
		{
			case PANEL_TYPE.BAR: SceneMain.Instance.CurrentBarPanel = panel; break;
			case PANEL_TYPE.EXTRA_BAR: SceneMain.Instance.CurrentExtraBarPanel = panel; break;
			default: SceneMain.Instance.CurrentMainPanel = panel; break;
		}
	}
	
	private Vector3 GetShowPosition()
	{
		switch (GetPanelType())
		{
			case PANEL_TYPE.BAR: return SceneMain.POSITION_BAR_PANEL_SHOW;
			case PANEL_TYPE.EXTRA_BAR: return SceneMain.POSITION_EXTRA_BAR_PANEL_SHOW;
			default: return SceneMain.POSITION_MAIN_PANEL_SHOW;
		}
	}
	
	private Vector3 GetHidePosition()
	{
		switch (GetPanelType())
		{
			case PANEL_TYPE.BAR: return SceneMain.POSITION_BAR_PANEL_HIDE;
			case PANEL_TYPE.EXTRA_BAR: return SceneMain.POSITION_EXTRA_BAR_PANEL_HIDE;
			default: return SceneMain.POSITION_MAIN_PANEL_HIDE;
		}
	}
}
