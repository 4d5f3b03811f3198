// Stand-in for 2D Toolkit: tk2dSpriteDefinition (one sprite of a collection: its corners, texture coordinates and bounds).
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	// Corners in local units: 0 lower left, 1 lower right, 2 upper left, 3 upper right.
	public Vector3[] positions;
	// Texture coordinates of the same corners (0,0 is the texture's lower left).
	public Vector2[] uvs;
	// [0] centre, [1] size, in local units.
	public Vector3[] boundsData;
	// World units per texture pixel.
	public Vector2 texelSize = Vector2.one;

	public Bounds GetBounds()
	{
		return new Bounds(boundsData[0], boundsData[1]);
	}
}
