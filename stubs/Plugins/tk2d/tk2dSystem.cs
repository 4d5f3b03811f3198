// Stand-in for 2D Toolkit: tk2dSystem (the name of the current resource platform, e.g. "1x" or "2x").
public class tk2dSystem
{
	public static string CurrentPlatform = string.Empty;
}
