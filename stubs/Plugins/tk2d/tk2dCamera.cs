// Stand-in for 2D Toolkit: tk2dCamera (sizes its orthographic Camera so one world unit is one native-resolution pixel, scaled by the override).
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionHeight = 768;
	public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[] { new tk2dCameraResolutionOverride() };

	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}

	// Screen pixels per world unit: FitHeight maps the native height onto the screen height.
	private float PixelsPerUnit
	{
		get
		{
			if (resolutionOverride == null || resolutionOverride.Length == 0)
			{
				return 1f;
			}
			tk2dCameraResolutionOverride o = resolutionOverride[0];
			if (o.autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight)
			{
				return ScreenSize.y / nativeResolutionHeight;
			}
			return o.scale > 0f ? o.scale : 1f;
		}
	}

	private Vector2 ScreenSize
	{
		get
		{
			Camera cam = ScreenCamera;
			return cam != null ? new Vector2(cam.pixelWidth, cam.pixelHeight) : new Vector2(Screen.width, Screen.height);
		}
	}

	// The visible area in world units, relative to the camera and centred on it.
	public Rect ScreenExtents
	{
		get
		{
			Vector2 size = ScreenSize / PixelsPerUnit;
			return new Rect(-size.x * 0.5f, -size.y * 0.5f, size.x, size.y);
		}
	}

	public void UpdateCameraMatrix()
	{
		Camera cam = ScreenCamera;
		if (cam != null)
		{
			cam.orthographic = true;
			cam.orthographicSize = ScreenExtents.height * 0.5f;
		}
	}

	private void Awake()
	{
		UpdateCameraMatrix();
	}
}
