// Stand-in for the Unity player loop: object registry, scenes, lifecycle order, coroutines, Invoke and the frame step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the registry of created GameObjects and scripts and drives their lifecycle. A script
	/// is woken (Awake, then OnEnable) once its object is live and active, unless it belongs to a
	/// scene being built or an Instantiate group; those objects wake together when the build or
	/// group ends, and enabling a script queues its Start for the next RunStarts. Frame runs the
	/// starts, as many fixed steps as game time allows, Update, coroutines, invokes, LateUpdate,
	/// timed destroys and queued scene loads. Script methods are looked up by name through
	/// reflection and cached per type and name.
	/// </summary>
	public static class Runtime
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<SceneLoad> s_SceneLoads = new List<SceneLoad>();
		static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static readonly List<List<GameObject>> s_Deferred = new List<List<GameObject>>();

		internal static readonly SceneData AssetScene = new SceneData("Assets", false);
		internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad", true);
		internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
		internal static SceneData s_ActiveScene;
		static SceneData s_Building;
		static int s_AssetScope;

		public static int frameCount;
		static long s_Stamp;

		internal static long NextStamp() { return ++s_Stamp; }

		static int s_Requests;

		/// Network requests under way; while there are some, the host lets game time run at the wall clock's pace.
		public static int RequestsInFlight { get { return System.Threading.Volatile.Read(ref s_Requests); } }

		public static void RequestStarted() { System.Threading.Interlocked.Increment(ref s_Requests); }

		public static void RequestEnded() { System.Threading.Interlocked.Decrement(ref s_Requests); }

		/// When the object or the latest of its parents was last switched on: the panel shown last is the one in front.
		public static long ShownAt(GameObject go)
		{
			long latest = 0;
			for (Transform t = go.transform; t != null; t = t.parent) latest = Math.Max(latest, t.gameObject.m_ShownAt);
			return latest;
		}
		public static bool QuitRequested;

		/// The scene builders, by scene name; the host registers them.
		public static void RegisterScene(string name, Action build) { s_SceneBuilders[name] = build; }

		/// Objects created inside the scope are assets (prefabs): no lifecycle, not found by Find.
		public static IDisposable AssetScope()
		{
			s_AssetScope++;
			return new Scope(() => s_AssetScope--);
		}

		sealed class Scope : IDisposable
		{
			readonly Action m_Exit;
			public Scope(Action exit) { m_Exit = exit; }
			public void Dispose() { m_Exit(); }
		}

		internal static SceneData SceneForNewObject()
		{
			if (s_AssetScope > 0) return AssetScene;
			if (s_Building != null) return s_Building;
			if (s_ActiveScene == null)
			{
				s_ActiveScene = new SceneData("Untitled", true);
				s_Scenes.Add(s_ActiveScene);
			}
			return s_ActiveScene;
		}

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
			if (s_Deferred.Count > 0) s_Deferred[s_Deferred.Count - 1].Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return s_Objects.ToList().Where(go => !go.m_Destroyed && go.m_Scene.live);
		}

		internal static IEnumerable<GameObject> ObjectsIn(SceneData scene)
		{
			return s_Objects.Where(go => !go.m_Destroyed && go.m_Scene == scene);
		}

		static bool Live(GameObject go) { return go.m_Scene.live && !go.m_Destroyed; }

		// ---- lifecycle -------------------------------------------------------------------------

		internal static void ComponentAdded(Component c)
		{
			if (c is Collider col) Physics.s_Colliders.Add(col);
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			s_Behaviours.Add(mb);
			GameObject go = c.gameObject;
			if (s_Deferred.Count > 0 && s_Deferred.Any(l => l.Contains(go))) return;
			if (Live(go) && !Deferring(go) && go.activeInHierarchy) Wake(mb);
		}

		static bool Deferring(GameObject go) { return s_Building != null && go.m_Scene == s_Building; }

		/// Awake (once) then OnEnable when enabled, as Unity does when a script becomes active.
		static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMagic(mb, "Awake");
			}
			if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled && !mb.m_OnEnableCalled) EnableNow(mb);
		}

		static void EnableNow(MonoBehaviour mb)
		{
			mb.m_OnEnableCalled = true;
			if (!mb.m_Started && !s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
			CallMagic(mb, "OnEnable");
		}

		static void DisableNow(MonoBehaviour mb)
		{
			if (!mb.m_OnEnableCalled) return;
			mb.m_OnEnableCalled = false;
			CallMagic(mb, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (!Live(go) || Deferring(go)) return;
			if (s_Deferred.Any(l => l.Contains(go))) return;
			foreach (Transform t in go.transform.GetComponentsInChildren<Transform>(true))
			{
				GameObject g = t.gameObject;
				if (g.activeInHierarchy != active) continue;
				foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList())
				{
					if (active) Wake(mb);
					else
					{
						DisableNow(mb);
						StopCoroutines(mb, c => true);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || !Live(mb.gameObject) || Deferring(mb.gameObject) || !mb.gameObject.activeInHierarchy) return;
			if (enabled) Wake(mb);
			else DisableNow(mb);
		}

		static void AwakeAll(IEnumerable<GameObject> objects)
		{
			foreach (GameObject go in objects.ToList())
			{
				if (go.m_Destroyed || !go.activeInHierarchy || !go.m_Scene.live) continue;
				foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
				{
					if (go.activeInHierarchy) Wake(mb);
				}
			}
		}

		/// Creates objects with their Awake held back until the whole group is built (Instantiate).
		internal static void BeginDefer() { s_Deferred.Add(new List<GameObject>()); }

		internal static void EndDefer()
		{
			List<GameObject> list = s_Deferred[s_Deferred.Count - 1];
			s_Deferred.RemoveAt(s_Deferred.Count - 1);
			if (s_Building == null || list.All(go => go.m_Scene != s_Building)) AwakeAll(list);
		}

		internal static void SceneChanged(GameObject go, SceneData scene)
		{
			bool wasLive = go.m_Scene.live;
			foreach (Transform t in go.transform.GetComponentsInChildren<Transform>(true)) t.gameObject.m_Scene = scene;
			if (!wasLive && scene.live && !Deferring(go)) AwakeAll(go.transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject));
		}

		internal static void RootChanged(GameObject go, bool isRoot) { }

		internal static void MoveToDontDestroy(GameObject root)
		{
			if (root.m_Scene == AssetScene) return;
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.m_Scene = DontDestroyScene;
		}

		// ---- destroy ---------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToList()) DestroyComponent(c);
				go.m_Destroyed = true;
				if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
				s_Objects.Remove(go);
			}
			else if (obj is Transform t)
			{
				// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
				// to destroy a Transform component and logs an error.
				DestroyNow(t.gameObject);
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (c.gameObject.activeInHierarchy) DisableNow(mb);
				if (mb.m_Awoken) CallMagic(mb, "OnDestroy");
				StopCoroutines(mb, x => true);
				CancelInvokes(mb, null);
				s_Behaviours.Remove(mb);
				s_PendingStart.Remove(mb);
			}
			if (c is Collider col) Physics.Forget(col);
			c.m_Destroyed = true;
		}

		// ---- reflection ------------------------------------------------------------------------

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		/// Calls a script method; an exception is logged as Unity's console does, and the loop goes on.
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				if (args != null && m.GetParameters().Length == 1 && args[0] != null &&
				    !m.GetParameters()[0].ParameterType.IsInstanceOfType(args[0]))
				{
					args = new[] { Convert.ChangeType(args[0], m.GetParameters()[0].ParameterType) };
				}
				if (args == null && m.GetParameters().Length == 1)
				{
					Type pt = m.GetParameters()[0].ParameterType;
					args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
				}
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void CallMagic(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return;
			object result = Call(mb, m, arg == null ? null : new[] { arg });
			if (result is IEnumerator routine && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, name);
		}

		// ---- coroutines ------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine(owner, routine, methodName);
			s_Coroutines.Add(co);
			co.Step();
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == owner && which(c)).ToList()) c.Stop();
		}

		static void ResumeCoroutines(Coroutine.Phase phase)
		{
			foreach (Coroutine c in s_Coroutines.ToList())
			{
				if (!c.m_Done && c.Ready(phase)) c.Step();
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- invoke ----------------------------------------------------------------------------

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time, rate;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.OrderBy(i => i.time).ToList())
			{
				if (!s_Invokes.Contains(e) || e.time > Time.time) continue;
				if (e.owner.m_Destroyed)
				{
					s_Invokes.Remove(e);
					continue;
				}
				if (e.rate > 0f) e.time += e.rate;
				else s_Invokes.Remove(e);
				MethodInfo m = FindMethod(e.owner.GetType(), e.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else Call(e.owner, m, null);
			}
		}

		// ---- scenes ----------------------------------------------------------------------------

		sealed class SceneLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation op;
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			var load = new SceneLoad { name = name, additive = additive, op = new AsyncOperation() };
			s_SceneLoads.Add(load);
			return load.op;
		}

		/// Builds a scene now: its builder creates the objects, then they are woken together.
		public static void LoadSceneNow(string name, bool additive)
		{
			if (!s_SceneBuilders.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (SceneData old in s_Scenes.ToList())
				{
					foreach (GameObject go in ObjectsIn(old).Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
					old.live = false;
					s_Scenes.Remove(old);
				}
			}
			var scene = new SceneData(name, false);
			s_Scenes.Add(scene);
			if (!additive || s_ActiveScene == null || !s_Scenes.Contains(s_ActiveScene)) s_ActiveScene = scene;
			SceneData outer = s_Building;
			s_Building = scene;
			try
			{
				build();
			}
			finally
			{
				s_Building = outer;
			}
			scene.live = true;
			AwakeAll(ObjectsIn(scene));
		}

		static void RunSceneLoads()
		{
			while (s_SceneLoads.Count > 0)
			{
				SceneLoad load = s_SceneLoads[0];
				s_SceneLoads.RemoveAt(0);
				LoadSceneNow(load.name, load.additive);
				load.op.Complete();
			}
		}

		// ---- the frame -------------------------------------------------------------------------

		static List<MonoBehaviour> Running()
		{
			return s_Behaviours.Where(mb => !mb.m_Destroyed && mb.m_Started && mb.enabled && Live(mb.gameObject) &&
				mb.gameObject.activeInHierarchy).ToList();
		}

		static void RunStarts()
		{
			while (s_PendingStart.Count > 0)
			{
				MonoBehaviour mb = s_PendingStart[0];
				s_PendingStart.RemoveAt(0);
				if (mb.m_Destroyed || mb.m_Started || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.m_Started = true;
				CallMagic(mb, "Start");
			}
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in Running())
			{
				if (!mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy) CallMagic(mb, name);
			}
		}

		/// One frame of the player loop, Unity's order.
		public static void Frame()
		{
			frameCount++;
			Time.BeginFrame();
			RunStarts();
			while (Time.NextFixedStep())
			{
				CallAll("FixedUpdate");
				Physics.Step();
				ResumeCoroutines(Coroutine.Phase.FixedUpdate);
				Time.EndFixedStep();
			}
			RunStarts();
			Input.BeginFrame();
			CallAll("Update");
			ResumeCoroutines(Coroutine.Phase.Update);
			RunInvokes();
			CallAll("LateUpdate");
			ResumeCoroutines(Coroutine.Phase.EndOfFrame);
			RunDestroys();
			RunSceneLoads();
			PlayerPrefs.Flush();
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in s_Destroys.ToList())
			{
				if (d.Value > Time.time) continue;
				s_Destroys.Remove(d);
				DestroyNow(d.Key);
			}
		}

		/// Sends OnApplicationPause(paused) to every active script, as the player does when the app goes to the background.
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Running()) CallMagic(mb, "OnApplicationPause", paused);
		}

		internal static void ApplicationQuit()
		{
			foreach (MonoBehaviour mb in Running()) CallMagic(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		internal static Object CloneAsset(Object original)
		{
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			Cloner.CopyFields(original, copy, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
