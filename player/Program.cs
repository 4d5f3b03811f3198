// The player: does Unity's part for the game's scripts. It registers the scenes SceneLoad and
// SceneMain, loads SceneLoad, runs frames with simulated time and turns typed commands, one a line
// from standard input, into the player's input (README lists the commands).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = Path.Combine(Path.GetTempPath(), "jigsaw-player");
		string album = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string value = args[i + 1];
			switch (args[i])
			{
			case "--data":
				data = value;
				break;
			case "--screen":
				string[] size = value.Split('x');
				EngineHost.ScreenWidth = int.Parse(size[0]);
				EngineHost.ScreenHeight = int.Parse(size[1]);
				break;
			case "--hosts":
				EngineHost.HostMap = new Dictionary<string, string>();
				foreach (string pair in value.Split(','))
				{
					string[] kv = pair.Split('=');
					EngineHost.HostMap[kv[0]] = kv[1];
				}
				break;
			case "--album":
				album = value;
				break;
			case "--platform":
				EngineHost.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value);
				break;
			default:
				Console.Error.WriteLine("unknown option " + args[i]);
				return 2;
			}
		}
		Directory.CreateDirectory(data);
		EngineHost.PersistentDataPath = data;
		EngineHost.DataPath = Path.Combine(data, "app");
		Placeholders.Install();
		EngineHost.RegisterScene("SceneLoad", Scenes.BuildSceneLoad);
		EngineHost.RegisterScene("SceneMain", Scenes.BuildSceneMain);
		EngineHost.LoadScene("SceneLoad");
		// The photo album's answer that the game was started again with comes while SceneLoad shows.
		if (album != null)
		{
			NorvitiaEtceteraAndroidEvents.albumChooserSucceededEvent(album);
		}
		Commands.Settle();

		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				Commands.Run(line.Trim());
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e);
			}
		}
		Console.WriteLine(EngineHost.QuitRequested ? "the game quit" : "end of input");
		if (!EngineHost.QuitRequested)
		{
			Application.Quit();
		}
		return 0;
	}
}
