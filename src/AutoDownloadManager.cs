/*
 * Queues downloads either for every child of a pack group, along with the group's own preview, or
 * for a plain list of URLs. It then tracks their progress on a scrollbar inside a sliding top
 * panel. The queue itself, listDownloads, belongs to the base class. Each frame Update runs the
 * base download loop first and then UpdateProgressBar, which compares how many entries are still
 * queued against the count taken right after queuing. When the queue empties, the panel slides
 * away and the stored completion callback runs once.
 */
using UnityEngine;
using System;

public class AutoDownloadManager : PackDownloadManager
{
    public tk2dUIScrollbar Scrollbar;
    
    private PackDataGroup     ThePackDataGroup;
    /// <summary>
    /// Last whole percentage pushed to the scrollbar; it lets the bar be written only when the
    /// value changes.
    /// </summary>
    private int                previousProgress; // 0-100
    private bool            isRunning;
    /// <summary>
    /// Reassigned after queuing to the actual queue length, which is the baseline for the progress
    /// percentage.
    /// </summary>
    private int                numItems; // original number of items
    private Action            onComplete;

    public void DownloadAllItems( PackDataGroup pdg, bool showPopup, Action theOnComplete )
    {
        if ( null == pdg )
            return;

        this.onComplete = theOnComplete;

        this.ThePackDataGroup = pdg;
        this.numItems     = this.ThePackDataGroup.ListChildren.Count;

        // The group's own preview is queued before any child, so it is counted in the total as
        // well.
        DownloadSingleItemPreview( pdg );
        
        for ( int i = 0; i < this.numItems; i++ )
        {
            DownloadSingleItem( this.ThePackDataGroup.ListChildren[ i ] );
            DownloadSingleItemPreview( this.ThePackDataGroup.ListChildren[ i ] );
        }
        // Recounting from listDownloads makes the baseline match what is really queued. With 4
        // children, the group preview plus 8 child requests give 9 if every request was queued.
        this.numItems = this.listDownloads.Count;

        this.isRunning = true;

        // The progress panel is always shown; the showPopup flag only controls the extra text
        // popup below.
        ShowPopup();
        
        if ( showPopup )
            SceneMain.Instance.ThePopupMessageBehaviour.Show( Globals.TextManager.GetText( "MESSAGE DOWNLOADING PACK" ), "progress", true, false, null, 3f );
    }


    public void DownloadSingleItem( PackDataBase pdb )
    {
        string url = pdb.GetDownloadUrl( false, false );
        DownloadItem( url, pdb, false, false, false, true, false, null, null, null, null );
    }

    public void DownloadSingleItemPreview( PackDataBase pdb )
    {
        string url = pdb.GetDownloadUrl( true, false );
        DownloadItem( url, pdb, true, false, false, true, false, null, null, null, null );
    }

    public void DownloadAllUrls( string[] urls, Action theOnComplete )
    {
        if ( null == urls )
            return;

        this.onComplete = theOnComplete;
        // For a one-dimensional array, GetUpperBound(0) + 1 equals its Length.
        this.numItems   = urls.GetUpperBound( 0 ) + 1;

        for ( int i = 0; i < this.numItems; i++ )
        {
            DownloadItem( urls[ i ], null, false, false, false, true, false, null, null, null, null );
        }

        this.numItems = this.listDownloads.Count;
        this.isRunning = true;

        ShowPopup();
    }

    public override void Update()
    {
        base.Update();

        UpdateProgressBar();
    }

    public void ShowPopup()
    {
        // Target is the origin while keeping the panel's current z. The panel is first snapped to
        // the hidden position and then tweened down to this point over one second.
        Vector3 fromPosition = new Vector3( 0, 0, SceneMain.Instance.TransformPanelAutoProgress.localPosition.z );

        SceneMain.Instance.TransformPanelAutoProgress.SetWithCurrentZ( SceneMain.POSITION_TOP_SMALL_PANEL_HIDE );
        SceneMain.Instance.TransformPanelAutoProgress.gameObject.SetActive( true );
        Go.to( SceneMain.Instance.TransformPanelAutoProgress, 1f, new GoTweenConfig().localPosition( fromPosition ).setEaseType( GoEaseType.SineOut ) );
    }

    public void HidePopup()
    {
        Vector3 toPosition      = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
        // Keeping the current z means the hide tween only moves the panel in x and y.
        toPosition.z = SceneMain.Instance.TransformPanelAutoProgress.localPosition.z;

        Go.to( SceneMain.Instance.TransformPanelAutoProgress, 1f, new GoTweenConfig().localPosition( toPosition ).setEaseType( GoEaseType.SineOut ).onComplete( OnCompleteHide ) );
    }

    private void OnCompleteHide( AbstractGoTween tween )
    {
        SceneMain.Instance.TransformPanelAutoProgress.gameObject.SetActive( false );
    }

    private void UpdateProgressBar()
    {
        if ( false == this.isRunning )
            return;

        // Done fraction as a whole percent. With 8 queued and 2 remaining, (8 - 2) / 8 * 100 gives
        // 75, so the scrollbar is set to 0.75.
        int progress = (int)( (float)( this.numItems - this.listDownloads.Count ) / (float)this.numItems * 100 );

        if ( this.previousProgress != progress )
        {
            this.previousProgress = progress;

            this.Scrollbar.Value = (float)this.previousProgress / 100.0f;
        }

        // Clearing isRunning before the callback means completion is handled only once, even if
        // the queue stays empty on later frames.
        if ( this.isRunning && this.listDownloads.Count == 0 )
        {
            this.isRunning = false;

            HidePopup();

            if ( null != this.onComplete )
                this.onComplete();
        }
    }
}
