// Stand-in for the game engine (not the engine's code): GameObject — components, active state, tag and layer,
// SendMessage, Find by name, primitives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool prefabMark, keep, activeRaw = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)Add(new Transform());
			Scene.all.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public bool activeSelf { get { return activeRaw; } }
		public bool activeInHierarchy
		{
			get { return activeRaw && ((object)transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeRaw == value) return;
			activeRaw = value;
			Engine.RefreshTree(transform);
		}
		internal bool InPrefab
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parent) if (t.gameObject.prefabMark) return true;
				return false;
			}
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		internal Component Add(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour b) Engine.behaviours.Add(b);
			return c;
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			// Only the first type named by each RequireComponent is added here, whereas Unity also
			// adds the second and third types that the attribute can name.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = Add((Component)Activator.CreateInstance(type, true));
			if (c is MonoBehaviour b) Engine.Refresh(b);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = Engine.FindComponentType(className);
			if (t != null) return AddComponent(t);
			Debug.LogError("AddComponent: no component class named '" + className + "'");
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in comps) if (c.GetType().Name == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return comps.Where(type.IsInstanceOfType).ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var r = new List<Component>();
			Collect(transform, type, includeInactive, r);
			return r.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}
		static void Collect(Transform t, Type type, bool includeInactive, List<Component> r)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.comps) if (type.IsInstanceOfType(c)) r.Add(c);
			foreach (Transform ch in t.children) Collect(ch, type, includeInactive, r);
		}

		public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value, options); }

		/// <summary>
		/// A plain string comparison, so a tag that was never defined just gives false here,
		/// whereas Unity reports an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		static bool Visible(GameObject g) { return !g.destroyed && g.activeInHierarchy && !g.InPrefab; }
		public static GameObject Find(string name)
		{
			int slash = name.IndexOf('/');
			if (slash < 0) return Scene.all.FirstOrDefault(g => g.name == name && Visible(g));
			GameObject top = Find(name.Substring(0, slash));
			Transform t = top != null ? top.transform.Find(name.Substring(slash + 1)) : null;
			return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var g = new GameObject(type.ToString());
			g.AddComponent<MeshFilter>().mesh = Mesh.Primitive(type);
			g.AddComponent<MeshRenderer>();
			// Any primitive type not listed gets no collider in this stub, whereas Unity gives its
			// plane and quad a MeshCollider.
			switch (type)
			{
				case PrimitiveType.Cube: g.AddComponent<BoxCollider>(); break;
				case PrimitiveType.Sphere: g.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule:
				case PrimitiveType.Cylinder: g.AddComponent<CapsuleCollider>(); break;
			}
			return g;
		}
	}
}
