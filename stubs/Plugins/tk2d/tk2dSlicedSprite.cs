// Stand-in for 2D Toolkit: tk2dSlicedSprite (a nine-sliced sprite stretched to dimensions in pixels, centred on its origin).
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] private Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set
		{
			_dimensions = value;
			Build();
		}
	}

	public override Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		Vector2 texel = def != null ? def.texelSize : Vector2.one;
		return new Bounds(Vector3.zero, Vector3.Scale(new Vector3(_dimensions.x * texel.x, _dimensions.y * texel.y, 0f), scale));
	}
}
