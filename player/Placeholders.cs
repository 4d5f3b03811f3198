// Blank placeholder art and sound. The game's art and sound are not in the repository: the player
// makes a blank stand-in when the game asks Resources for art that the game ships built in (piece
// shadows for the pack list, piece sets and their atlases), and for the scene's own sprites.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Placeholders
{
	// The sprite names that the code asks the scene's main collection for.
	static readonly string[] MainSprites = new[] { "star-list-on", "star-list-off", "cross", "check", "progress" }
		.Concat(new[] { "default" }.Concat(Enum.GetValues(typeof(Globals.GAME_LANGUAGE_TYPE)).Cast<Globals.GAME_LANGUAGE_TYPE>()
			.Select(l => { Globals.GAME_LANGUAGE_TYPE kept = Globals.GameLanguage; Globals.GameLanguage = l; string s = Globals.GetLanguageString(); Globals.GameLanguage = kept; return s; }))
			.Select(l => "flag-" + l))
		.Concat(Enumerable.Range(0, 8).Select(i => "puzzle-stars-" + (i >> 2) + ((i >> 1) & 1) + (i & 1)))
		.ToArray();

	static tk2dSpriteCollectionData main;

	public static void Install()
	{
		Resources.MissingAssetProvider = Make;
	}

	static UnityEngine.Object Make(string path, Type type)
	{
		if (path.StartsWith("shadows/") && type == typeof(TextAsset))
		{
			return TextAsset(new Texture2D(64, 64).EncodeToPNG());
		}
		return null;
	}

	static TextAsset TextAsset(byte[] bytes)
	{
		return new TextAsset(bytes);
	}

	public static tk2dSpriteCollectionData Main()
	{
		if (main == null)
		{
			main = Collection("SpriteCollectionMain", 32, 32, MainSprites);
		}
		return main;
	}

	// A collection of blank sprites of the given size, one a name.
	public static tk2dSpriteCollectionData Collection(string name, int width, int height, params string[] names)
	{
		Texture2D texture = new Texture2D(width * names.Length, height);
		texture.name = name;
		Rect[] regions = names.Select((n, i) => new Rect(i * width, 0, width, height)).ToArray();
		Vector2[] anchors = names.Select(n => new Vector2(width / 2f, height / 2f)).ToArray();
		tk2dSpriteCollectionData data = tk2dSpriteCollectionData.CreateFromTexture(texture, null, names, regions, anchors);
		data.name = name;
		UnityEngine.Object.DontDestroyOnLoad(data.gameObject);
		return data;
	}

	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, seconds);
	}
}
