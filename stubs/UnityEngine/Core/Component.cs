// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity 4 API): attached to a GameObject, shortcuts and messaging forward to it.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }

		internal override string GetNameInternal() { return m_gameObject != null ? m_gameObject.name : ""; }
		internal override void SetNameInternal(string value) { if (m_gameObject != null) m_gameObject.name = value; }

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool active
		{
			get { return m_gameObject.active; }
			set { m_gameObject.active = value; }
		}

		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		// Unity 4 shortcuts
		public Collider collider { get { return m_gameObject.collider; } }
		public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Animation animation { get { return m_gameObject.animation; } }
		public NetworkView networkView { get { return m_gameObject.networkView; } }
		public ParticleEmitter particleEmitter { get { return m_gameObject.particleEmitter; } }
		public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public Component GetComponentInChildren(Type t) { return m_gameObject.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type t) { return m_gameObject.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_gameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { m_gameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }

		// ---- engine-side hooks (for the stand-in's own component kinds) ----

		// Called once a frame, after LateUpdate, for every live component whose object is active in the scene.
		internal virtual void InternalUpdate() { }
		// Called when the component becomes active and enabled in the scene, and when it stops being so.
		internal virtual void InternalEnable() { }
		internal virtual void InternalDisable() { }
		// Called when the component is destroyed.
		internal virtual void InternalDestroy() { }

		// Whether the component counts as enabled (Behaviour/Collider/Renderer may say no).
		internal virtual bool IsEnabledInternal { get { return true; } }

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			if (m_gameObject != null && !m_gameObject.m_destroyed)
				m_gameObject.RemoveComponent(this);
			else
				EngineLoop.DestroyComponentCallbacks(this, m_gameObject != null && m_gameObject.activeInHierarchy);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				bool wasLive = IsLive;
				m_enabled = value;
				bool live = IsLive;
				if (wasLive != live) EngineLoop.EnabledChanged(this, live);
			}
		}

		internal override bool IsEnabledInternal { get { return m_enabled; } }

		internal bool IsLive
		{
			get { return !m_destroyed && m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy && !m_gameObject.m_isTemplate; }
		}
	}
}
