// Blank placeholder art and sound. The game's art and sound are not in the repository: the player
// makes a blank stand-in when the game asks Resources for art that the game ships built in (piece
// shadows for the pack list, piece sets and their atlases), and for the scene's own sprites.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Placeholders
{
	// The sprite names that the code asks the scene's main collection for.
	static readonly string[] MainSprites = new[] { "blank", "star", "star-list-on", "star-list-off", "cross", "check", "progress" }
		.Concat(new[] { "default" }.Concat(Enum.GetValues(typeof(Globals.GAME_LANGUAGE_TYPE)).Cast<Globals.GAME_LANGUAGE_TYPE>()
			.Select(l => { Globals.GAME_LANGUAGE_TYPE kept = Globals.GameLanguage; Globals.GameLanguage = l; string s = Globals.GetLanguageString(); Globals.GameLanguage = kept; return s; }))
			.Select(l => "flag-" + l))
		.Concat(Enumerable.Range(0, 8).Select(i => "puzzle-stars-" + (i >> 2) + ((i >> 1) & 1) + (i & 1)))
		.ToArray();

	static tk2dSpriteCollectionData main;

	const int ATLAS = 1024;
	static readonly string[] PieceSets = { "Standard", "Spike", "Rectangle" };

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
		Match set = Regex.Match(path, @"^sets/(\w+)/(\d+)x\2/ScSet\1\2x\2-(Pieces|PiecesShadow|Parts) Data/ScSet\1\2x\2-\3$");
		Match atlas = Regex.Match(path, @"^setsatlases/ScSet(\w+?)(\d+)x\2-Parts-([12])x\.png$");
		Match found = set.Success ? set : atlas;
		if (!found.Success || !PieceSets.Contains(found.Groups[1].Value) || !PacksBehaviour.PUZZLE_SIZE.Contains(int.Parse(found.Groups[2].Value)))
		{
			return null;
		}
		int size = int.Parse(found.Groups[2].Value);
		// A piece's cell in board units; 2x art has two pixels a unit.
		int cell = 600 / size;
		int scale = atlas.Success ? int.Parse(atlas.Groups[3].Value) : (Globals.Is2x ? 2 : 1);
		int pixels = cell * scale;
		if (atlas.Success)
		{
			return TextAsset(PartsAtlas(pixels, scale).EncodeToPNG());
		}
		if (set.Groups[3].Value == "Parts")
		{
			// Rectangular pieces: every part is the whole cell; the masks let the picture through
			// and the overlays are clear.
			string[] names = new[] { "overlay", "mask", "shadow" }.SelectMany(k => new[] { "frame" }
				.Concat(new[] { "left", "top", "right", "bottom" }.SelectMany(side => new[] { side + "-wall", side + "-hole", side + "-arm" }))
				.Select(part => k + "-" + part)).ToArray();
			return Collection(path, PartsAtlas(pixels, scale), scale, names, names.Select(n => new Rect(n.StartsWith("mask") ? 0 : pixels + 1, 1, pixels - 1, pixels - 1)).ToArray());
		}
		return Collection(path, new Texture2D(ATLAS * scale, ATLAS * scale), scale, Enumerable.Range(0, size * size).Select(i => i.ToString()).ToArray(),
			Enumerable.Range(0, size * size).Select(i => new Rect(i % size * pixels, 1 + i / size * pixels, pixels - 1, pixels - 1)).ToArray());
	}

	static Texture2D PartsAtlas(int cell, int scale)
	{
		int side = ATLAS * scale;
		Texture2D texture = new Texture2D(side, side);
		Color32[] pixels = new Color32[side * side];
		Color32 open = new Color32(255, 0, 255, 255);
		for (int y = side - cell; y < side; y++)
		{
			for (int x = 0; x < cell; x++)
			{
				pixels[x + y * side] = open;
			}
		}
		texture.SetPixels32(pixels);
		return texture;
	}

	// Sprites anchored at their top left, as the piece sets place them.
	static tk2dSpriteCollectionData Collection(string name, Texture2D texture, int scale, string[] names, Rect[] regions)
	{
		tk2dSpriteCollectionSize size = new tk2dSpriteCollectionSize { pixelsPerMeter = scale };
		tk2dSpriteCollectionData data = tk2dSpriteCollectionData.CreateFromTexture(texture, size, names, regions, names.Select(n => Vector2.zero).ToArray());
		data.name = name;
		return data;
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
