/*
 * Group tile where only vertical movement cancels a tap; it holds header and banner references.
 */
using UnityEngine;

public class PackGroup : PackBase
{
	public tk2dTextMesh LabelHeader;
	public GameObject GoBanner;
	public tk2dTextMesh LabelBanner;
	public tk2dBaseSprite SpriteBanner;
	public GameObject GoSpriteHidden;

	public override BASE_TYPE GetBaseType()
	{
		return BASE_TYPE.GROUP;
	}

	public override bool GetCheckX()
	{
		return false;
	}

	public override bool GetCheckY()
	{
		return true;
	}
}
