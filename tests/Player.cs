using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the player as a person would: a fresh process on a data folder, typed commands on its input.
public sealed class Player : IDisposable
{
	readonly Process process;
	readonly List<string> lines = new List<string>();

	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "jigsaw-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// A data folder past its first launch: the second launch shows the title with Play.
	public static string LaunchedBefore()
	{
		string data = NewDataFolder();
		Run(data, "wait 1");
		return data;
	}

	// A finished tutorial (the data folder of a normal player), made once and copied for each test.
	static readonly Lazy<string> tutored = new Lazy<string>(() =>
	{
		string data = NewDataFolder();
		using Player player = new Player(data);
		player.Send("click ButtonTutorialMessage");
		player.Send("wait 5");
		player.SolvePuzzle();
		player.Send("wait 3");
		player.Close();
		return data;
	});

	public static string Tutored()
	{
		string data = NewDataFolder();
		foreach (string file in Directory.GetFiles(tutored.Value))
		{
			File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
		}
		return data;
	}

	// Runs a whole script ("; " separates commands) and returns everything the player printed.
	public static string Run(string data, string commands, string options = "")
	{
		using Player player = new Player(data, options);
		player.process.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
		return player.Close();
	}

	public Player(string data, string options = "")
	{
		string dll = Path.Combine(AppContext.BaseDirectory, "player.dll");
		// Without a server of its own, the game's servers are a closed port on this machine (offline).
		if (!options.Contains("--hosts"))
		{
			options += " --hosts cdn.example=127.0.0.1:9";
		}
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --data \"" + data + "\" " + options)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		process = Process.Start(info);
	}

	// Types one command; after a look, returns what the look listed.
	public List<string> Send(string command)
	{
		process.StandardInput.WriteLine(command);
		if (command != "look")
		{
			return new List<string>();
		}
		List<string> seen = new List<string>();
		string line;
		while ((line = process.StandardOutput.ReadLine()) != null)
		{
			lines.Add(line);
			seen.Add(line);
			if (line.StartsWith("pieces: "))
			{
				break;
			}
		}
		return seen;
	}

	// Looks, letting half a second pass between looks, until the line is there (at most 15 seconds).
	public string LookUntil(string expected)
	{
		string seen = "";
		for (int i = 0; i < 30 && !seen.Contains(expected); i++)
		{
			Send("wait 0.5");
			seen = string.Join("\n", Send("look"));
		}
		return seen;
	}

	public string Close()
	{
		process.StandardInput.Close();
		string rest = process.StandardOutput.ReadToEnd();
		Assert.True(process.WaitForExit(120000), "the player did not stop");
		return string.Join("\n", lines) + "\n" + rest;
	}

	public void Dispose()
	{
		if (!process.HasExited)
		{
			process.Kill();
		}
		process.Dispose();
	}

	// Drags every free piece to its place on the board, as a person finishing the puzzle would.
	public void SolvePuzzle()
	{
		for (int moves = 0; moves < 500; moves++)
		{
			List<string> seen = Send("look");
			Match board = seen.Select(l => Regex.Match(l, @"^board from \((-?\d+), (-?\d+)\) to \((-?\d+), (-?\d+)\)")).FirstOrDefault(m => m.Success);
			List<Match> free = seen.Select(l => Regex.Match(l, @"^piece (\d+)x(\d+) at \((-?\d+), (-?\d+)\)$")).Where(m => m.Success).ToList();
			if (board == null || free.Count == 0)
			{
				return;
			}
			int size = seen.Count(l => l.StartsWith("piece "));
			size = (int)Math.Round(Math.Sqrt(size));
			int[] b = Enumerable.Range(1, 4).Select(i => int.Parse(board.Groups[i].Value)).ToArray();
			Match piece = free[0];
			int x = int.Parse(piece.Groups[1].Value), y = int.Parse(piece.Groups[2].Value);
			float targetX = b[0] + (b[2] - b[0]) * (x + 0.5f) / size;
			float targetY = b[1] - (b[1] - b[3]) * (y + 0.5f) / size;
			Send("drag " + piece.Groups[3].Value + " " + piece.Groups[4].Value + " " + (int)targetX + " " + (int)targetY);
			Send("wait 0.5");
		}
	}
}
