// Stand-in for 2D Toolkit: tk2dCameraResolutionOverride (how a tk2dCamera scales the native resolution onto the screen).
[System.Serializable]
public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode
	{
		None,
		FitHeight
	}

	public AutoScaleMode autoScaleMode = AutoScaleMode.None;
	// Screen pixels per world unit when autoScaleMode is None.
	public float scale = 1f;
}
