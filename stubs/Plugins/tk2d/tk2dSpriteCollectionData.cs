// Stand-in for 2D Toolkit: tk2dSpriteCollectionData (a texture atlas with named sprite definitions; CreateFromTexture builds one at run time).
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string spriteCollectionName;
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Texture[] textures = new Texture[0];
	public Material[] materialInsts = new Material[0];

	// The collection for the current platform; this stand-in keeps one per platform, so itself.
	public tk2dSpriteCollectionData inst
	{
		get { return this; }
	}

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}

	public tk2dSpriteDefinition GetSpriteDefinition(string name)
	{
		int id = GetSpriteIdByName(name);
		return id >= 0 ? spriteDefinitions[id] : null;
	}

	// Regions are pixel rectangles measured from the texture's top left (y down); each anchor is the pixel,
	// from its region's top left, that becomes the sprite's local origin.
	public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
	{
		GameObject go = new GameObject("SpriteCollection");
		tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
		data.spriteCollectionName = texture.name;
		Material material = new Material(Shader.Find("tk2d/BlendVertexColor"));
		material.mainTexture = texture;
		material.name = texture.name;
		data.textures = new Texture[] { texture };
		data.materialInsts = new Material[] { material };
		float unit = 1f / (size != null && size.pixelsPerMeter > 0f ? size.pixelsPerMeter : 1f);
		float tw = texture.width;
		float th = texture.height;
		data.spriteDefinitions = new tk2dSpriteDefinition[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			Rect r = regions[i];
			Vector2 a = anchors[i];
			float left = -a.x * unit;
			float right = (r.width - a.x) * unit;
			float top = a.y * unit;
			float bottom = (a.y - r.height) * unit;
			float u0 = r.x / tw;
			float u1 = (r.x + r.width) / tw;
			float v1 = 1f - r.y / th;
			float v0 = 1f - (r.y + r.height) / th;
			tk2dSpriteDefinition def = new tk2dSpriteDefinition();
			def.name = names[i];
			def.positions = new Vector3[] { new Vector3(left, bottom, 0f), new Vector3(right, bottom, 0f), new Vector3(left, top, 0f), new Vector3(right, top, 0f) };
			def.uvs = new Vector2[] { new Vector2(u0, v0), new Vector2(u1, v0), new Vector2(u0, v1), new Vector2(u1, v1) };
			def.boundsData = new Vector3[] { new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, 0f), new Vector3(right - left, top - bottom, 0f) };
			def.texelSize = new Vector2(unit, unit);
			data.spriteDefinitions[i] = def;
		}
		return data;
	}
}
