// Stand-in for Unity's Component and Behaviour: the shortcuts to the owning GameObject, and enabled.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject m_GameObject;

		internal virtual void Attach(GameObject go) { m_GameObject = go; }

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject.transform; } }

		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }

		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }

		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return transform.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }

		public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, parameter, options);
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Runtime.EnabledChanged(this, value);
			}
		}

	}
}
