using UnityEngine;

/// <summary>
/// Keeps its transform at the centre of the screen. Setup places it, once the camera extents are known.
/// </summary>
public class GuiAnchor : MonoBehaviour
{
	private void Awake()
	{
		Globals.ListGuiAnchor.Add(this);
	}
	
	private void OnDestroy()
	{
		Globals.ListGuiAnchor.Remove(this);
	}
	
	public void Setup()
	{
		Rect extents = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
		transform.SetWithCurrentZ(new Vector3((extents.xMin + extents.xMax) / 2f, (extents.yMin + extents.yMax) / 2f, 0f));
	}
}
