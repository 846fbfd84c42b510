// Stand-in for Unity's GameObject: components, activation, tags, Find and SendMessage by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal long m_ShownAt = Runtime.NextStamp();
		internal SceneData m_Scene;
		string m_Tag = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Scene = Runtime.SceneForNewObject();
			var t = new Transform();
			t.Attach(this);
			m_Components.Add(t);
			Runtime.Register(this);
			foreach (Type c in components) AddComponent(c);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }

		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return m_Tag; }
			// Any string is stored, so an undefined tag is accepted and CompareTag only tests
			// string equality. In Unity, setting or comparing a tag that is not defined in the
			// project's tag list raises an error.
			set { m_Tag = value; }
		}

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					if (!t.gameObject.m_ActiveSelf) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (value) m_ShownAt = Runtime.NextStamp();
			bool after = activeInHierarchy;
			if (before != after) Runtime.ActiveChanged(this, after);
		}

		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			Cloner.SerializationDefaults(c);
			c.Attach(this);
			m_Components.Add(c);
			Runtime.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			return m_Components.FirstOrDefault(c => !c.m_Destroyed && c.GetType().Name == type);
		}

		public Component[] GetComponents(Type type)
		{
			return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return transform.GetComponentInChildren<T>(includeInactive); }

		public Component GetComponentInChildren(Type type) { return transform.GetComponentInChildren(type, false); }

		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Runtime.SceneObjects())
				{
					if (go.transform.parent != null || go.name != rootName) continue;
					Transform found = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			return Runtime.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Deliver(methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in transform.GetComponentsInChildren<Transform>(false))
			{
				received |= t.gameObject.Deliver(methodName, parameter, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		/// Calls methodName on every MonoBehaviour of this object; returns whether one had it.
		internal bool Deliver(string methodName, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = Runtime.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { value };
				if (ps.Length > 1) continue;
				object result = Runtime.Call(c, m, args);
				if (result is System.Collections.IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
			}
			return received;
		}
	}
}
