// Stand-in for UnityEngine.Object (Unity 4 API): destroyed objects compare equal to null, Destroy at end of frame, Instantiate deep clone.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextInstanceId;

		internal int m_instanceId;
		internal bool m_destroyed;
		internal bool m_destroying;
		internal bool m_destroyQueued;
		internal bool m_dontDestroyOnLoad;
		string m_name = "";

		public Object()
		{
			m_instanceId = NewInstanceId();
		}

		internal static int NewInstanceId() { return System.Threading.Interlocked.Increment(ref s_nextInstanceId); }

		public string name
		{
			get { return GetNameInternal(); }
			set { SetNameInternal(value); }
		}

		internal virtual string GetNameInternal() { return m_name; }
		internal virtual void SetNameInternal(string value) { m_name = value ?? ""; }

		public int GetInstanceID() { return m_instanceId; }

		public override int GetHashCode() { return m_instanceId; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return this == o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// ---- destruction ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
				return;
			}
			obj.DestroyNow();
		}

		// Marks the object destroyed; GameObject and Component run their callbacks and detach.
		internal virtual void DestroyNow()
		{
			m_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			else
				target.m_dontDestroyOnLoad = true;
		}

		// ---- cloning ----

		public static Object Instantiate(Object original)
		{
			return InstantiateInternal(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return InstantiateInternal(original, position, rotation);
		}

		static Object InstantiateInternal(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
			{
				Debug.LogError("The thing you want to instantiate is null.");
				return null;
			}
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcComp != null) srcGo = srcComp.gameObject;
			if (srcGo != null)
			{
				Dictionary<Object, Object> map;
				GameObject clone = Cloner.CloneGameObject(srcGo, position, rotation, out map);
				if (srcComp != null) return map[srcComp];
				return clone;
			}
			Object copy = Cloner.CloneAsset(original);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// ---- lookup ----

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.FindSceneObjects(type))
				return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineLoop.FindSceneObjects(type).ToArray();
		}
	}
}
