// Stand-in for the engine's screen and immediate-mode GUI (not the engine's code): nothing is drawn, each frame's calls are recorded.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768, writable and never updated, whereas Unity reports the size of the
		/// current window or display through read-only properties.
		/// </summary>
		public static int width = 1024, height = 768;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	/// <summary>
	/// An empty body in this stub, whereas Unity's GUIText carried text, font and style settings.
	/// </summary>
	public class GUIText : Behaviour { }

	public static class GUI
	{
		public class DrawRecord
		{
			public string kind, text, texture;
			public Rect rect;
			public Color color;
			public int depth;
			public Matrix4x4 matrix;
		}

		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static int depth;
		public static List<DrawRecord> Record = new List<DrawRecord>();
		static List<DrawRecord> drawing;

		internal static void BeginFrame()
		{
			drawing = new List<DrawRecord>();
			color = Color.white;
			matrix = Matrix4x4.identity;
			depth = 0;
		}

		internal static void Complete()
		{
			if (drawing != null) Record = drawing;
			drawing = null;
		}

		static void Add(string kind, string text, Texture tex, Rect rect, Color c)
		{
			if (drawing == null) drawing = new List<DrawRecord>();
			drawing.Add(new DrawRecord { kind = kind, text = text, texture = tex == null ? null : tex.name, rect = rect, color = c, depth = depth, matrix = matrix });
		}

		public static void DrawTexture(Rect position, Texture image) { if (image != null) Add("texture", null, image, position, color); }

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Color t = style == null ? Color.black : style.normal.textColor;
			Add("label", text, null, position, new Color(t.r * color.r, t.g * color.g, t.b * color.b, t.a * color.a));
		}

		public static string[] Describe()
		{
			var lines = new List<string>();
			foreach (var r in Record)
				lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} rect {2:0.#} {3:0.#} {4:0.#} {5:0.#} color {6:0.##} {7:0.##} {8:0.##} {9:0.##} depth {10}",
					r.kind, r.kind == "texture" ? r.texture : "\"" + r.text + "\"", r.rect.x, r.rect.y, r.rect.width, r.rect.height,
					r.color.r, r.color.g, r.color.b, r.color.a, r.depth));
			return lines.ToArray();
		}
	}
}
