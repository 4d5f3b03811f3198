/*
 * Handles in-app purchase flow: it blocks input with a spinning waiting panel, starts a store
 * purchase, and applies a bought pack to options and pack lists. After that it saves, hides banner
 * ads, and, for a new purchase that is not a restore, thanks the user, downloads the pack content
 * and logs analytics. The purchase id is stored at BuyItem time and read again in
 * PurchaseWasSuccessful. FinishThePurchase must be called to clear the in-progress flag before
 * another purchase can start.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyBehaviour : NorvitiaMonoBehaviour
{
    public const string ID_PREMIUM = "premium";

    public GameObject       PanelWaiting;
    public tk2dTextMesh     LabelWaiting;
    public tk2dBaseSprite   SpriteWaiting;
    public Transform        TransformSpriteWaiting;

    /// <summary>
    /// True from BuyItem until FinishThePurchase; while set, further BuyItem calls are ignored.
    /// </summary>
    public bool             attemptingPurchase;
    public bool             RotatingWaiting;

    /// <summary>
    /// Id of the purchase in progress; PurchaseWasSuccessful uses it to find the bought pack group.
    /// </summary>
    public string           purchasingId = string.Empty;

    public void StartWaiting( string message )
    {
        this.LabelWaiting.text = message;
        // maxChars is set to the text length so the mesh can show the whole message.
        this.LabelWaiting.maxChars = this.LabelWaiting.text.Length;
        this.LabelWaiting.Commit();
        
        this.TransformSpriteWaiting.localRotation = Quaternion.identity;

        this.RotatingWaiting = true;
        this.PanelWaiting.SetActive( true );
    }

    public void StopWaiting()
    {
        this.PanelWaiting.SetActive( false );
        this.RotatingWaiting = false;
    }

    public void BuyItem( string id )
    {
        // With no network, a message box is shown and nothing else happens, so attemptingPurchase
        // stays false.
        if ( Application.internetReachability == NetworkReachability.NotReachable )
        {
            SceneMain.Instance.TheMessageBoxBehaviour.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText( "internet unavailable" ), Globals.TextManager.GetText( "OK" ), string.Empty, string.Empty, null, false );
            return;
        }

        if ( false == this.attemptingPurchase )
        {
            Globals.Log( "Attempting purchase." );

            this.attemptingPurchase = true;

            this.purchasingId = id;

            StartWaiting( Globals.TextManager.GetText( "please wait" ) );

            // The store result arrives later through PurchaseWasSuccessful and FinishThePurchase.
            NorvitiaIapSystem.Instance.BuyItem( id );
        }
    }

    public void PurchasedPack( PackDataGroup pdg )
    {
        if ( null != pdg )
        {           
            // Only the pack with id "premium" sets KulKar, the flag BackgroundItem checks to
            // unlock premium backgrounds.
            if ( pdg.ID == ID_PREMIUM )
            {
                Globals.TheOptions.KulKar  = true;
            }
                
            Globals.TheOptions.KulFyr                         = true;
            // BoughtPacks is a "|"-terminated list; buying "a" and then "b" gives "a|b|".
            Globals.TheOptions.BoughtPacks                 += pdg.ID + "|";

            pdg.IsBought        = true;
            pdg.IsNew            = true;
            pdg.IsShown            = true;
            pdg.MarkGroup        = string.Empty;
            SceneMain.Instance.ThePacksBehaviour.UpdateAvailablePacks();

            // A bought pack is taken out of the featured and recommended lists and its promo
            // textures are released. If nothing is left to recommend, the finished menu's
            // recommended item is cleared.
            SceneMain.Instance.ThePacksBehaviour.ListFeaturedPackData.Remove( pdg );
            SceneMain.Instance.ThePacksBehaviour.ListRecommendedPackData.Remove( pdg );
            pdg.TextureFeatured = null;
            pdg.TextureRecommended = null;

            if ( SceneMain.Instance.ThePacksBehaviour.ListRecommendedPackData.Count == 0 )
                SceneMain.Instance.TheFinishedMenuBehaviour.CurrentItemRecommended = null;
        }

        // This block runs even when pdg is null, so an unknown id still resets the rating prompt,
        // saves and hides the banner.
        NorvitiaNetwork.Instance.SetAdCheckUsage( 0 );
        
        Globals.TheOptions.RateShow        = false;
        Globals.TheOptions.RateAskCount    = 0;
        Globals.TheOptions.DidRate        = true;
        Globals.TheSavegame.Save( false );
        PlayerPrefs.Save();

        Globals.TheAdSystem.HideBannerAd();
    }

    public void PurchaseWasSuccessful( bool restoring )
    {
        // The result may be null if the id matches no pack group; PurchasedPack and the download
        // step both allow for that.
        PackDataGroup pdg = SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList( this.purchasingId );

        this.PurchasedPack( pdg );
        
        if ( false == restoring )
        {
            SceneMain.Instance.TheMessageBoxBehaviour.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK,
                                Globals.TextManager.GetText( "thanks for your purchase" )
                                , Globals.TextManager.GetText( "ok" )
                                , string.Empty
                                , string.Empty
                                , this.MessageBoxPurchasedReply
                                , false );

            SceneMain.Instance.PlaySoundClip( SceneMain.Instance.TheSoundCore.SoundStar, false );

            if ( null != pdg )
            {
                SceneMain.Instance.TheAutoDownloadManager.DownloadAllItems( pdg, true, OnCompletedDownloadPuzzles );
            }

            // Empty entries are dropped, so the trailing "|" adds nothing. Three ids give an upper
            // bound of 2 and a number of 3; four or more match none, and no "Bought Pack" event is
            // logged.
            string[] purchases = Globals.TheOptions.BoughtPacks.Split( new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries );
            int purchaseNumber = -1;
            if ( purchases.GetUpperBound( 0 ) == 0 )
                purchaseNumber = 1;
            if ( purchases.GetUpperBound( 0 ) == 1 )
                purchaseNumber = 2;
            if ( purchases.GetUpperBound( 0 ) == 2 )
                purchaseNumber = 3;

            if ( purchaseNumber != -1 )
            {
                SceneMain.Instance.UnityAnalyticsLogEventWithParameters( "Bought Pack #" + purchaseNumber.ToString( ), new Dictionary<string, object>{
                    { "Pack",    this.purchasingId }
                });
            }

            // Days are a difference of two date integers from Globals.
            SceneMain.Instance.UnityAnalyticsLogEventWithParameters( "Purchase After Days", new Dictionary<string, object>{
                { "Days",    Globals.GetTodaysDateAsInt( ) - Globals.TheOptions.InstallDate }
            });
        }
    }

    private void OnCompletedDownloadPuzzles()
    {
        // Runs after the pack content has been downloaded, to free assets and memory.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void FinishThePurchase()
    {
        // Closes the waiting panel and allows a new BuyItem.
        StopWaiting();
        this.attemptingPurchase = false;
    }

    public void MessageBoxPurchasedReply( MessageBoxBehaviour.MSGBOX_RESULT result )
    {
        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
        SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
        // ButtonPuzzles is called once, and called again if the packs panel is still not active
        // afterwards.
        SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles( );

        if ( !SceneMain.Instance.ThePacksBehaviour.IsActive )
        {
            SceneMain.Instance.TheGameMenuBehaviour.ButtonPuzzles( );
        }
        
        // The store system is told the box was closed with CONFIRM, whatever result this handler
        // received.
        NorvitiaIapSystem.Instance.ClosedMessageBox( MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM );
    }

    void Update()
    {
        if ( this.RotatingWaiting && null != this.TransformSpriteWaiting )
        {
            // Spins the waiting sprite clockwise at one turn per second while waiting.
            this.TransformSpriteWaiting.Rotate( -Vector3.forward * 360 * Time.deltaTime );
        }
    }
}
