using UnityEngine;

/// <summary>
/// Answers from the Android photo album.
/// </summary>
public class NorvitiaEtceteraAndroidEvents : MonoBehaviour
{
	/// <summary>
	/// Hands the chosen file to the image picker; "\a" means the album was cancelled. An answer
	/// that comes before the main scene is kept for SceneMain to replay when it starts.
	/// </summary>
	public static void albumChooserSucceededEvent(string path)
	{
		Globals.Log("Album chooser succeeded: " + path);
		if (SceneMain.Instance == null)
		{
			Globals.GotCrashedCustomPhoto = path;
			return;
		}
		SceneMain.Instance.TheNorvitiaImagePicker.CropImage(path);
	}
}
