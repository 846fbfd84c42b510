// Stand-in for Unity's Object: names, null semantics once destroyed, Destroy, Instantiate and the Find helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId = 1;
		readonly int m_Id = s_NextId++;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name
		{
			// Still returns the name after Destroy; Unity throws a MissingReferenceException then.
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID() { return m_Id; }

		/// <summary>
		/// Gives the short type name, as in "Cube (GameObject)"; Unity includes the namespace:
		/// "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public override int GetHashCode() { return m_Id; }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Runtime.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Runtime.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) Runtime.MoveToDontDestroy(go.transform.root.gameObject);
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, false, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, null, false, position, rotation);
		}

		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false, null, null); }

		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			return Instantiate(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

		static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return Runtime.CloneAsset(original);
			GameObject copy = Cloner.Clone(source, parent, worldStays, pos, rot);
			if (original is Component c)
			{
				int index = source.m_Components.IndexOf(c);
				return copy.m_Components[index];
			}
			return copy;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Runtime.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) { list.Add(go); continue; }
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
				}
			}
			return list.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}
}
