/*
 * Handles picking a photo for a custom puzzle and exporting the finished puzzle image. The select
 * methods ask NorvitiaAndroidPlugins for a camera or album photo, some first freeing unused assets
 * and collecting garbage. CropImage takes the chosen file path, scales and centre-crops it to a
 * square, saves it as JPEG and hands the texture to the packs behaviour. SharePuzzle and
 * SavePuzzle both build puzzle.jpg in persistent data from the finished menu's file or, failing
 * that, through PreviewTextureSave, then share it or add it to the gallery.
 */
using UnityEngine;
using System;
using System.IO;

public class NorvitiaImagePicker : MonoBehaviour 
{
	public void Setup()
	{
	}

	// Starts the process of taking a photo
	public void SelectImageCamera()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();

		NorvitiaAndroidPlugins.PromptForCameraPhoto();
	}

	public void SelectImageCameraAndroid()
	{
		NorvitiaAndroidPlugins.PromptForCameraPhoto();
	}

	public void SelectImageAlbum()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();

		SelectImageAlbumAndroid();
	}

	public void SelectImageAlbumAndroid()
	{
        NorvitiaAndroidPlugins.PromptForAlbumPhoto();
	}

	public void SelectImageAlbumPc()
	{
	}

	public void CropImage(string filename)
	{
		// Empty input and the "\a" value are skipped; any other string is read as a file path.
		if(!string.IsNullOrEmpty(filename) && filename.CompareTo("\a") != 0)
		{
			Globals.Log("Selected Image: '" + filename + "'");
			Resources.UnloadUnusedAssets();
			GC.Collect();
			
			// Retrieve image and crop the texture	
			byte[] textureBytes = File.ReadAllBytes(filename); 
			Texture2D uncroppedTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
			uncroppedTexture.LoadImage(textureBytes);
			
			uncroppedTexture.name = "custom_album";
			
			// Scale it
			int size = Globals.Is2x ? 1200 : 600;
			bool landscape = uncroppedTexture.width > uncroppedTexture.height;
			// The shorter side is scaled to size and the other keeps the aspect ratio, e.g. size
			// 600 turns 1600x1200 into 800x600 and 900x1200 into 600x800.
			int w = landscape ? (int)((float)size / (float)uncroppedTexture.height * (float)uncroppedTexture.width) : size;
			int h = landscape ? size : (int)((float)size / (float)uncroppedTexture.width * (float)uncroppedTexture.height);
			Texture2D uncroppedTextureScaled = ScaleTexture(uncroppedTexture, w, h);
			
			// Crop it, center x/y
			Color[] cropPixels = uncroppedTextureScaled.GetPixels(((uncroppedTextureScaled.width - size) / 2), ((uncroppedTextureScaled.height - size) / 2), size, size);
			
			// Store it as texture
			Texture2D texture = new Texture2D(size, size, TextureFormat.RGB24, false);
			texture.SetPixels(cropPixels);
			texture.Apply();
            uncroppedTexture = null;
            uncroppedTextureScaled = null;
			
			// Save album texture to file
			string path = Application.persistentDataPath + "/puzzles/custom.bin";
			// The puzzles folder is created if missing, and the quality 100 JPEG overwrites any
			// earlier custom image.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, texture.EncodeToJPG(100));
			
			// Update menu too
			SceneMain.Instance.ThePacksBehaviour.SelectedCustomTexture(texture);
		}
	}

	private Texture2D ScaleTexture( Texture2D source, int targetWidth, int targetHeight )
	{
		Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
		// Read only for an array of targetWidth*targetHeight entries, which the loop fills row by
		// row.
		Color[] rpixels = result.GetPixels();
		// The source width cancels out, so incX is 1/targetWidth and sample coordinates run from 0
		// toward 1.
		float incX = (float)(1.0 / (float)source.width) * ((float)source.width / (float)targetWidth);
		float incY = (float)(1.0 / (float)source.height) * ((float)source.height / (float)targetHeight);
		for(int i = 0; i < rpixels.Length; i++) 
		{
			// Pixel i sits at column i % targetWidth and row i / targetWidth, e.g. width 800 and i
			// 801 sample bilinearly at (1/800, 1/targetHeight).
			rpixels[i] = source.GetPixelBilinear(incX * ((float)i % targetWidth), incY * Mathf.Floor(i / targetWidth));
		}
		result.SetPixels(rpixels);
		result.Apply();
		return result;
	}

	public void PreviewTextureSave(string path)
	{
		if(SceneMain.Instance.ThePuzzle.MaterialPuzzlePreview.mainTexture != null && !string.IsNullOrEmpty(path))
		{
			// The main texture must be a Texture2D, since the as-cast gives null for any other
			// texture type.
			Texture2D theTexture = SceneMain.Instance.ThePuzzle.MaterialPuzzlePreview.mainTexture as Texture2D;
			byte[] jpgBytes = theTexture.EncodeToJPG(90);
			
			if(jpgBytes != null)
			{
				string dir = Path.GetDirectoryName(path);
				if(Directory.Exists(dir) == false)
					Directory.CreateDirectory(dir);
				
				File.WriteAllBytes(path, jpgBytes);
			}
			
			jpgBytes = null;
			theTexture = null;
		}
	}

	public void SharePuzzle()
	{
		// Save and cleanup, just in case a builtin crash will occur
		Globals.TheSavegame.Save(false);
		PlayerPrefs.Save();
		
		Resources.UnloadUnusedAssets();
		GC.Collect();
		
		// Select image path
		string puzzleFile = SceneMain.Instance.TheFinishedMenuBehaviour.sharePuzzleFile;
		string imgPath = Application.persistentDataPath + "/puzzle.jpg";
		
		// The preview texture is used when sharePuzzleFile is empty or names no existing file;
		// otherwise that file is copied over puzzle.jpg.
		if(string.IsNullOrEmpty(puzzleFile) || ((!string.IsNullOrEmpty(puzzleFile) && File.Exists(puzzleFile) == false)))
		{
			PreviewTextureSave(imgPath);
		}
		else
		{
			File.Copy(puzzleFile, imgPath, true);
		}
		
		// Selected image exists? (sanity check if the above texture loading failed)
		if(File.Exists(imgPath))
		{
			string mes = Globals.TextManager.GetText("SHARE MESSAGE") + " http://share.example/puzzle #jigsawepic ";
			
			Prime31.EtceteraAndroid.shareWithNativeShareIntent(mes, 
			                                                   "Jigsaw Puzzles Epic", 
			                                                   Globals.TextManager.GetText("Share"), 
			                                                   imgPath);
		}
	}
	
	public void SavePuzzle()
	{
		// Save and cleanup, just in case a builtin crash will occur
		Globals.TheSavegame.Save(false);
		PlayerPrefs.Save();
		
		Resources.UnloadUnusedAssets();
		GC.Collect();
		
		string puzzleFile = SceneMain.Instance.TheFinishedMenuBehaviour.sharePuzzleFile;
		string imgPath = Application.persistentDataPath + "/puzzle.jpg";
		
		if(string.IsNullOrEmpty(puzzleFile) || ((!string.IsNullOrEmpty(puzzleFile) && File.Exists(puzzleFile) == false)))
		{
			PreviewTextureSave(imgPath);
		}
		else
		{
			File.Copy(puzzleFile, imgPath, true);
		}

		// A puzzle.jpg left from an earlier call also passes this check when nothing new was
		// written.
		if(File.Exists(imgPath))
		{
			// The same puzzle.jpg goes to the gallery, confirmed by a message box with no close
			// callback.
			Prime31.EtceteraAndroid.saveImageToGallery(imgPath, "Puzzle");
			
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
			                                               Globals.TextManager.GetText("SAVED PHOTO"),
			                                               Globals.TextManager.GetText("OK"),
			                                               string.Empty, string.Empty, null, false);
		}
	}
}
