// Stand-in for 2D Toolkit: tk2dBaseSprite (a sprite of a collection with colour and scale; its mesh's bounds give its local size).
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft,
		LowerCenter,
		LowerRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		UpperLeft,
		UpperCenter,
		UpperRight
	}

	[SerializeField] private tk2dSpriteCollectionData collection;
	[SerializeField] private int _spriteId;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set
		{
			collection = value;
			Build();
		}
	}

	public int spriteId
	{
		get { return _spriteId; }
		set
		{
			_spriteId = value;
			Build();
		}
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			Build();
		}
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length)
			{
				return null;
			}
			return collection.spriteDefinitions[_spriteId];
		}
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return CurrentSprite;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		_spriteId = newSpriteId;
		Build();
	}

	public bool SetSprite(string spriteName)
	{
		int id = collection != null ? collection.GetSpriteIdByName(spriteName) : -1;
		if (id < 0)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		spriteId = id;
		return true;
	}

	// Local-space bounds of what the sprite shows (scale included); zero size when it shows nothing.
	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		if (def == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Bounds b = def.GetBounds();
		return new Bounds(Vector3.Scale(b.center, _scale), Vector3.Scale(b.size, _scale));
	}

	// Rebuilds the mesh (a quad over GetBounds) that renderer-bounds code reads through the MeshFilter.
	public void Build()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		Bounds b = GetBounds();
		if (b.size == Vector3.zero)
		{
			filter.sharedMesh = null;
			return;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { new Vector3(b.min.x, b.min.y, 0f), new Vector3(b.max.x, b.min.y, 0f), new Vector3(b.min.x, b.max.y, 0f), new Vector3(b.max.x, b.max.y, 0f) };
		filter.sharedMesh = mesh;
	}

	protected virtual void Awake()
	{
		Build();
	}
}
