/*
 * Base class for pack tiles. The tk2d UI item's down, release and click events decide whether a
 * touch was a tap, and a tap is passed to the packs behaviour as ClickedPackBase(this). While the
 * tile waits for a preview texture, a spinner rotates. Update asks for a preview load once the
 * tile has data, no texture, no wait in progress and a position the packs behaviour accepts.
 * SetTexturePreview shows the loaded texture, stops the spinner and then calls the
 * OnSetTexturePreview hook for subclasses.
 */
using System;
using UnityEngine;

public abstract class PackBase : NorvitiaMonoBehaviour
{
	public GameObject SpriteBlack;
	public GameObject SpriteBorder;
	public GameObject SpriteFailed;
	public MeshRenderer SpritePreview;
	public tk2dUIItem UiItem;
	public Transform TransformWaiting;

	public enum BASE_TYPE { ITEM, GROUP, FEATURED_GROUP, };
	/// <summary>
	/// Movement limit for a tap; OnClick scales it by the camera ratio before comparing it with
	/// mouse deltas.
	/// </summary>
	public const float MOVE_LENGTH = 20f;
	
	[NonSerialized] public PackDataBase ThePackDataBase;

	private float downTime;
	/// <summary>
	/// Set when OnClick runs, so the release that follows does not raise a second click; each press
	/// clears it.
	/// </summary>
	private bool didClickThisFrame;
	private Vector3 downPosition = Vector3.zero;
	private bool rotateWaiting;
	[NonSerialized] public bool hasSetMaterial;
	
	public abstract BASE_TYPE GetBaseType();
	
	public virtual void OnSetTexturePreview() {}

	/// <summary>
	/// Handlers are added here and removed in OnDisable, so a disabled tile gets no touch events
	/// and re-enabling it does not subscribe twice.
	/// </summary>
	private void OnEnable()
	{
		UiItem.OnDownUIItem += OnDown;
		UiItem.OnReleaseUIItem += OnRelease;
		UiItem.OnClickUIItem += OnClick;

	}

	private void OnDisable()
	{
		UiItem.OnDownUIItem -= OnDown;
		UiItem.OnReleaseUIItem -= OnRelease;
		UiItem.OnClickUIItem -= OnClick;
	}

	public abstract bool GetCheckX();

	public abstract bool GetCheckY();

	private void OnDown(tk2dUIItem theUIItem)
	{
		didClickThisFrame = false;
		downPosition = Globals.GetMousePosition(0);
		downTime = Time.time;
	}

	private void OnRelease(tk2dUIItem theUIItem)
	{
		// A release counts as a click only if no click came since the press and the press lasted
		// under 0.5 seconds.
		if (didClickThisFrame || (Time.time - downTime) >= 0.5f) return;
		OnClick(theUIItem);
	}

	private void OnClick(tk2dUIItem theUIItem)
	{
		var theDelta = Globals.GetMousePosition(0) - downPosition;
		// Ratio of camera pixel height to tk2d screen-extent height; e.g. 1536 / 768 = 2 makes the
		// threshold 40 pixels.
		var theCameraRatio = SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;

		// An axis limits the tap only if the subclass checks it; with X unchecked, any horizontal
		// delta passes and only vertical drags cancel the tap.
		if ( !GetCheckX() || (GetCheckX() && Math.Abs(theDelta.x) < MOVE_LENGTH * theCameraRatio))
		{
			if ( !GetCheckY() || (GetCheckY() && Math.Abs(theDelta.y) < MOVE_LENGTH * theCameraRatio))
			{
				SceneMain.Instance.ThePacksBehaviour.ClickedPackBase(this);
			}
		}
		didClickThisFrame = true;
	}

	private void OnFailedDownloadTexturePreview()
	{
		TransformWaiting.gameObject.SetActive(false);
		SpriteFailed.SetActive(true);
		// The packs behaviour hears of the failure only when this tile's data is the item
		// currently shown.
		if(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == ThePackDataBase)
		{
			SceneMain.Instance.ThePacksBehaviour.OnFailedDownloadTexturePreview();
		}
	}

	/*
	 * items are created but not visible on screen, in this case, do not invoke start waiting for texture
	 * only when the items are visible on screen, start waiting for texture
	 */
	public void StartWaitingForTexture()
	{
		SpriteBlack.gameObject.SetActive(true);
		SpritePreview.gameObject.SetActive(false);
		TransformWaiting.gameObject.SetActive(true);
		rotateWaiting = true;
	}

	public void ResetWaiting()
	{
		rotateWaiting = false;
		TransformWaiting.gameObject.SetActive(false);
		SpriteFailed.SetActive(false);
	}

	public void SetTexturePreview(bool isFeatured)
	{
		// The texture is applied only while the tile is active and the matching texture (featured
		// or preview) exists; otherwise the black sprite stays.
		if(ThePackDataBase != null && SpritePreview.material != null && gameObject.activeInHierarchy)
		{
			if ((!isFeatured && ThePackDataBase.TexturePreview != null) || (isFeatured && ThePackDataBase.TextureFeatured != null))
			{
				SpritePreview.material.mainTexture = (isFeatured) ? ThePackDataBase.TextureFeatured : ThePackDataBase.TexturePreview;
				SpritePreview.transform.localScale = new Vector3(isFeatured ? 60f : 25.6f, 25.6f, 25.6f);
				SpritePreview.gameObject.SetActive(true);
				
				SpriteBlack.gameObject.SetActive(false);
			}
		}
		// The spinner stops whether or not a texture was applied.
		rotateWaiting = false;
		TransformWaiting.gameObject.SetActive(false);
		
		if(SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == ThePackDataBase)
		{
			SceneMain.Instance.ThePacksBehaviour.SetPreviewTexture();
		}
		
		OnSetTexturePreview();
	}

	private void Update()
	{
		if (rotateWaiting && TransformWaiting != null)
		{
			TransformWaiting.Rotate(-Vector3.forward * 360 * Time.deltaTime);
		}

		// Featured tiles request the featured texture instead of the preview.
		bool isFeatured = GetBaseType() == BASE_TYPE.FEATURED_GROUP;

		// This is checked every frame; requests stop once waiting starts or the material has a
		// texture.
		if( !rotateWaiting && 
		    ThePackDataBase != null &&
		    SpritePreview.material.mainTexture == null  &&
		    SceneMain.Instance.ThePacksBehaviour.CheckLoadTexturePosition(trans.position))
		{
			SceneMain.Instance.ThePacksBehaviour.LoadTexturePreview(ThePackDataBase, isFeatured, OnFailedDownloadTexturePreview);
		}
	}
}
