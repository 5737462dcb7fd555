// Stand-in for the engine's rendering types (not the engine's code): nothing is drawn; settings are stored values; cameras, meshes and bounds are computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Nothing = 4 }
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
	public enum LightType { Directional, Point }
	public enum LightShadows { None, Soft }
	public enum QualityLevel { Simple, Good, Fantastic }
	public enum LightmapsMode { Single, Dual }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		float fixedAspect;

		public bool isOrthoGraphic { set { orthographic = value; } }

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public float aspect
		{
			get { Rect p = pixelRect; return fixedAspect > 0 ? fixedAspect : p.height > 0 ? p.width / p.height : 1f; }
			set { fixedAspect = value; }
		}

		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					var c = (Camera)o;
					if (c.enabled && c.gameObject.active && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		/// <summary>
		/// Nothing is drawn; only a target texture is filled with backgroundColor, even for Skybox,
		/// unlike Unity, which renders the scene.
		/// </summary>
		public void Render()
		{
			if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
				Array.Fill(targetTexture.Pixels, backgroundColor);
		}

		Vector3 ScreenToLocal(Vector3 s, float z)
		{
			Rect p = pixelRect;
			float nx = (s.x - p.x) / p.width * 2 - 1, ny = (s.y - p.y) / p.height * 2 - 1;
			if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
			float t = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(nx * t * aspect * z, ny * t * z, z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 o = ScreenToLocal(position, nearClipPlane);
			return new Ray(transform.position + transform.TransformDirection(o), transform.TransformDirection(orthographic ? Vector3.forward : o));
		}
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public LightShadows shadows;
	}

	public class Skybox : Behaviour
	{
		public Material material;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source)
		{
			name = source.name; color = source.color; mainTexture = source.mainTexture;
		}
	}

	public class Texture : Object
	{
		public int width, height;
		Color[] px;
		internal Color[] Pixels { get { return px ?? (px = new Color[width * height]); } }

		internal Color Pixel(int x, int y)
		{
			return Pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		}
	}

	public class Texture2D : Texture
	{
		public int mipmapCount = 1;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			if (mipmap) for (int s = Math.Max(width, height); s > 1; s >>= 1) mipmapCount++;
		}

		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = c; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
		/// <summary>
		/// Apply does nothing here, because GetPixels averages mip levels on demand from the base
		/// pixels; in Unity, mip data changes only when Apply is called.
		/// </summary>
		public void Apply() { }

		// A pixel of mip level m is the average of the 2^m x 2^m block of base pixels under it.
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
		{
			int s = 1 << miplevel;
			var result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
				{
					float r = 0, g = 0, b = 0, a = 0; int n = 0;
					for (int yy = (y + j) * s; yy < Math.Min((y + j + 1) * s, height); yy++)
						for (int xx = (x + i) * s; xx < Math.Min((x + i + 1) * s, width); xx++)
						{
							Color c = Pixels[yy * width + xx];
							r += c.r; g += c.g; b += c.b; a += c.a; n++;
						}
					result[j * blockWidth + i] = n > 0 ? new Color(r / n, g / n, b / n, a / n) : new Color(0, 0, 0, 0);
				}
			return result;
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			// When no RenderTexture is active, black is written, unlike Unity, which reads from
			// the screen.
			RenderTexture from = RenderTexture.active;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, from != null ? from.Pixel((int)source.x + i, (int)source.y + j) : Color.black);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Mesh : Object
	{
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Vector2[] t = new Vector2[0];
		Color[] c = new Color[0];
		List<int[]> subs = new List<int[]> { new int[0] };
		public Bounds bounds;

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
		public Vector3[] vertices { get { return Copy(v); } set { v = Copy(value); } }
		public Vector3[] normals { get { return Copy(n); } set { n = Copy(value); } }
		public Vector2[] uv { get { return Copy(t); } set { t = Copy(value); } }
		public Color[] colors { get { return Copy(c); } set { c = Copy(value); } }
		public int vertexCount { get { return v.Length; } }

		public int subMeshCount { get { return subs.Count; } }

		public int[] triangles
		{
			get { var all = new List<int>(); foreach (int[] s in subs) all.AddRange(s); return all.ToArray(); }
			set { subs = new List<int[]> { Copy(value) }; RecalculateBounds(); }
		}
		public int[] GetTriangles(int submesh) { return Copy(subs[submesh]); }

		public void RecalculateBounds()
		{
			if (v.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(v[0], Vector3.zero);
			foreach (Vector3 p in v) b.Encapsulate(p);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			var sum = new Vector3[v.Length];
			foreach (int[] s in subs)
				for (int i = 0; i + 2 < s.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(v[s[i + 1]] - v[s[i]], v[s[i + 2]] - v[s[i]]);
					sum[s[i]] += f; sum[s[i + 1]] += f; sum[s[i + 2]] += f;
				}
			for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
			n = sum;
		}

		// Unit meshes: cube +-0.5, sphere radius 0.5, cylinder radius 0.5 height 2, capsule radius 0.5 height 2;
		// coarse, with normals and uv.
		public static Mesh Primitive(PrimitiveType type)
		{
			var vs = new List<Vector3>(); var uvs = new List<Vector2>(); var tris = new List<int>(); var ns = new List<Vector3>();
			if (type == PrimitiveType.Cube)
				foreach (Vector3 d in new[] { Vector3.up, Vector3.down, Vector3.forward, Vector3.back, Vector3.left, Vector3.right })
					Face(vs, uvs, tris, d * 0.5f, d, d.y != 0 ? Vector3.forward : Vector3.up, 0.5f);
			else
			{
				var rings = new List<Vector2>();
				float off = type == PrimitiveType.Capsule ? 0.5f : 0f;
				if (type == PrimitiveType.Cylinder)
					foreach (float[] r in new[] { new[] { 0f, -1f }, new[] { .5f, -1f }, new[] { .5f, -1f }, new[] { .5f, 1f }, new[] { .5f, 1f }, new[] { 0f, 1f } })
						rings.Add(new Vector2(r[0], r[1]));
				else
					for (int i = 0; i <= 8; i++)
					{
						float a = MathF.PI * i / 8 - MathF.PI / 2, r = 0.5f * MathF.Cos(a), y = 0.5f * MathF.Sin(a);
						if (i == 4 && off > 0) { rings.Add(new Vector2(r, y - off)); rings.Add(new Vector2(r, y + off)); }
						else rings.Add(new Vector2(r, y + (i < 4 ? -off : off)));
					}
				const int segs = 12;
				for (int j = 0; j < rings.Count; j++)
					for (int s = 0; s <= segs; s++)
					{
						float a = 2 * MathF.PI * s / segs;
						Vector3 p3 = new Vector3(rings[j].x * MathF.Cos(a), rings[j].y, rings[j].x * MathF.Sin(a));
						vs.Add(p3);
						if (type != PrimitiveType.Cylinder) ns.Add((p3 - new Vector3(0, Math.Clamp(p3.y, -off, off), 0)).normalized);
						else ns.Add(j < 2 ? Vector3.down : j > 3 ? Vector3.up : new Vector3(p3.x, 0, p3.z).normalized);
						uvs.Add(new Vector2((float)s / segs, (float)j / (rings.Count - 1)));
						if (j + 1 < rings.Count && s < segs)
						{
							int p = j * (segs + 1) + s, q = p + segs + 1;
							tris.AddRange(new[] { p, q, p + 1, p + 1, q, q + 1 });
						}
					}
			}
			var m = new Mesh { name = type.ToString(), v = vs.ToArray(), t = uvs.ToArray() };
			m.triangles = tris.ToArray();
			if (ns.Count > 0) m.n = ns.ToArray();
			else m.RecalculateNormals();
			return m;
		}

		static void Face(List<Vector3> vs, List<Vector2> uvs, List<int> tris, Vector3 centre, Vector3 normal, Vector3 up, float half)
		{
			Vector3 side = Vector3.Cross(normal, up);
			int b = vs.Count;
			vs.AddRange(new[] { centre + (-side - up) * half, centre + (side - up) * half, centre + (up - side) * half, centre + (side + up) * half });
			uvs.AddRange(new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) });
			tris.AddRange(new[] { b, b + 2, b + 1, b + 1, b + 2, b + 3 });
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = new Material[0];
		[NonSerialized] List<Material> made = new List<Material>();

		Material Own(Material m)
		{
			if (m == null || made.Contains(m)) return m;
			var copy = new Material(m);
			made.Add(copy);
			return copy;
		}

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } }
		public Material material
		{
			get { return mats.Length > 0 ? mats[0] = Own(mats[0]) : null; }
			set { sharedMaterial = value; }
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Mesh m = f != null ? f.sharedMesh : null;
				if (m == null) return new Bounds(transform.position, Vector3.zero);
				Vector3 lo = m.bounds.min, hi = m.bounds.max;
				var b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class ParticleEmitter : Behaviour
	{
		public float minEmission = 50f, maxEmission = 50f;
	}

	public class Terrain : Behaviour
	{
		public float treeBillboardDistance = 50f;

		public static Terrain activeTerrain
		{
			get
			{
				Terrain last = null;
				foreach (Object o in FindObjectsOfType(typeof(Terrain))) if (((Terrain)o).enabled) last = (Terrain)o;
				return last;
			}
		}
	}

	public static class QualitySettings
	{
		/// <summary>
		/// These settings are stored values only and change nothing, unlike Unity, where they
		/// affect rendering.
		/// </summary>
		public static QualityLevel currentLevel = QualityLevel.Fantastic;
		public static int pixelLightCount = 4;
	}

	public static class LightmapSettings
	{
		public static LightmapsMode lightmapsMode = LightmapsMode.Dual;
	}

	public static class RenderSettings
	{
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	}
}
