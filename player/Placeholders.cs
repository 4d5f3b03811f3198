// Blank placeholder art and sound, made when the game asks Resources for an asset that the
// repository does not hold (the game's art and sound are not part of it).
using System;
using UnityEngine;

public static class Placeholders
{
	public static void Install()
	{
		Resources.MissingAssetProvider = Make;
	}

	static UnityEngine.Object Make(string path, Type type)
	{
		Console.WriteLine("placeholder: " + path + " (" + type.Name + ")");
		return null;
	}
}
