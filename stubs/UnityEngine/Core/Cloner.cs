// Stand-in for Unity's serialization-based cloning (Unity 4 behaviour): Instantiate copies serialized fields, remapping references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 7;
		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Dictionary<Type, FieldInfo[]> s_serializedFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_allFields = new Dictionary<Type, FieldInfo[]>();

		// ---- GameObject ----

		internal static GameObject CloneGameObject(GameObject src, Vector3? position, Quaternion? rotation, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			Transform st = src.m_transform;
			Transform rt = root.m_transform;
			rt.m_localPosition = position ?? st.position;
			rt.m_localRotation = rotation ?? st.rotation;
			rt.m_localScale = st.m_localScale;
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyComponent(p.Key, p.Value, map);
			EngineLoop.AwakeHierarchy(root);
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.m_activeSelf = src.m_activeSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			map[src.m_transform] = dst.m_transform;
			Transform t = dst.m_transform;
			t.m_localPosition = src.m_transform.m_localPosition;
			t.m_localRotation = src.m_transform.m_localRotation;
			t.m_localScale = src.m_transform.m_localScale;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = dst.AttachNew(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_transform.m_children)
				if (!child.m_gameObject.m_destroyed) CloneTree(child.m_gameObject, t, map, pairs);
			return dst;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
		{
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).m_enabled = sb.m_enabled;
			if (IsEngineType(src.GetType()))
			{
				Dictionary<object, object> visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				foreach (FieldInfo f in AllFields(src.GetType()))
					f.SetValue(dst, DeepCopy(f.GetValue(src), map, visited));
				return;
			}
			foreach (FieldInfo f in SerializedFields(src.GetType()))
			{
				object value = SerializedCopy(f.GetValue(src), f.FieldType, map, 0);
				if (value != null || !f.FieldType.IsValueType) f.SetValue(dst, value);
			}
		}

		static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		// ---- other assets (Material, Texture, ...) ----

		internal static Object CloneAsset(Object original)
		{
			Object copy = (Object)s_memberwiseClone.Invoke(original, null);
			copy.m_instanceId = Object.NewInstanceId();
			copy.m_destroyQueued = false;
			copy.m_dontDestroyOnLoad = false;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			Dictionary<object, object> visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (FieldInfo f in AllFields(original.GetType()))
				f.SetValue(copy, DeepCopy(f.GetValue(original), map, visited));
			return copy;
		}

		// ---- field lists ----

		// Instance fields, most derived first, except those of the stand-in's own bookkeeping (Object, Component, Behaviour, MonoBehaviour).
		static FieldInfo[] AllFields(Type type)
		{
			FieldInfo[] result;
			lock (s_allFields)
				if (s_allFields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsLiteral) list.Add(f);
			result = list.ToArray();
			lock (s_allFields) s_allFields[type] = result;
			return result;
		}

		// Fields Unity serializes on a script or [Serializable] class: public or [SerializeField], not static/readonly/[NonSerialized].
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			lock (s_serializedFields)
				if (s_serializedFields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializableType(f.FieldType)) continue;
					list.Add(f);
				}
			result = list.ToArray();
			lock (s_serializedFields) s_serializedFields[type] = result;
			return result;
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = t.GetGenericArguments()[0];
				return !e.IsArray && IsSerializableType(e);
			}
			if (t.IsValueType) return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
			if (t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && !IsEngineType(t) && t.Assembly != typeof(object).Assembly;
		}

		// ---- copies ----

		// Unity's serialized copy: by value; Object references remapped into the clone; a null string, array,
		// list or [Serializable] class comes out as "", empty or a fresh instance, as after Unity's serialization.
		internal static object SerializedCopy(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object o = value as Object;
				if ((object)o == null) return null;
				Object mapped;
				if (map != null && map.TryGetValue(o, out mapped)) return mapped;
				return o;
			}
			if (type.IsPrimitive || type.IsEnum) return value;
			if (type == typeof(string)) return value ?? "";
			if (type.IsValueType) return value;
			if (depth > MaxDepth) return null;
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				Array src = value as Array;
				Array dst = Array.CreateInstance(et, src == null ? 0 : src.Length);
				for (int i = 0; src != null && i < src.Length; i++)
					dst.SetValue(SerializedCopy(src.GetValue(i), et, map, depth + 1), i);
				return dst;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				IList dst = (IList)Activator.CreateInstance(type);
				IList src = value as IList;
				if (src != null)
					foreach (object e in src)
						dst.Add(SerializedCopy(e, et, map, depth + 1));
				return dst;
			}
			Type rt = value != null ? value.GetType() : type;
			object copy = NewInstance(rt);
			if (copy == null) return value;
			foreach (FieldInfo f in SerializedFields(rt))
			{
				object v = value == null ? null : f.GetValue(value);
				object c = SerializedCopy(v, f.FieldType, map, depth + 1);
				if (c != null || !f.FieldType.IsValueType) f.SetValue(copy, c);
			}
			return copy;
		}

		static object NewInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
			catch (Exception) { return null; }
		}

		// Copy of an engine component's state: everything by value except Objects (remapped or shared) and delegates.
		static object DeepCopy(object value, Dictionary<Object, Object> map, Dictionary<object, object> visited)
		{
			if (value == null) return null;
			Object o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is Type || value is MemberInfo) return value;
			if (t.IsValueType) return value;
			object done;
			if (visited.TryGetValue(value, out done)) return done;
			if (value is Array)
			{
				Array src = (Array)value;
				Array dst = (Array)src.Clone();
				visited[value] = dst;
				if (!t.GetElementType().IsPrimitive && src.Rank == 1)
					for (int i = 0; i < src.Length; i++) dst.SetValue(DeepCopy(src.GetValue(i), map, visited), i);
				return dst;
			}
			if (value is IDictionary && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary dst = (IDictionary)Activator.CreateInstance(t);
				visited[value] = dst;
				foreach (DictionaryEntry e in (IDictionary)value)
					dst[DeepCopy(e.Key, map, visited)] = DeepCopy(e.Value, map, visited);
				return dst;
			}
			if (value is IList && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IList dst = (IList)Activator.CreateInstance(t);
				visited[value] = dst;
				foreach (object e in (IList)value) dst.Add(DeepCopy(e, map, visited));
				return dst;
			}
			object copy = s_memberwiseClone.Invoke(value, null);
			visited[value] = copy;
			foreach (FieldInfo f in AllFields(t))
				f.SetValue(copy, DeepCopy(f.GetValue(value), map, visited));
			return copy;
		}
	}
}
