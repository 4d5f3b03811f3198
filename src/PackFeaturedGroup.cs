/*
 * Featured-group tile whose taps are cancelled by movement on either axis; once its preview is
 * set, it fills the header and price labels and their shadows.
 */
using UnityEngine;

public class PackFeaturedGroup : PackBase
{
	public tk2dTextMesh LabelHeader, LabelHeaderShadow;
	public tk2dTextMesh LabelPrice, LabelPriceShadow;

	public override BASE_TYPE GetBaseType()
	{
		return BASE_TYPE.FEATURED_GROUP;
	}

	public override bool GetCheckX()
	{
		return true;
	}

	public override bool GetCheckY()
	{
		return true;
	}

	public override void OnSetTexturePreview()
	{
		LabelHeader.text = ((PackDataGroup)ThePackDataBase).FeatureHeader;
		// maxChars is sized to the text so the tk2d mesh can hold every character, and Commit
		// rebuilds it.
		LabelHeader.maxChars = LabelHeader.text.Length;
		LabelHeader.Commit();

		LabelHeaderShadow.text = LabelHeader.text;
		LabelHeaderShadow.maxChars = LabelHeaderShadow.text.Length;
		LabelHeaderShadow.Commit();

		// The price label is empty when the group hides its price.
		LabelPrice.text = (((PackDataGroup)ThePackDataBase).ShowPrice) ? ((PackDataGroup)ThePackDataBase).Price : string.Empty;
		LabelPrice.maxChars = LabelPrice.text.Length;
		LabelPrice.Commit();

		LabelPriceShadow.text = LabelPrice.text;
		LabelPriceShadow.maxChars = LabelPriceShadow.text.Length;
		LabelPriceShadow.Commit();
		
		LabelHeader.gameObject.SetActive(true);
		LabelPrice.gameObject.SetActive(true);
	}
}
