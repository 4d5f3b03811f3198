// Stand-in for the Unity engine: Resources (loads EngineHost.ResourcesPath/<path>.<ext>: .txt/.bytes as TextAsset, .png/.jpg as Texture2D; else asks MissingAssetProvider).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// Stand-in only: answers what no file holds (the player makes placeholder art); null when unset.
		public static Func<string, Type, Object> MissingAssetProvider;

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			Object asset = LoadFile(path, type);
			if (asset == null && MissingAssetProvider != null)
			{
				asset = MissingAssetProvider(path, type);
			}
			return asset;
		}

		// Nothing is held beyond what the game references; done at once.
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		// Folder and file names match without regard to case, as in Unity; the file's last extension is its kind.
		private static Object LoadFile(string path, Type type)
		{
			string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			string dir = EngineHost.ResourcesPath;
			if (parts.Length == 0 || !Directory.Exists(dir))
			{
				return null;
			}
			for (int i = 0; i < parts.Length - 1; i++)
			{
				dir = Match(Directory.GetDirectories(dir), parts[i]);
				if (dir == null)
				{
					return null;
				}
			}
			string name = parts[parts.Length - 1];
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			// Files named exactly come before those that match only without regard to case.
			foreach (bool exact in new bool[] { true, false })
			{
				foreach (string file in files)
				{
					string fileName = Path.GetFileNameWithoutExtension(file);
					if (exact ? fileName != name : !string.Equals(fileName, name, StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					Object asset = MakeAsset(file, type);
					if (asset != null)
					{
						asset.name = fileName;
						return asset;
					}
				}
			}
			return null;
		}

		private static Object MakeAsset(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if ((ext == ".txt" || ext == ".bytes") && type.IsAssignableFrom(typeof(TextAsset)))
			{
				return new TextAsset(File.ReadAllBytes(file));
			}
			if ((ext == ".png" || ext == ".jpg" || ext == ".jpeg") && type.IsAssignableFrom(typeof(Texture2D)))
			{
				Texture2D texture = new Texture2D(2, 2);
				if (texture.LoadImage(File.ReadAllBytes(file)))
				{
					return texture;
				}
			}
			return null;
		}

		private static string Match(string[] entries, string name)
		{
			Array.Sort(entries, StringComparer.Ordinal);
			string loose = null;
			foreach (string entry in entries)
			{
				string entryName = Path.GetFileName(entry);
				if (entryName == name)
				{
					return entry;
				}
				if (loose == null && string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase))
				{
					loose = entry;
				}
			}
			return loose;
		}
	}
}
