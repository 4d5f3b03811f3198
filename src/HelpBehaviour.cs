using UnityEngine;

/// <summary>
/// Help panel opened from the options. The back button returns to the options screen.
/// </summary>
public class HelpBehaviour : NorvitiaPanel
{
	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainHelp;
	}
	
	public override NorvitiaPanel.PANEL_TYPE GetPanelType()
	{
		return NorvitiaPanel.PANEL_TYPE.MAIN;
	}
	
	/// <summary>
	/// Shows the back bar instead of the game bar and routes its back button to ButtonBack.
	/// </summary>
	public override void OnShow()
	{
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(true);
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);
		SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;
	}
	
	public void ButtonBack()
	{
		SceneMain.Instance.TheOptionsBehaviour.Activate(-1f);
	}
}
