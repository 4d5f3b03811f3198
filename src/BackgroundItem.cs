/*
 * Drives one selectable background thumbnail in the options screen. It marks itself as selected
 * when it matches the saved background, and shows a lock sprite on premium items unless the
 * matching option flag is set or a promo code exists. It turns press and release events into a
 * click only when the pointer barely moved, so swipes through the list do not select. It also
 * builds the relative file path that the download and cache checks use.
 */
using UnityEngine;
using System;
using System.Security;
using System.Security.Permissions;
using System.IO;

public class BackgroundItem : MonoBehaviour
{
    /// <summary>
    /// Maximum drag distance, in camera units, that still counts as a tap; OnClick scales it to
    /// screen pixels.
    /// </summary>
    public const float MOVE_LENGTH = 10f;

    public tk2dSlicedSprite         SpriteSelected;
    public tk2dSprite                SpriteLock;
    public tk2dUIItem                uiItem;

    public string                    Background  = string.Empty;
    public bool                        IsDownloadable;
    public bool                        IsPremium;

    private float                    downTime;
    private Vector3               downPosition    = Vector3.zero;
    private bool                   didClickThisFrame;
    private bool                   hasRunInit;

    public void Init()
    {
        this.hasRunInit  = true;
        
        // Every background except this one built-in name is marked downloadable.
        if ( this.Background != "ScBackground-01" )
            this.IsDownloadable = true;
    }

    void Start ()
    {
        // Init may already have been called by the code creating the item; calling it here covers
        // items placed without that call.
        if ( false == this.hasRunInit )
            Init();

        bool isActive = Globals.TheOptions.Background == this.Background;
        
        if ( isActive )
            SceneMain.Instance.TheOptionsBehaviour.CurrentBackgroundItem = this;
        
        this.SpriteSelected.gameObject.SetActive( isActive );

        CheckIsPremium();
    }

    public void CheckIsPremium()
    {
        bool hideLock = false;

        if ( this.IsPremium )
        {
            // Premium items unlock through either the option flag or a promo code; non-premium
            // items never show the lock.
            hideLock = Globals.TheOptions.KulKar || Globals.HasPromoCode();
        }

        else
        {
            hideLock = true;
        }

        this.SpriteLock.gameObject.SetActive( !hideLock );
    }

    void OnEnable()
    {
        this.uiItem.OnDownUIItem    += this.OnDown;
        this.uiItem.OnReleaseUIItem += this.OnRelease;
        this.uiItem.OnClickUIItem    += this.OnClick;

        // The lock state is re-checked whenever the item is enabled, so a purchase made while it
        // was hidden shows on return.
        CheckIsPremium();
    }

    void OnDisable()
    {
        this.uiItem.OnDownUIItem    -= this.OnDown;
        this.uiItem.OnReleaseUIItem -= this.OnRelease;
        this.uiItem.OnClickUIItem    -= this.OnClick;
    }

    private void OnDown( tk2dUIItem theUIItem )
    {
        this.didClickThisFrame  = false;

        this.downPosition        = Globals.GetMousePosition( 0f );
        this.downTime              = Time.time;
    }

    private void OnRelease( tk2dUIItem theUIItem )
    {
        // A release within half a second of the press counts as a click if the click event has not
        // already fired for this press. OnClick then sets the flag, so the selection is not
        // handled twice.
        if ( false == this.didClickThisFrame && Time.time - this.downTime < 0.5f )
            OnClick( theUIItem );
    }

    private void OnClick( tk2dUIItem theUIItem )
    {
        Vector3 delta = Globals.GetMousePosition( 0f ) - this.downPosition;

        // Ratio of screen pixels to camera units. For example, a 1536-pixel-high camera over a
        // 768-unit extent gives 2, so the tap tolerance becomes 20 pixels.
        float   pixelAdapt    = SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
        float   scaledMoveLength = BackgroundItem.MOVE_LENGTH * pixelAdapt;

        if ( Mathf.Abs( delta.x ) < scaledMoveLength && Mathf.Abs( delta.y ) < scaledMoveLength )
        {
            // Selection only happens when no scroll list is swiping, or when the swiping list is
            // the background list itself.
            if ( null == tk2dUIScrollableArea.ActiveSwipeList || tk2dUIScrollableArea.ActiveSwipeList == SceneMain.Instance.TheOptionsBehaviour.ScrollableAreaBackground )
                SceneMain.Instance.TheOptionsBehaviour.SelectedBackground( this );
        }

        this.didClickThisFrame = true;
    }

    public string GetFilePath()
    {
        // Example: Background "ScBackground-02" on a 2x device gives
        // "backgrounds/scbackground-02-2x.jpg".
        return "backgrounds/" + this.Background.ToLower() + ( Globals.Is2x ? "-2x" : string.Empty ) + ".jpg";
    }

    public bool IsFileCached()
    {
        string filePath  = PackDownloadManager.GetCachedPath( this.GetFilePath() );

        // The cache check uses the same relative path as the download, so both must keep the same
        // naming.
        return File.Exists( filePath );
    }
}
