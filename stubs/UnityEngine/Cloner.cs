// Stand-in for Unity's Instantiate: a deep copy of a GameObject hierarchy with its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static GameObject Clone(GameObject source, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			var map = new Dictionary<Object, Object>();
			Runtime.BeginDefer();
			GameObject root;
			try
			{
				root = Copy(source, map);
				SceneData scene = parent != null ? parent.gameObject.m_Scene : Runtime.SceneForNewObject();
				if (scene == Runtime.AssetScene && parent == null) scene = Runtime.AssetScene;
				foreach (Transform t in root.transform.GetComponentsInChildren<Transform>(true)) t.gameObject.m_Scene = scene;
				foreach (KeyValuePair<Object, Object> pair in map.ToList())
				{
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
				}
				root.name = source.name + "(Clone)";
				if (parent != null) root.transform.SetParent(parent, worldStays);
				if (pos.HasValue) root.transform.position = pos.Value;
				if (rot.HasValue) root.transform.rotation = rot.Value;
			}
			finally
			{
				Runtime.EndDefer();
			}
			return root;
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform st = source.transform;
			go.transform.localPosition = st.localPosition;
			go.transform.localRotation = st.localRotation;
			go.transform.localScale = st.localScale;
			foreach (Component c in source.m_Components.Skip(1))
			{
				if (c.m_Destroyed) continue;
				map[c] = go.AddComponent(c.GetType());
			}
			foreach (Transform child in st.m_Children)
			{
				GameObject cc = Copy(child.gameObject, map);
				cc.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		/// The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized];
		/// the engine stand-in's own components keep all their state.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
				}
			}
			fields = list.ToArray();
			s_Fields[type] = fields;
			return fields;
		}

		/// Unity's serializer never leaves a serialized string, array, list or plain class null.
		internal static void SerializationDefaults(object target)
		{
			if (target.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (SerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					object inner = Activator.CreateInstance(t);
					SerializationDefaults(inner);
					f.SetValue(target, inner);
				}
			}
		}

		/// A plain class of the game's marked [Serializable]: Unity stores it inside the component.
		static bool SerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) &&
				!typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _:
					return value;
				case Array a:
					{
						Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
						for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
						return copy;
					}
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					{
						var copy = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in list) copy.Add(CopyValue(item, map));
						return copy;
					}
			}
			Type type = value.GetType();
			if (SerializableClass(type))
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
