/*
 * Makes one piece-set choice in the options screen selectable by tap. Start shows the selection
 * highlight when this set matches the saved option and registers the item as current. The tk2d
 * down, release and click events are hooked in OnEnable and unhooked in OnDisable. Together they
 * track each press so that a short release also counts as a click.
 */
using UnityEngine;

public class PieceSetItem : MonoBehaviour {
	public const float MOVE_LENGTH = 10;

	public tk2dSlicedSprite SpriteSelected;
	public tk2dUIItem uiItem;
	
	private float downTime = 0;
	private Vector3 downPosition = Vector3.zero;
	private bool didClickThisFrame = false;
	
	public int PieceSet = -1;
	
	void Start() {
		bool selected = Globals.TheOptions.PieceSet == PieceSet;
		if (selected) {
			SceneMain.Instance.TheOptionsBehaviour.CurrentPieceSetItem = this;
		}
		SpriteSelected.gameObject.SetActive(selected);
	}

	void OnEnable() {
		uiItem.OnDownUIItem += OnDown;
		uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
	}

	void OnDisable() {
		uiItem.OnDownUIItem -= OnDown;
		uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}
	
	void OnDown(tk2dUIItem theUIItem) {
		didClickThisFrame = false;
		downPosition = Globals.GetMousePosition();
		downTime = Time.time;
	}

	void OnRelease(tk2dUIItem theUIItem) {
		// A release within half a second, with no click event before it, is handled as a click.
		if (!didClickThisFrame && Time.time - downTime < 0.5f) {
			OnClick(theUIItem);
		}
	}
	
	void OnClick(tk2dUIItem theUIItem) {
		Vector3 dif = Globals.GetMousePosition() - downPosition;
		// Pixels per camera unit, used to scale MOVE_LENGTH; on a camera with twice as many pixels
		// as units, a 20-pixel drag is still a tap.
		float realScale = SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
		if (Mathf.Abs(dif.x) < MOVE_LENGTH * realScale && Mathf.Abs(dif.y) < MOVE_LENGTH * realScale) {
			// Selection happens only when no list is swiping or the piece-set list itself is the
			// active one.
			if (tk2dUIScrollableArea.ActiveSwipeList == null || tk2dUIScrollableArea.ActiveSwipeList == SceneMain.Instance.TheOptionsBehaviour.ScrollableAreaPieceSet) {
				SceneMain.Instance.TheOptionsBehaviour.SelectedPieceSet(this);
			}
		}
		
		// Set even when the press moved too far, so the release that follows does not run the
		// click again.
		didClickThisFrame = true;
	}
}
