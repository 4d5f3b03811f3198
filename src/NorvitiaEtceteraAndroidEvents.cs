using UnityEngine;

/// <summary>
/// Answers from the Android photo album.
/// </summary>
public class NorvitiaEtceteraAndroidEvents : MonoBehaviour
{
	/// <summary>
	/// Hands the chosen file to the image picker; "\a" means the album was cancelled.
	/// </summary>
	public static void albumChooserSucceededEvent(string path)
	{
		Globals.Log("Album chooser succeeded: " + path);
		SceneMain.Instance.TheNorvitiaImagePicker.CropImage(path);
	}
}
