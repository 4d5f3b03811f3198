/*
 * Slides the shared progress panel in from the top hidden position over one second. Hide slides it
 * back out and deactivates it when that tween completes. Show activates the panel before tweening
 * so it is visible during the slide, and both tweens keep the panel's current z depth.
 */
using UnityEngine;

public class PopupProgressBehaviour : NorvitiaMonoBehaviour {
	public tk2dTextMesh LabelMessage;
	public tk2dUIScrollbar Scrollbar;
	
	public void Show() {
		Vector3 showPosition = new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupProgress.localPosition.z);
		trans.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);
		
		SceneMain.Instance.TransformPanelPopupProgress.gameObject.SetActive(true);
		Go.to(SceneMain.Instance.TransformPanelPopupProgress, 1f, new GoTweenConfig()
			.localPosition(showPosition, false)
			.setEaseType(GoEaseType.SineOut)
		);
	}
	
	public void Hide() {
		Vector3 hidePosition = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
		hidePosition.z = SceneMain.Instance.TransformPanelPopupProgress.localPosition.z;
		Go.to(SceneMain.Instance.TransformPanelPopupProgress, 1f, new GoTweenConfig()
			.localPosition(hidePosition, false)
			.setEaseType(GoEaseType.SineOut)
			.onComplete(OnCompleteHide)
		);
	}
	
	void OnCompleteHide(AbstractGoTween tween) {
		SceneMain.Instance.TransformPanelPopupProgress.gameObject.SetActive(false);
	}
}
