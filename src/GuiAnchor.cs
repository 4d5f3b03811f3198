using UnityEngine;

/// <summary>
/// Keeps its transform at an edge, a corner or the centre of the screen. Setup places it, once the
/// camera extents are known; the local position is taken from the screen centre.
/// </summary>
public class GuiAnchor : MonoBehaviour
{
	public enum ANCHOR_TYPE
	{
		CENTER,
		TOP,
		BOTTOM,
		LEFT,
		RIGHT,
		TOP_LEFT,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT,
	}
	
	public ANCHOR_TYPE Anchor = ANCHOR_TYPE.CENTER;
	public Vector2 Offset;
	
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
		float x = (extents.xMin + extents.xMax) / 2f;
		float y = (extents.yMin + extents.yMax) / 2f;
		
		if (Anchor == ANCHOR_TYPE.LEFT || Anchor == ANCHOR_TYPE.TOP_LEFT || Anchor == ANCHOR_TYPE.BOTTOM_LEFT)
		{
			x = extents.xMin;
		}
		else if (Anchor == ANCHOR_TYPE.RIGHT || Anchor == ANCHOR_TYPE.TOP_RIGHT || Anchor == ANCHOR_TYPE.BOTTOM_RIGHT)
		{
			x = extents.xMax;
		}
		
		if (Anchor == ANCHOR_TYPE.TOP || Anchor == ANCHOR_TYPE.TOP_LEFT || Anchor == ANCHOR_TYPE.TOP_RIGHT)
		{
			y = extents.yMax;
		}
		else if (Anchor == ANCHOR_TYPE.BOTTOM || Anchor == ANCHOR_TYPE.BOTTOM_LEFT || Anchor == ANCHOR_TYPE.BOTTOM_RIGHT)
		{
			y = extents.yMin;
		}
		
		transform.SetWithCurrentZ(new Vector3(x + Offset.x, y + Offset.y, 0f));
	}
}
