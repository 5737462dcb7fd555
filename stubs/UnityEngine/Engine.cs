// Stand-in for the game engine (not the engine's code): the frame loop and its host API (levels, prefabs, steps),
// script messages, coroutines, Time, Application, and the small enums and attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		public static int Frame { get; private set; }
		/// <summary>Answers Application.ExternalCall(name, args); unset, the call is only logged.</summary>
		public static Action<string, object[]> ExternalCallHandler;

		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
		internal static int pendingLevel = -1;
		static int hold;
		static double time, realtime, fixedDue;

		sealed class Invocation { internal MonoBehaviour owner; internal string name; internal double next; internal float rate; internal bool dead; }

		public static void RegisterLevel(int index, Action build) { levels[index] = build; }

		/// <summary>Destroys every object not kept by DontDestroyOnLoad (and not a prefab), then builds level index.</summary>
		public static void LoadLevelNow(int index)
		{
			pendingLevel = -1;
			Action build;
			if (!levels.TryGetValue(index, out build)) { Debug.LogError("Level " + index + " is not registered"); return; }
			foreach (GameObject g in Scene.all.ToArray())
				if (!g.destroyed && (object)g.transform.parent == null && !g.keep && !g.InPrefab) DestroyNow(g);
			Application.loadedLevel = index;
			Build(build);
			FlushDestroys();
		}

		/// <summary>Runs build with script messages held, like a scene being read: objects made inside get their
		/// fields set first, then Awake/OnEnable run for all of them in creation order.</summary>
		public static void Build(Action build)
		{
			Hold();
			try { build(); }
			finally { Release(); }
		}

		/// <summary>Takes go and its children out of the running scene: no messages, not found; kept across loads.</summary>
		public static GameObject MarkPrefab(GameObject go)
		{
			go.prefabMark = true;
			RefreshTree(go.transform);
			return go;
		}

		public static void Run(float seconds)
		{
			for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n; i++) Step();
		}

		/// <summary>One frame of 1/60 s.</summary>
		public static void Step()
		{
			Frame++;
			// Real time advances a fixed 1/60 s per Step, not by the wall clock as in Unity.
			realtime += 1.0 / 60;
			double dt = Time.timeScale / 60.0;
			time += dt;
			Time.time = (float)time;
			Time.deltaTime = (float)dt;
			Time.realtimeSinceStartup = (float)realtime;
			RunStarts();
			fixedDue += dt;
			while (Time.fixedDeltaTime > 0 && fixedDue >= Time.fixedDeltaTime - 1e-7)
			{
				float fdt = Time.fixedDeltaTime;
				fixedDue -= fdt;
				Time.deltaTime = fdt;
				Broadcast("FixedUpdate");
				Guard(() => Physics.Simulate(fdt));
				RunStarts();
			}
			Time.deltaTime = (float)dt;
			Broadcast("Update");
			RunInvokes();
			RunCoroutines();
			Broadcast("LateUpdate");
			Guard(GUI.BeginFrame);
			Broadcast("OnGUI");
			Guard(GUI.Complete);
			Guard(() => AudioSource.Advance(FrameTime));
			FlushDestroys();
			if (pendingLevel >= 0) LoadLevelNow(pendingLevel);
			behaviours.RemoveAll(b => b.destroyed);
			Guard(Input.EndFrame);
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { LogException(e); }
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			var lines = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim())
				.Where(l => l.Length > 0 && !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")).Take(3);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n  " + string.Join("\n  ", lines));
		}

		// ---- script lifecycle ----

		internal static void Hold() { hold++; }
		internal static void Release()
		{
			if (--hold > 0) return;
			for (int i = 0; i < behaviours.Count; i++) if (!behaviours[i].destroyed) Refresh(behaviours[i]);
		}

		static bool Wants(MonoBehaviour b)
		{
			GameObject g = b.go;
			return !b.destroyed && !b.dying && !g.destroyed && !g.dying && g.activeInHierarchy && !g.InPrefab;
		}

		/// <summary>Brings a script in line with its object: Awake once when first active, OnEnable/OnDisable as
		/// (enabled and active) changes; an inactive or dying object's coroutines stop.</summary>
		internal static void Refresh(MonoBehaviour b)
		{
			bool want = Wants(b);
			if (want && hold > 0) return;
			if (want && !b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
				want = Wants(b);
			}
			bool on = want && b.enabledRaw;
			if (on != b.live)
			{
				b.live = on;
				Call(b, on ? "OnEnable" : "OnDisable");
			}
			if (!want) StopCoroutines(b, null);
		}

		internal static void RefreshTree(Transform t)
		{
			foreach (Component c in t.gameObject.comps.ToArray()) if (c is MonoBehaviour b) Refresh(b);
			foreach (Transform ch in t.children.ToArray()) RefreshTree(ch);
		}

		static void RunStarts()
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.started && b.live && !b.destroyed) { b.started = true; Call(b, "Start"); }
			}
		}

		static void Broadcast(string message)
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.live && b.started && !b.destroyed) Call(b, message);
			}
		}

		/// <summary>Calls a parameterless message if the script has it; an IEnumerator result runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour b, string message)
		{
			MethodInfo m = Messages.Find(b.GetType(), message, 0);
			if (m == null) return;
			if (Invoke(b, m, null) is IEnumerator e) StartCoroutine(b, e, null);
		}

		internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try { return m.Invoke(b, args); }
			catch (Exception e) { LogException(e); return null; }
		}

		internal static void Send(GameObject g, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			if (!g.destroyed && g.activeInHierarchy && !g.InPrefab)
				foreach (Component c in g.comps.ToArray())
				{
					if (!(c is MonoBehaviour b) || b.destroyed) continue;
					MethodInfo m = Messages.ForValue(b.GetType(), name, value);
					if (m == null) continue;
					received = true;
					Invoke(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static Type FindComponentType(string name)
		{
			Type t;
			if (!typesByName.TryGetValue(name, out t))
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a != typeof(Object).Assembly))
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					t = types.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
					if (t != null) break;
				}
				if (t != null) typesByName[name] = t;
			}
			return t;
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object o, float delay) { doomed.Add(new KeyValuePair<Object, double>(o, time + delay)); }

		static void FlushDestroys()
		{
			while (true)
			{
				int i = doomed.FindIndex(d => d.Value <= time + 1e-9);
				if (i < 0) break;
				Object o = doomed[i].Key;
				doomed.RemoveAt(i);
				if (!o.destroyed) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed || o.dying) return;
			if (o is GameObject g)
			{
				var all = new List<GameObject>();
				Subtree(g.transform, all);
				foreach (GameObject x in all) x.dying = true;
				foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour b) Refresh(b);
				foreach (GameObject x in all) foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
				foreach (GameObject x in all)
				{
					x.destroyed = true;
					foreach (Component c in x.comps) c.destroyed = true;
				}
				g.transform.SetParentRaw(null);
				Scene.all.RemoveAll(x => x.destroyed);
			}
			else if (o is Transform)
				Debug.LogError("Can't destroy the Transform of '" + o.name + "'; destroy the GameObject instead");
			else if (o is Component c)
			{
				c.dying = true;
				if (c is MonoBehaviour b) { Refresh(b); if (b.awoken) Call(b, "OnDestroy"); }
				c.destroyed = true;
				c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Subtree(Transform t, List<GameObject> into)
		{
			into.Add(t.gameObject);
			foreach (Transform ch in t.children) Subtree(ch, into);
		}

		// ---- coroutines and invokes ----

		internal static void StartCoroutine(MonoBehaviour b, IEnumerator routine, string name)
		{
			if (routine == null) return;
			if (!Wants(b))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return;
			}
			var c = new Coroutine { owner = b, name = name };
			c.routine = routine;
			routines.Add(c);
			Advance(c);
		}

		internal static void StopCoroutines(MonoBehaviour b, string name)
		{
			foreach (Coroutine c in routines)
				if (ReferenceEquals(c.owner, b) && (name == null || c.name == name)) c.done = true;
		}

		// Runs a coroutine to its next yield (null or 0: the next frame; WaitForSeconds; a WWW until done), or its end.
		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { LogException(e); c.done = true; return; }
			if (c.done) return;
			if (!more) { c.done = true; return; }
			object y = c.routine.Current;
			c.wait = y;
			c.frame = Frame;
			if (y is WaitForSeconds w) c.until = time + w.seconds;
		}

		static bool Ready(Coroutine c)
		{
			if (c.frame >= Frame) return false;
			if (c.wait is WaitForSeconds) return time >= c.until - 1e-9;
			if (c.wait is WWW www) return www.isDone;
			// Any other yielded value resumes on the next frame here. In Unity, yielding
			// WaitForFixedUpdate, WaitForEndOfFrame or a Coroutine waits for that event instead.
			return true;
		}

		static void RunCoroutines()
		{
			for (int i = 0, n = routines.Count; i < n; i++)
			{
				Coroutine c = routines[i];
				if (c.done) continue;
				if (c.owner.destroyed) c.done = true;
				else if (Ready(c)) Advance(c);
			}
			routines.RemoveAll(c => c.done);
		}

		internal static void AddInvoke(MonoBehaviour b, string name, float delay, float rate)
		{
			invokes.Add(new Invocation { owner = b, name = name, next = time + delay, rate = rate });
		}

		static void RunInvokes()
		{
			for (int i = 0, n = invokes.Count; i < n; i++)
			{
				Invocation v = invokes[i];
				if (v.dead || v.owner.destroyed) { v.dead = true; continue; }
				if (time < v.next - 1e-9) continue;
				MethodInfo m = Messages.Find(v.owner.GetType(), v.name, 0);
				if (m != null) Invoke(v.owner, m, null);
				else Debug.LogError("Trying to Invoke method: " + v.owner.GetType().Name + "." + v.name + " couldn't be called.");
				if (v.rate > 0) v.next += v.rate; else v.dead = true;
			}
			invokes.RemoveAll(v => v.dead);
		}
	}

	/// <summary>The running scene: live objects (not destroyed, not prefabs), in creation order.</summary>
	internal static class Scene
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static IEnumerable<GameObject> Objects { get { return all.Where(g => !g.destroyed && !g.InPrefab).ToArray(); } }
		internal static IEnumerable<Component> Components { get { return Objects.SelectMany(g => g.comps).ToArray(); } }
	}

	/// <summary>Finds a script's message methods by name, any access level, cached per type.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string, int), MethodInfo> byCount = new Dictionary<(Type, string, int), MethodInfo>();

		static MethodInfo[] All(Type t, string name)
		{
			var key = (t, name);
			MethodInfo[] ms;
			if (!cache.TryGetValue(key, out ms))
			{
				var l = new List<MethodInfo>();
				for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(object); b = b.BaseType)
					l.AddRange(b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
				cache[key] = ms = l.ToArray();
			}
			return ms;
		}

		internal static MethodInfo Find(Type t, string name, int argc)
		{
			MethodInfo r;
			if (!byCount.TryGetValue((t, name, argc), out r))
				byCount[(t, name, argc)] = r = All(t, name).FirstOrDefault(m => m.GetParameters().Length == argc);
			return r;
		}

		/// <summary>The overload taking value if there is one, else the parameterless one.</summary>
		internal static MethodInfo ForValue(Type t, string name, object value)
		{
			MethodInfo one = All(t, name).FirstOrDefault(m =>
			{
				ParameterInfo[] p = m.GetParameters();
				return p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value));
			});
			MethodInfo none = Find(t, name, 0);
			return value == null ? none ?? one : one ?? none;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>A running coroutine: one IEnumerator and what it last yielded.</summary>
	internal sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal bool done;
		internal int frame;
		internal object wait;
		internal double until;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Application
	{
		/// <summary>
		/// These values are fixed in this stub: never the editor, always playing, and the platform
		/// is always LinuxPlayer whatever the host. Unity reports where it really runs.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int loadedLevel { get; internal set; }
		/// <summary>
		/// Step advances a fixed 1/60 s whatever this holds, while Unity paces frames by it.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string absoluteURL { get { return new Uri(dataPath + "/").AbsoluteUri; } }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		/// <summary>
		/// Always 1 here, so every level counts as fully streamed. Unity returns the real download
		/// progress for a streamed web player.
		/// </summary>
		public static float GetStreamProgressForLevel(int levelIndex) { return 1; }
		/// <summary>
		/// This only logs the URL, whereas Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void ExternalCall(string functionName, params object[] args)
		{
			if (Engine.ExternalCallHandler != null) Engine.ExternalCallHandler(functionName, args);
			else Debug.Log("ExternalCall " + functionName + ": no page to answer it");
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	/// <summary>
	/// Unity's PrimitiveType also has Plane and Quad, which this stub lacks.
	/// </summary>
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube }
	/// <summary>
	/// Unity's Space also has World, which this stub lacks.
	/// </summary>
	public enum Space { Self }
	public enum RuntimePlatform { IPhonePlayer, Android, LinuxPlayer }

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
