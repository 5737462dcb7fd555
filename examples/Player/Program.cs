// The host: it does the engine player's part (not the engine's code) — builds the levels, runs frames, feeds typed input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program
{
	static void Main()
	{
		string kinectHost = Environment.GetEnvironmentVariable("KINECT_HOST");
		if (kinectHost == "") kinectHost = null;
		// The page the game asks for the skeleton server's address answers by sending it back to the Kinect object.
		Engine.ExternalCallHandler = (name, args) =>
		{
			GameObject kinect = GameObject.Find("Kinect");
			if (name == "UnityGetIP" && kinectHost != null && kinect != null) kinect.SendMessage("ReceiveIP", kinectHost);
		};
		Levels.MakePrefabs();
		Engine.RegisterLevel(0, Levels.Loader);
		Engine.RegisterLevel(1, () => Levels.Game(kinectHost != null));
		Engine.LoadLevelNow(0);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			Console.WriteLine("> " + string.Join(" ", w));
			try
			{
				if (!Run(w)) break;
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + e.Message + " (commands: wait S, press KEY, release KEY, tap KEY, mouse X Y, click X Y, screen, quit)");
			}
		}
	}

	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static bool Run(string[] w)
	{
		string key = w.Length > 1 ? string.Join(" ", w, 1, w.Length - 1) : null;
		switch (w[0])
		{
			case "wait": Engine.Run(Num(w[1])); break;
			case "press": Input.SetKey(key, true); break;
			case "release": Input.SetKey(key, false); break;
			case "tap": Input.SetKey(key, true); Engine.Step(); Input.SetKey(key, false); break;
			case "mouse": Input.SetMouse(new Vector2(Num(w[1]), Num(w[2]))); break;
			case "click":
				Input.SetMouse(new Vector2(Num(w[1]), Num(w[2])));
				Input.SetMouseButton(0, true);
				Engine.Step();
				Engine.Step();
				Input.SetMouseButton(0, false);
				Engine.Step();
				break;
			case "screen":
				foreach (string l in GUI.Describe()) Console.WriteLine("  " + l);
				// What the player would hear: each playing clip, how many sources play it, its time and volume.
				foreach (var g in Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Where(a => a.isPlaying).GroupBy(a => a.clip.name))
					Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  sound {0}{1} time {2:0.0} volume {3:0.##}",
						g.Key, g.Count() > 1 ? " x" + g.Count() : "", g.First().time, g.First().volume * AudioListener.volume));
				// What the models show: the skin of each textured model in the scene (GUI quads are drawn above).
				foreach (Renderer r in Object.FindObjectsOfType(typeof(Renderer)))
					if (r.enabled && r.gameObject.layer != LayerMask.NameToLayer("GUI") && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null)
						Console.WriteLine("  model " + r.transform.root.name + " skin " + r.sharedMaterial.mainTexture.name);
				break;
			case "quit": return false;
			default: throw new ArgumentException("unknown command '" + w[0] + "'");
		}
		return true;
	}
}
