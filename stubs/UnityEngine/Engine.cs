// Stand-in for the game engine's player loop: scenes, script messages found by name, the frame
// with its fixed steps, coroutines, activation, destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs one frame at a time: fixed steps with FixedUpdate and physics while the accumulated
	/// scaled time allows, then Update, coroutines, OnGUI and queued destruction, and last any
	/// requested scene load. Scripts are reached by reflection on message names, and any not yet
	/// started get Main and Start before the next frame message.
	/// </summary>
	internal static class Engine
	{
		/// <summary>
		/// Every frame advances time by exactly a thirtieth of a second; Unity's frame time varies
		/// with how long frames take.
		/// </summary>
		internal const float FrameTime = 1 / 30f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> assets = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<KeyValuePair<string, Object>> resources = new List<KeyValuePair<string, Object>>();
		internal static bool building;
		static string pendingScene;
		static AsyncOperation pendingLoad;
		static int pendingFrame;
		static float fixedAccumulator;
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public object wait;
			public float resumeAt;
			public int frame;
		}

		internal static void Reset()
		{
			foreach (var o in objects.ToList()) DestroyNow(o);
			objects.Clear(); assets.Clear(); destroyQueue.Clear(); routines.Clear(); scenes.Clear(); resources.Clear();
			pendingScene = null; pendingLoad = null; fixedAccumulator = 0; building = false;
		}

		internal static bool IsNamed(Type t, string name)
		{
			for (; t != null; t = t.BaseType) if (t.Name == name) return true;
			return false;
		}

		internal static Type FindType(string name)
		{
			if (!types.TryGetValue(name, out var type))
				types[name] = type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
					.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
			return type ?? throw new ArgumentException("No component class named " + name);
		}

		internal static T FindComponent<T>() where T : Component =>
			objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}

		/// <summary>Calls the named message on one script, if it has it; an exception is logged, as the engine does.</summary>
		internal static void Send(MonoBehaviour m, string name, object arg = null)
		{
			var method = Method(m.GetType(), name);
			if (method == null) return;
			try
			{
				var result = method.Invoke(m, method.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine) StartCoroutine(m, routine);
			}
			catch (TargetInvocationException e) { Host.Fail(m, name, e.InnerException); }
		}

		internal static void SendAll(GameObject go, string name, object arg = null)
		{
			foreach (var m in go.components.OfType<MonoBehaviour>().ToList())
				if (m.awoken && !m.destroyed && go.activeInHierarchy) Send(m, name, arg);
		}

		static IEnumerable<MonoBehaviour> LiveScripts() =>
			objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>().ToList());

		static bool Live(MonoBehaviour m) => !m.destroyed && m.awoken && m.enabled && m.gameObject.activeInHierarchy;

		/// <summary>Main, then Start, for every live script that has not started, those made meanwhile too.</summary>
		static void StartPending()
		{
			List<MonoBehaviour> pending;
			while ((pending = LiveScripts().Where(m => !m.started && Live(m)).ToList()).Count > 0)
				foreach (var m in pending)
				{
					if (m.started || !Live(m)) continue;
					m.started = true;
					Send(m, "Main");
					Send(m, "Start");
				}
		}

		/// <summary>A frame message for the started scripts, after starting any made since the last one.</summary>
		static void CallAll(string name)
		{
			StartPending();
			foreach (var m in LiveScripts().ToList())
				if (m.started && Live(m)) Send(m, name);
		}

		internal static void Awaken(Component c)
		{
			if (!(c is MonoBehaviour m) || m.awoken) return;
			m.awoken = true;
			Send(m, "Awake");
			if (m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnEnable");
		}

		/// <summary>Brings freshly built or cloned objects to life, in order.</summary>
		internal static void Activate(IEnumerable<GameObject> created)
		{
			var list = created.ToList();
			foreach (var o in list) o.awoken = true;
			foreach (var o in list)
				if (o.activeInHierarchy) foreach (var c in o.components.ToList()) Awaken(c);
		}

		internal static Dictionary<GameObject, bool> ActiveStates(GameObject go) =>
			go.transform.Descendants().Select(t => t.gameObject).ToDictionary(o => o, o => o.activeInHierarchy);

		internal static void ActivationChanged(Dictionary<GameObject, bool> before)
		{
			foreach (var entry in before)
			{
				var o = entry.Key;
				if (!o.awoken || o.activeInHierarchy == entry.Value) continue;
				foreach (var m in o.components.OfType<MonoBehaviour>().ToList())
				{
					if (o.activeInHierarchy)
					{
						if (!m.awoken) Awaken(m);
						else if (m.enabled) Send(m, "OnEnable");
					}
					else if (m.awoken)
					{
						if (m.enabled) Send(m, "OnDisable");
						routines.RemoveAll(r => r.owner == m);
					}
				}
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject go)
			{
				// Every script of the tree hears OnDisable, then OnDestroy, before anything is gone.
				var tree = go.transform.Descendants().Reverse().Select(t => t.gameObject).ToList();
				var scripts = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.awoken).ToList();
				foreach (var m in scripts) if (m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnDisable");
				foreach (var m in scripts) { Send(m, "OnDestroy"); routines.RemoveAll(r => r.owner == m); }
				foreach (var g in tree)
				{
					foreach (var c in g.components) c.destroyed = true;
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parent = null;
			}
			else if (o is Component c && !(c is Transform)) { DestroyComponent(c); c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour m && m.awoken)
			{
				if (m.enabled && m.gameObject.activeInHierarchy) Send(m, "OnDisable");
				Send(m, "OnDestroy");
				routines.RemoveAll(r => r.owner == m);
			}
			c.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var r = new Routine { owner = owner, body = body, frame = Time.frameCount };
			if (Step(r)) routines.Add(r);
			return new Coroutine();
		}

		/// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
		static bool Step(Routine r)
		{
			bool more;
			try { more = r.body.MoveNext(); }
			catch (Exception e) { Host.Fail(r.owner, "coroutine", e); more = false; }
			if (!more) return false;
			r.wait = r.body.Current;
			if (r.wait is WaitForSeconds w) r.resumeAt = Time.time + w.seconds;
			return true;
		}

		/// <summary>
		/// Anything else yielded, a nested Coroutine included, resumes next frame; Unity waits for
		/// a yielded coroutine to finish.
		/// </summary>
		static bool Ready(Routine r) => r.wait switch
		{
			WaitForSeconds _ => Time.time >= r.resumeAt,
			AsyncOperation op => op.isDone,
			WWW www => www.isDone,
			_ => true,
		};

		static void RunCoroutines()
		{
			foreach (var r in routines.ToList())
			{
				if (!routines.Contains(r) || r.frame == Time.frameCount || !Ready(r)) continue;
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
				if (!Step(r)) routines.Remove(r);
			}
		}

		/// <summary>A load happens at the end of the frame; an asynchronous one a frame later.</summary>
		internal static void RequestLoad(string name, AsyncOperation op, bool async)
		{
			pendingScene = name;
			pendingLoad = op;
			pendingFrame = Time.frameCount + (async ? 1 : 0);
		}

		internal static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) { Debug.Log("Scene not registered: " + name); return; }
			foreach (var o in objects.ToList()) if (!o.transform.root.gameObject.keep) DestroyNow(o);
			int first = objects.Count, firstAsset = assets.Count;
			building = true;
			try { build(); }
			finally { building = false; }
			// As the serializer does on load: no [Serializable] field is left null.
			foreach (var o in objects.Skip(first).Concat(assets.Skip(firstAsset)))
				foreach (var c in o.components) Cloner.FillDefaults(c, 0);
			Activate(objects.Skip(first).ToList());
		}

		internal static void Frame()
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += FrameTime;
			float dt = FrameTime * Time.timeScale;
			fixedAccumulator += dt;
			for (int steps = 0; fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0; steps++)
			{
				if (steps == 100) { fixedAccumulator = 0; break; }
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				fixedAccumulator -= Time.fixedDeltaTime;
			}
			Time.deltaTime = dt;
			Time.time += dt;
			// No LateUpdate is sent here; Unity calls it after Update in each frame.
			CallAll("Update");
			RunCoroutines();
			GUI.BeginFrame();
			StartPending();
			// OnGUI is sent once per frame here; Unity may call it several times a frame, once per
			// GUI event.
			foreach (var m in LiveScripts().ToList())
				if (m.started && Live(m)) { GUI.BeginScript(m); Send(m, "OnGUI"); }
			foreach (var o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingScene != null && Time.frameCount >= pendingFrame)
			{
				var (name, op) = (pendingScene, pendingLoad);
				pendingScene = null;
				LoadScene(name);
				op.isDone = true;
			}
		}

		internal static void Broadcast(string name, object arg = null)
		{
			foreach (var m in LiveScripts().ToList()) if (m.awoken && !m.destroyed) Send(m, name, arg);
		}
	}
}
