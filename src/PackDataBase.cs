/*
 * Abstract base for puzzle pack entries. It holds an ID, header text, textures, linked PackBase
 * views and a Parent link, and each subclass builds its own download URL.
 */
using UnityEngine;

public abstract class PackDataBase {
	public string ID = string.Empty;
	
	public string FeatureHeader = string.Empty;
	
	public Texture2D TextureMain = null;
	public Texture2D TexturePreview = null;

	public Texture2D TextureFeatured = null;
	public Texture2D TextureRecommended = null;
	
	public PackBase ThePackBase = null;
	public PackBase ThePackBaseFeatured = null;
	
	public PackDataBase Parent = null;
	
	public abstract string GetDownloadUrl(bool isPreview, bool isFeatured);
	
	protected PackDataBase() {
	}
}
