/*
 * Downloads one background image, from the asset bundle base URL plus the item's relative file
 * path. If the download fails a popup is shown; on success the texture is passed to the options
 * screen for selection. A null item is ignored.
 */
using UnityEngine;


public class BackgroundDownloadManager : PackDownloadManager
{
    public void DownloadBackground( BackgroundItem background )
    {
        if ( null == background )
            return;

        string url = Globals.GetAssetBundleUrlConst() + background.GetFilePath();

        // Only the failure and texture callbacks are supplied; the texture callback is what
        // applies the result.
        DownloadItem( url, null, false, false, false, false, true, null, OnFailed, null, OnGetTexture );
    }

    public void OnFailed()
    {
        SceneMain.Instance.ThePopupMessageBehaviour.Show( Globals.TextManager.GetText( "background failed" ), "cross", false, false, null, 3f );
    }

    public void OnGetTexture( Texture2D t )
    {
        SceneMain.Instance.TheOptionsBehaviour.SelectLoadedBackground( t );
    }
}
