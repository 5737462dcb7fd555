// Stand-in for the game engine (not the engine's code): the base Object (names, destroyed objects that read as null),
// Destroy, Instantiate (hierarchy clone with field copy and reference remapping) and FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int id = ++lastId;
		string _name = "";
		internal bool destroyed, dying;

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target is Component c ? c.gameObject : null);
			if (IsNull(g)) return;
			if ((object)g.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects: " + g.name);
			g.keep = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		/// <summary>
		/// Only components are scanned, so asking for typeof(GameObject) returns an empty array in
		/// this stub, unlike Unity, which returns the active GameObjects.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var r = new List<Object>();
			foreach (GameObject g in Scene.Objects)
				if (g.activeInHierarchy)
					foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) r.Add(c);
			return r.ToArray();
		}

		internal Object CloneAsset()
		{
			var c = (Object)MemberwiseClone();
			c.id = ++lastId;
			c.name = name + "(Clone)";
			return c;
		}
	}

	// Instantiate: copies a GameObject hierarchy; new components get the original's serialized fields.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.CloneAsset();
			var map = new Dictionary<Object, Object>();
			var pairs = new List<Component>();
			Engine.Hold();
			try
			{
				Transform root = CopyTree(src.transform, null, map, pairs);
				root.gameObject.name = src.name + "(Clone)";
				root.localPosition = position ?? src.transform.position;
				root.localRotation = position.HasValue ? rotation : src.transform.rotation;
				root.localScale = src.transform.lossyScale;
				foreach (Component c in pairs) CopyFields(c, (Component)map[c], map);
			}
			finally { Engine.Release(); }
			return map[original];
		}

		static Transform CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject sg = src.gameObject, g = new GameObject(sg.name);
			g.layer = sg.layer;
			g.tag = sg.tag;
			g.activeRaw = sg.activeSelf;
			Transform t = g.transform;
			map[sg] = g;
			map[src] = t;
			if (parent != null) t.SetParentRaw(parent);
			t.localPosition = src.localPosition;
			t.localRotation = src.localRotation;
			t.localScale = src.localScale;
			foreach (Component c in sg.comps)
			{
				if (c is Transform) continue;
				map[c] = g.Add((Component)Activator.CreateInstance(c.GetType(), true));
				pairs.Add(c);
			}
			foreach (Transform ch in src.children.ToArray()) CopyTree(ch, t, map, pairs);
			return t;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb) ((Behaviour)dst).enabledRaw = sb.enabledRaw;
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
		}

		// Serialized fields: game classes public; engine classes every field not [NonSerialized].
		static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] r;
			if (fieldCache.TryGetValue(t, out r)) return r;
			var l = new List<FieldInfo>();
			for (Type b = t; b != null && b != typeof(object) && b != typeof(Object) && b != typeof(Component)
				&& b != typeof(Behaviour) && b != typeof(MonoBehaviour); b = b.BaseType)
			{
				bool engine = b.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Copyable(f.FieldType)
						&& (engine || f.IsPublic))
						l.Add(f);
			}
			return fieldCache[t] = l.ToArray();
		}

		static bool Copyable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
			if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.Assembly == typeof(Object).Assembly
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (depth > 8) return null;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (v is IList list)
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in list) nl.Add(Copy(e, map, depth + 1));
				return nl;
			}
			object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in Fields(t)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
			return n;
		}
	}
}
