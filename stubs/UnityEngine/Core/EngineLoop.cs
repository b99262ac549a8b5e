// Stand-in for Unity's player loop (Unity 4 behaviour): object registry, magic-method calls, activation, messages, Invoke, coroutines, end-of-frame destroy and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class EngineLoop
	{
		internal const int WaitNextFrame = 0;
		internal const int WaitSeconds = 1;
		internal const int WaitFixed = 2;
		internal const int WaitEndOfFrame = 3;
		internal const int WaitWWW = 4;
		internal const int WaitAsync = 5;
		internal const int WaitCoroutine = 6;

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeatRate;
			public bool cancelled;
		}

		sealed class DestroyEntry
		{
			public Object obj;
			public float time;
		}

		static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		static readonly List<Component> s_components = new List<Component>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<DestroyEntry> s_destroyQueue = new List<DestroyEntry>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<string, Type> s_typeCache = new Dictionary<string, Type>();

		static string s_pendingLevel;
		static int s_pendingLevelIndex = -1;
		static bool s_pendingAdditive;
		static AsyncOperation s_pendingLevelOp;
		static bool s_quitHandled;

		// ---- registry ----

		internal static void RegisterGameObject(GameObject go) { s_gameObjects.Add(go); }

		internal static void RegisterComponent(Component c)
		{
			s_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) s_behaviours.Add(mb);
		}

		internal static IEnumerable<GameObject> SceneGameObjects()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
				if (!go.m_destroyed && !go.m_isTemplate) yield return go;
		}

		// Live scene objects of a type (active ones only, as Unity's FindObjectsOfType), in creation order.
		internal static List<Object> FindSceneObjects(Type type)
		{
			List<Object> list = new List<Object>();
			if (type == null) return list;
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				foreach (GameObject go in s_gameObjects)
					if (!go.m_destroyed && !go.m_isTemplate && go.activeInHierarchy) list.Add(go);
			}
			foreach (Component c in s_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c) && c.m_gameObject != null && !c.m_gameObject.m_isTemplate && c.m_gameObject.activeInHierarchy)
					list.Add(c);
			return list;
		}

		// A type by short or full name from any loaded assembly, assignable to baseType.
		internal static Type FindType(string name, Type baseType)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string key = baseType.FullName + ":" + name;
			Type found;
			lock (s_typeCache)
				if (s_typeCache.TryGetValue(key, out found)) return found;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || (t.Name != name && t.FullName != name)) continue;
					if (!baseType.IsAssignableFrom(t)) continue;
					if (found == null || t.Namespace == null) found = t;
				}
			}
			if (found != null)
				lock (s_typeCache) s_typeCache[key] = found;
			return found;
		}

		// ---- magic methods ----

		// Methods of that name on the most derived type that declares one (private ones included), up to MonoBehaviour.
		static MethodInfo[] FindMethods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] result;
			lock (s_methodCache)
				if (s_methodCache.TryGetValue(key, out result)) return result;
			result = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				List<MethodInfo> found = new List<MethodInfo>();
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) found.Add(mi);
				if (found.Count > 0)
				{
					result = found.ToArray();
					break;
				}
			}
			lock (s_methodCache) s_methodCache[key] = result;
			return result;
		}

		static MethodInfo PickMethod(MethodInfo[] methods, bool hasValue, object value)
		{
			MethodInfo zero = null, one = null;
			foreach (MethodInfo mi in methods)
			{
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 0)
				{
					if (zero == null) zero = mi;
					continue;
				}
				Type pt = ps[0].ParameterType;
				bool fits = value == null || pt.IsInstanceOfType(value) || (value is IConvertible && typeof(IConvertible).IsAssignableFrom(pt));
				if (fits && one == null) one = mi;
			}
			if (hasValue) return one ?? zero ?? methods[0];
			return zero ?? one ?? methods[0];
		}

		internal static bool HasMethod(MonoBehaviour mb, string name)
		{
			return FindMethods(mb.GetType(), name).Length > 0;
		}

		// Calls a method found by name; an exception is logged and swallowed; a returned IEnumerator runs as a coroutine.
		internal static bool CallMethod(MonoBehaviour mb, string name, object value, bool hasValue, bool runEnumerator)
		{
			MethodInfo[] methods = FindMethods(mb.GetType(), name);
			if (methods.Length == 0) return false;
			MethodInfo mi = PickMethod(methods, hasValue, value);
			object ret = Invoke(mb, mi, value, hasValue);
			IEnumerator routine = ret as IEnumerator;
			if (routine != null && runEnumerator && !mb.m_destroyed)
				StartCoroutine(mb, routine, name);
			return true;
		}

		static object Invoke(MonoBehaviour mb, MethodInfo mi, object value, bool hasValue)
		{
			ParameterInfo[] ps = mi.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				object arg = value;
				if (!hasValue || arg == null)
					arg = pt.IsValueType ? Activator.CreateInstance(pt) : null;
				else if (!pt.IsInstanceOfType(arg))
				{
					try { arg = Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture); }
					catch (Exception)
					{
						Debug.LogError("Failed to call function " + mi.Name + " of class " + mb.GetType().Name + "\nCalling function " + mi.Name + " with the wrong type of argument.");
						return null;
					}
				}
				args = new object[] { arg };
			}
			try
			{
				return mi.Invoke(mb, args);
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

		static void Call(MonoBehaviour mb, string name)
		{
			CallMethod(mb, name, null, false, true);
		}

		static void SafeEngineCall(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- activation ----

		// Runs the change, then the Awake/OnEnable/OnDisable that follow from activeInHierarchy changes under go.
		internal static void ChangeActive(GameObject go, Action change)
		{
			if (go == null || go.m_isTemplate || go.m_destroyed)
			{
				change();
				return;
			}
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(go, subtree);
			bool[] before = new bool[subtree.Count];
			for (int i = 0; i < subtree.Count; i++) before[i] = subtree[i].activeInHierarchy;
			change();
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject g = subtree[i];
				if (g.m_destroyed) continue;
				bool now = g.activeInHierarchy;
				if (now == before[i]) continue;
				if (now) ActivateObject(g);
				else DeactivateObject(g);
			}
		}

		static void CollectSubtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_transform.m_children)
				CollectSubtree(child.m_gameObject, list);
		}

		static void ActivateObject(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed || !go.activeInHierarchy) continue;
				ActivateComponent(c);
			}
		}

		static void DeactivateObject(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed) continue;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					if (mb.m_awoken && mb.m_enabled) Call(mb, "OnDisable");
					StopCoroutines(mb, null);
				}
				else if (c.IsEnabledInternal)
					SafeEngineCall(c.InternalDisable);
			}
		}

		// The component's object just became active in the scene (or the component was added to an active one).
		static void ActivateComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(mb, "Awake");
				if (c.m_destroyed || !c.m_gameObject.activeInHierarchy) return;
			}
			if (c.IsEnabledInternal) EnableComponent(c);
		}

		static void EnableComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				SafeEngineCall(c.InternalEnable);
				return;
			}
			Call(mb, "OnEnable");
			if (!mb.m_started && !mb.m_startQueued && !mb.m_destroyed)
			{
				mb.m_startQueued = true;
				s_pendingStart.Add(mb);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.m_gameObject.activeInHierarchy) ActivateComponent(c);
		}

		internal static void EnabledChanged(Behaviour b, bool live)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (live)
			{
				if (mb != null && !mb.m_awoken) ActivateComponent(b);
				else EnableComponent(b);
			}
			else if (mb != null) Call(mb, "OnDisable");
			else SafeEngineCall(b.InternalDisable);
		}

		// Instantiate: wakes every component of the new hierarchy that is active.
		internal static void AwakeHierarchy(GameObject root)
		{
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(root, subtree);
			foreach (GameObject g in subtree)
				if (!g.m_destroyed && g.activeInHierarchy) ActivateObject(g);
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float t)
		{
			DestroyEntry e = new DestroyEntry();
			e.obj = obj;
			e.time = Time.time + Math.Max(0f, t);
			obj.m_destroyQueued = true;
			s_destroyQueue.Add(e);
		}

		internal static void DestroyComponentCallbacks(Component c, bool goLive)
		{
			if (c.m_destroyed || c.m_destroying) return;
			c.m_destroying = true;
			MonoBehaviour mb = c as MonoBehaviour;
			bool template = c.m_gameObject != null && c.m_gameObject.m_isTemplate;
			if (mb != null)
			{
				if (!template)
				{
					if (goLive && mb.m_awoken && mb.m_enabled) Call(mb, "OnDisable");
					if (mb.m_awoken) Call(mb, "OnDestroy");
				}
				StopCoroutines(mb, null);
				CancelInvoke(mb, null);
			}
			else if (!template)
			{
				if (goLive && c.IsEnabledInternal) SafeEngineCall(c.InternalDisable);
				SafeEngineCall(c.InternalDestroy);
			}
			c.m_destroyed = true;
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed || go.m_destroying) return;
			go.m_destroying = true;
			bool live = go.activeInHierarchy;
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (!child.m_gameObject.m_destroyed) DestroyGameObject(child.m_gameObject);
			foreach (Component c in go.m_components.ToArray())
				if (!(c is Transform)) DestroyComponentCallbacks(c, live);
			go.m_transform.m_destroyed = true;
			Transform parent = go.m_transform.m_parent;
			if (parent != null) parent.m_children.Remove(go.m_transform);
			go.m_destroyed = true;
		}

		static void RunDestroyQueue(bool all)
		{
			if (s_destroyQueue.Count == 0) return;
			List<DestroyEntry> due = new List<DestroyEntry>();
			foreach (DestroyEntry e in s_destroyQueue)
				if (all || e.time <= Time.time) due.Add(e);
			foreach (DestroyEntry e in due)
			{
				s_destroyQueue.Remove(e);
				if (!e.obj.m_destroyed) e.obj.DestroyNow();
			}
		}

		// ---- messages ----

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			if (go == null || go.m_destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				if (CallMethod(mb, methodName, value, value != null, true)) received = true;
			}
			return received;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeatRate)
		{
			if (mb.m_destroyed) return;
			if (!HasMethod(mb, method))
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			InvokeEntry e = new InvokeEntry();
			e.owner = mb;
			e.method = method;
			e.time = Time.time + Math.Max(0f, time);
			e.repeatRate = repeatRate;
			s_invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			foreach (InvokeEntry e in s_invokes)
				if (e.owner == (object)mb && (method == null || e.method == method)) e.cancelled = true;
			s_invokes.RemoveAll(e => e.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			foreach (InvokeEntry e in s_invokes)
				if (!e.cancelled && e.owner == (object)mb && (method == null || e.method == method)) return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.m_destroyed) { e.cancelled = true; continue; }
				if (e.time > Time.time) continue;
				if (e.repeatRate > 0f) e.time += e.repeatRate;
				else if (e.repeatRate == 0f) e.time = Time.time + 1e-6f;
				else e.cancelled = true;
				CallMethod(e.owner, e.method, null, false, false);
			}
			s_invokes.RemoveAll(e => e.cancelled);
		}

		// ---- coroutines ----

		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
		{
			MethodInfo[] methods = FindMethods(mb.GetType(), name);
			MethodInfo mi = methods.Length == 0 ? null : PickMethod(methods, value != null, value);
			if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			return Invoke(mb, mi, value, value != null) as IEnumerator;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (mb.m_destroyed) return null;
			if (mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy || mb.m_gameObject.m_isTemplate)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = mb;
			co.m_routine = routine;
			co.m_methodName = methodName;
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, string methodName)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.m_owner == (object)mb && (methodName == null || co.m_methodName == methodName))
				{
					co.m_done = true;
					s_coroutines.Remove(co);
				}
		}

		static void Step(Coroutine co)
		{
			if (co.m_done || co.m_running) return;
			if (co.m_owner.m_destroyed)
			{
				End(co, false);
				return;
			}
			bool moved;
			co.m_running = true;
			try
			{
				moved = co.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				moved = false;
			}
			co.m_running = false;
			if (co.m_done) return;
			if (!moved)
			{
				End(co, true);
				return;
			}
			object y = co.m_routine.Current;
			co.m_readyFrame = Time.frameCount + 1;
			co.m_waitOn = null;
			if (y is WaitForSeconds)
			{
				co.m_waitKind = WaitSeconds;
				co.m_resumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForFixedUpdate) co.m_waitKind = WaitFixed;
			else if (y is WaitForEndOfFrame)
			{
				co.m_waitKind = WaitEndOfFrame;
				co.m_readyFrame = Time.frameCount;
			}
			else if (y is WWW)
			{
				co.m_waitKind = WaitWWW;
				co.m_waitOn = y;
			}
			else if (y is AsyncOperation)
			{
				co.m_waitKind = WaitAsync;
				co.m_waitOn = y;
			}
			else if (y is Coroutine)
			{
				Coroutine inner = (Coroutine)y;
				if (inner.m_done) co.m_waitKind = WaitNextFrame;
				else
				{
					co.m_waitKind = WaitCoroutine;
					co.m_waitOn = inner;
					inner.m_waiters.Add(co);
				}
			}
			else co.m_waitKind = WaitNextFrame;
		}

		static void End(Coroutine co, bool resumeWaiters)
		{
			co.m_done = true;
			s_coroutines.Remove(co);
			if (!resumeWaiters) return;
			foreach (Coroutine w in co.m_waiters.ToArray())
				if (!w.m_done && w.m_waitOn == co) Step(w);
			co.m_waiters.Clear();
		}

		static void RunCoroutines(int kind)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_running) continue;
				if (co.m_owner.m_destroyed) { End(co, false); continue; }
				bool ready;
				switch (co.m_waitKind)
				{
					case WaitNextFrame: ready = kind == WaitNextFrame && co.m_readyFrame <= Time.frameCount; break;
					case WaitSeconds: ready = kind == WaitNextFrame && co.m_readyFrame <= Time.frameCount && Time.time >= co.m_resumeTime; break;
					case WaitFixed: ready = kind == WaitFixed && co.m_readyFrame <= Time.frameCount; break;
					case WaitEndOfFrame: ready = kind == WaitEndOfFrame; break;
					case WaitWWW: ready = kind == WaitNextFrame && ((WWW)co.m_waitOn).isDone; break;
					case WaitAsync: ready = kind == WaitNextFrame && ((AsyncOperation)co.m_waitOn).isDone; break;
					default: ready = false; break;
				}
				if (ready) Step(co);
			}
		}

		// ---- frame ----

		static IEnumerable<MonoBehaviour> LiveStarted()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.IsLive) yield return mb;
		}

		static void RunPendingStarts()
		{
			while (s_pendingStart.Count > 0)
			{
				MonoBehaviour[] batch = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_startQueued = false;
					if (mb.m_started || !mb.IsLive) continue;
					mb.m_started = true;
					Call(mb, "Start");
				}
			}
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in LiveStarted())
				if (!mb.m_destroyed && mb.IsLive && HasMethod(mb, name)) Call(mb, name);
		}

		internal static void RunFrame(float deltaTime)
		{
			WWW.WaitForNetwork(deltaTime);
			Time.Advance(deltaTime);

			RunPendingStarts();
			// FixedUpdate runs exactly once per frame, whatever deltaTime is. Unity runs it zero
			// or more times a frame, once for each fixed timestep that has elapsed.
			CallAll("FixedUpdate");
			RunCoroutines(WaitFixed);

			RunPendingStarts();
			CallAll("Update");
			RunInvokes();
			RunCoroutines(WaitNextFrame);
			CallAll("LateUpdate");

			foreach (Component c in s_components.ToArray())
				if (!(c is MonoBehaviour) && !c.m_destroyed && c.m_gameObject != null && !c.m_gameObject.m_isTemplate && c.m_gameObject.activeInHierarchy && c.IsEnabledInternal)
					SafeEngineCall(c.InternalUpdate);

			EngineHost.BeginGUIPass();
			// OnGUI gets one call per frame here. Unity calls it once or more a frame, for layout,
			// for repaint and for each input event.
			CallAll("OnGUI");
			EngineHost.EndGUIPass();

			RunCoroutines(WaitEndOfFrame);
			RunDestroyQueue(false);
			RunPendingLevel();
			// After Quit, frames keep running here once OnApplicationQuit has been sent, and
			// stopping is left to the host. Unity's player exits instead.
			if (Application.s_quitRequested && !s_quitHandled)
			{
				s_quitHandled = true;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (mb.IsLive && HasMethod(mb, "OnApplicationQuit")) Call(mb, "OnApplicationQuit");
			}
			Input.NextFrame();
			Compact();
		}

		static void Compact()
		{
			s_gameObjects.RemoveAll(go => go.m_destroyed);
			s_components.RemoveAll(c => c.m_destroyed);
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
			s_pendingStart.RemoveAll(mb => mb.m_destroyed);
		}

		// ---- levels ----

		internal static AsyncOperation RequestLevel(string name, int index, bool additive)
		{
			s_pendingLevel = name;
			s_pendingLevelIndex = index;
			s_pendingAdditive = additive;
			s_pendingLevelOp = new AsyncOperation();
			return s_pendingLevelOp;
		}

		internal static bool LevelPending { get { return s_pendingLevel != null; } }

		/// <summary>
		/// A non-additive load only destroys the old root objects and records the new level. No
		/// objects of the scene itself are created, unlike Unity, which loads the scene's content.
		/// The AsyncOperation completes at the end of this same frame, so its progress goes
		/// straight from 0 to 1.
		/// </summary>
		static void RunPendingLevel()
		{
			if (s_pendingLevel == null) return;
			string name = s_pendingLevel;
			int index = s_pendingLevelIndex;
			bool additive = s_pendingAdditive;
			AsyncOperation op = s_pendingLevelOp;
			s_pendingLevel = null;
			s_pendingLevelOp = null;
			if (!additive)
			{
				foreach (GameObject go in s_gameObjects.ToArray())
					if (!go.m_destroyed && !go.m_isTemplate && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad)
						go.DestroyNow();
				s_destroyQueue.RemoveAll(e => e.obj.m_destroyed);
				Application.SetLoadedLevel(name, index);
			}
			Compact();
			op.Finish();
			EngineHost.RaiseSceneLoaded(name);
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.IsLive && HasMethod(mb, "OnLevelWasLoaded"))
					CallMethod(mb, "OnLevelWasLoaded", Application.loadedLevel, true, true);
		}

		// ---- reset ----

		internal static void ResetAll()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
				if (!go.m_destroyed && go.m_transform.m_parent == null) go.DestroyNow();
			foreach (GameObject go in s_gameObjects) go.m_destroyed = true;
			foreach (Component c in s_components) c.m_destroyed = true;
			s_gameObjects.Clear();
			s_components.Clear();
			s_behaviours.Clear();
			s_pendingStart.Clear();
			s_destroyQueue.Clear();
			s_invokes.Clear();
			foreach (Coroutine co in s_coroutines) co.m_done = true;
			s_coroutines.Clear();
			s_pendingLevel = null;
			s_pendingLevelOp = null;
			s_quitHandled = false;
		}
	}
}
