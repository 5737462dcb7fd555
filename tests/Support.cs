// Test support: a fresh scene for in-process tests, and the host run as a child process for game-flow tests.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class TestScene
{
	const int Empty = 99;

	/// <summary>Destroys everything left by an earlier test, kept objects too, and sets time back to normal.</summary>
	public static void Fresh()
	{
		Engine.RegisterLevel(Empty, () => { });
		Engine.LoadLevelNow(Empty);
		foreach (Object o in Object.FindObjectsOfType(typeof(Transform)))
			if (o != null && ((Transform)o).parent == null) Object.DestroyImmediate(((Transform)o).gameObject);
		Time.timeScale = 1;
		Time.fixedDeltaTime = 0.02f;
	}
}

static class Host
{
	/// <summary>Runs examples/Player with the commands, one a line, and returns what it printed.</summary>
	public static string Run(string commands, string prefsPath = null, int timeoutSeconds = 300)
	{
		string dll = Path.Combine(AppContext.BaseDirectory, "Player.dll");
		var start = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		start.Environment["PLAYERPREFS_PATH"] = prefsPath ?? Path.GetTempFileName();
		start.Environment.Remove("KINECT_HOST");
		using (Process p = Process.Start(start))
		{
			var err = p.StandardError.ReadToEndAsync();
			var output = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(commands.Replace(";", "\n") + "\n");
			p.StandardInput.Close();
			if (!p.WaitForExit(timeoutSeconds * 1000)) { p.Kill(); throw new TimeoutException(output.Result); }
			return output.Result + err.Result;
		}
	}
}
