// Stand-in for the engine's storage, loading and logging (not the engine's code): PlayerPrefs file, Resources folder, layers, WWW, Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string loadedPath;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt"; } }

		static Dictionary<string, object> Data
		{
			get
			{
				string path = FilePath;
				if (data != null && path == loadedPath) return data;
				data = new Dictionary<string, object>();
				loadedPath = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i") data[key] = int.Parse(v, Inv);
						else data[key] = v;
					}
				return data;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		public static void Save()
		{
			var lines = new List<string>();
			foreach (var kv in Data)
			{
				string type = kv.Value is int ? "i" : "s";
				string v = Convert.ToString(kv.Value, Inv);
				lines.Add(type + "\t" + Escape(kv.Key) + "\t" + Escape(v));
			}
			File.WriteAllLines(loadedPath, lines);
		}

		/// <summary>
		/// Every set rewrites the whole file at once in this stub. Unity keeps changes in memory
		/// and writes them on Save or when the application quits.
		/// </summary>
		static void Set(string key, object value) { Data[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Data.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		public static Object Load(string name)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Path.Combine(dir, name);
			if (!File.Exists(file))
			{
				string sub = Path.GetDirectoryName(file);
				file = null;
				if (Directory.Exists(sub))
					foreach (string f in Directory.GetFiles(sub, Path.GetFileName(name) + ".*"))
						if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(name)) { file = f; break; }
				if (file == null) return null;
			}
			// Any file found comes back as a TextAsset holding its raw bytes in this stub. Unity
			// returns the asset type that matches the file, such as a texture for an image.
			return new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = File.ReadAllBytes(file) };
		}
	}

	public struct LayerMask
	{
		static Dictionary<string, int> layers;
		int mask;

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int v) { return new LayerMask { mask = v }; }

		static Dictionary<string, int> Layers
		{
			get
			{
				if (layers != null) return layers;
				// This stub knows only these four built-in layers, plus any listed in a Layers
				// resource. Unity also names layer 5 "UI", so NameToLayer("UI") gives -1 here but
				// 5 in Unity.
				layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 } };
				var settings = Resources.Load("Layers") as TextAsset;
				if (settings != null)
					foreach (string line in settings.text.Split('\n'))
					{
						string l = line.Trim();
						int sp = l.IndexOf(' '), n;
						if (sp > 0 && int.TryParse(l.Substring(0, sp), out n)) layers[l.Substring(sp + 1).Trim()] = n;
					}
				return layers;
			}
		}

		public static int NameToLayer(string layerName)
		{
			int n;
			return layerName != null && Layers.TryGetValue(layerName, out n) ? n : -1;
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public byte[] data
		{
			get
			{
				var parts = new List<string>();
				foreach (var f in fields) parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] data = new byte[0];
		string err;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			byte[] post = form == null ? null : form.data;
			Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
					{
						HttpResponseMessage r;
						if (post == null) r = await client.GetAsync(url);
						else
						{
							var content = new ByteArrayContent(post);
							content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
							r = await client.PostAsync(url, content);
						}
						data = await r.Content.ReadAsByteArrayAsync();
						if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
					else
					{
						string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
						if (!File.Exists(path)) path = Uri.UnescapeDataString(path);
						if (File.Exists(path)) data = File.ReadAllBytes(path);
						else err = "Couldn't open file " + path;
					}
				}
				catch (Exception e) { err = e.Message; }
				done = true;
			});
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public string text { get { return done ? Encoding.UTF8.GetString(data) : ""; } }
	}

	public static class Debug
	{
		static void Write(string prefix, object message)
		{
			Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
			Console.Out.Flush();
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		/// <summary>
		/// The draw calls do nothing in this stub. Unity draws these lines in the Scene view, and
		/// in the Game view when gizmos are on.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
