// Stand-in for 2D Toolkit: tk2dSpriteFromTexture (makes a one-sprite collection from a texture and shows it on this object's sprite).
using UnityEngine;

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	[SerializeField] private tk2dSpriteCollectionData generated;

	public void Create(tk2dSpriteCollectionSize size, Texture texture, tk2dBaseSprite.Anchor anchor)
	{
		if (generated != null)
		{
			Destroy(generated.gameObject);
			generated = null;
		}
		spriteCollectionSize = size;
		this.anchor = anchor;
		if (texture == null)
		{
			return;
		}
		float w = texture.width;
		float h = texture.height;
		int column = (int)anchor % 3;
		int row = (int)anchor / 3;
		Vector2 pivot = new Vector2(w * 0.5f * column, h - h * 0.5f * row);
		generated = tk2dSpriteCollectionData.CreateFromTexture(texture, size, new string[] { "Unnamed" }, new Rect[] { new Rect(0f, 0f, w, h) }, new Vector2[] { pivot });
		generated.transform.parent = transform;
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite == null)
		{
			sprite = gameObject.AddComponent<tk2dSprite>();
		}
		sprite.SetSprite(generated, 0);
	}
}
