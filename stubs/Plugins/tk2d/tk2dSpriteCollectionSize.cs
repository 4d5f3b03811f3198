// Stand-in for 2D Toolkit: tk2dSpriteCollectionSize (how many texture pixels make one world unit).
[System.Serializable]
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 1f;
}
