/*
 * Wraps a Java plugin singleton that the static constructor fetches once. Off Android it stays
 * null, and every method returns early; GetFreeDiskSpace returns -1.
 */
using UnityEngine;



public class NorvitiaAndroidPlugins : MonoBehaviour
{
	static private AndroidJavaObject _plugin = null;
	
	
	static NorvitiaAndroidPlugins()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		using( var pluginClass = new AndroidJavaClass( "com.norvitia.android.plugins.photohelper.PhotoHelper" ) )
		{
			_plugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
		}
	}
	
	
	public static void PromptForAlbumPhoto()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		var scale = 2;
		// Passes 1200 when Globals.Is2x is set, otherwise 600.
		_plugin.Call( "promptForPictureFromAlbum", Globals.Is2x ? 600*scale : 300*scale, "custom" );
	}
	
	public static void PromptForCameraPhoto()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;
		
		var scale = 2;
		_plugin.Call( "promptToTakePhoto", Globals.Is2x ? 600*scale : 300*scale, "custom" );
	}
	
	public static long GetFreeDiskSpace()
	{
		if (Application.platform != RuntimePlatform.Android)
			return -1;
		
		return _plugin.Call<long>( "getFreeDiskSpace" );
	}
}
