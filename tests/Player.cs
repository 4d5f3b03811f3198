using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the player as a person would: a fresh process on a data folder, typed commands on its input.
public static class Player
{
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "jigsaw-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string data, string commands, string options = "")
	{
		string dll = Path.Combine(AppContext.BaseDirectory, "player.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --data \"" + data + "\" " + options)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		using Process p = Process.Start(info);
		System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
		System.Threading.Tasks.Task<string> output = p.StandardOutput.ReadToEndAsync();
		p.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
		p.StandardInput.Close();
		Assert.True(p.WaitForExit(120000), "the player did not stop");
		return output.Result + err.Result;
	}
}
