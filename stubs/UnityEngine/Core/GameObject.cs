// Stand-in for UnityEngine.GameObject (Unity 4 API): components, activation, tags, lookup by name/tag, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isTemplate;
		string m_tag = "Untagged";
		int m_layer;

		public GameObject() : this("New Game Object", false) { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			if (components != null)
				foreach (Type t in components)
					AddComponent(t);
		}

		internal GameObject(string name, bool template)
		{
			this.name = name;
			m_isTemplate = template;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			EngineLoop.RegisterGameObject(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return m_tag; }
			// Any string is stored, and a null or empty one becomes "Untagged" in this stub,
			// whereas Unity reports an error when assigned a tag that is not defined in its tag
			// manager.
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return m_layer; }
			// This stub stores any value with no range check, whereas Unity logs an error and
			// keeps the old layer for values outside 0 to 31.
			set { m_layer = value; }
		}

		/// <summary>
		/// This stub does a plain string comparison, whereas Unity also logs an error when the tag
		/// is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return m_tag == tag; }

		// ---- activation ----

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed) return false;
				Transform p = m_transform.m_parent;
				return m_activeSelf && (p == null || p.m_gameObject.activeInHierarchy);
			}
		}

		// Unity 4 (obsolete): reads as activeInHierarchy, writes as SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			EngineLoop.ChangeActive(this, () => m_activeSelf = value);
		}

		public void SetActiveRecursively(bool state)
		{
			EngineLoop.ChangeActive(this, () => SetSelfRecursive(this, state));
		}

		static void SetSelfRecursive(GameObject go, bool state)
		{
			go.m_activeSelf = state;
			foreach (Transform child in go.m_transform.m_children.ToArray())
				SetSelfRecursive(child.m_gameObject, state);
		}

		// ---- components ----

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(string type)
		{
			if (string.IsNullOrEmpty(type)) return null;
			foreach (Component c in m_components)
				if (!c.m_destroyed && c.GetType().Name == type) return c;
			foreach (Component c in m_components)
				for (Type t = c.GetType().BaseType; t != null; t = t.BaseType)
					if (!c.m_destroyed && t.Name == type) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
			return list.ToArray();
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (c is T && !c.m_destroyed) list.Add((T)c);
			return list.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			return FindInChildren(this, type);
		}

		static Component FindInChildren(GameObject go, Type type)
		{
			if (!go.activeInHierarchy) return null;
			Component c = go.GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in go.m_transform.m_children)
			{
				c = FindInChildren(child.m_gameObject, type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentInChildren(typeof(T)) as T;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(this, type, includeInactive, list);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<Component> list = new List<Component>();
			CollectInChildren(this, typeof(T), includeInactive, list);
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)list[i];
			return result;
		}

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
			foreach (Transform child in go.m_transform.m_children)
				CollectInChildren(child.m_gameObject, type, includeInactive, list);
		}

		public Component AddComponent(Type componentType)
		{
			if (m_destroyed) return null;
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type '" + (componentType == null ? "null" : componentType.Name) + "'");
				return null;
			}
			if (componentType == typeof(Transform)) return m_transform;
			foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)a;
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			}
			Component c = AttachNew(componentType);
			if (!m_isTemplate) EngineLoop.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return AddComponent(typeof(T)) as T;
		}

		public Component AddComponent(string className)
		{
			Type t = EngineLoop.FindType(className, typeof(Component));
			if (t == null)
			{
				Debug.LogError("AddComponent asking for invalid type '" + className + "'");
				return null;
			}
			return AddComponent(t);
		}

		// Creates and attaches a component without any callbacks (used by AddComponent, Instantiate and the prefab reader).
		internal Component AttachNew(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			EngineLoop.RegisterComponent(c);
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			bool wasLive = activeInHierarchy;
			EngineLoop.DestroyComponentCallbacks(c, wasLive);
			m_components.Remove(c);
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			EngineLoop.DestroyGameObject(this);
		}

		// ---- Unity 4 shortcuts ----

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// ---- lookup ----

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in EngineLoop.SceneGameObjects())
					if (go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? "" : path.Substring(slash + 1);
			foreach (GameObject go in EngineLoop.SceneGameObjects())
			{
				if (go.name != first || (rooted && go.m_transform.m_parent != null)) continue;
				Transform t = rest.Length == 0 ? go.m_transform : go.m_transform.Find(rest);
				if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>
		/// A tag that is not defined simply finds nothing and gives null in this stub, unlike
		/// Unity, which throws a UnityException.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.SceneGameObjects())
				if (go.m_tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// A tag that is not defined likewise gives an empty array here, where Unity throws a
		/// UnityException.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineLoop.SceneGameObjects())
				if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = EngineLoop.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.m_parent)
				received |= EngineLoop.SendMessageTo(t.m_gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			if (!go.activeInHierarchy) return false;
			bool received = EngineLoop.SendMessageTo(go, methodName, parameter);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				received |= Broadcast(child.m_gameObject, methodName, parameter);
			return received;
		}
	}
}
