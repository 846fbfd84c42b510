// Stand-in for Unity's Transform: the hierarchy and local/world position, rotation and scale with real matrix maths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Stores only the local position, rotation and scale, and works out the world values on each
	/// read by walking up the parent chain. The world setters convert through the parent's inverse
	/// matrix or inverse rotation. SetParent also reports scene and active-state changes to
	/// Runtime, so scripts under the moved object wake or disable.
	/// </summary>
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else Runtime.RootChanged(gameObject, false);
			m_Parent = p;
			if (p != null)
			{
				p.m_Children.Add(this);
				Runtime.SceneChanged(gameObject, p.gameObject.m_Scene);
			}
			else Runtime.RootChanged(gameObject, true);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive != isActive) Runtime.ActiveChanged(gameObject, isActive);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }

		public void DetachChildren()
		{
			foreach (Transform c in m_Children.ToList()) c.SetParent(null, true);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.m_Children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				return Vector3.Scale(p, localScale);
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		internal T FirstInChildren<T>(Type type, bool includeInactive) where T : class
		{
			if (!includeInactive && !gameObject.activeInHierarchy) return null;
			Component own = gameObject.GetComponent(type);
			if (own != null) return own as T;
			foreach (Transform c in m_Children)
			{
				T found = c.FirstInChildren<T>(type, includeInactive);
				if (found != null) return found;
			}
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)FirstInChildren<Component>(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return FirstInChildren<Component>(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(typeof(T), includeInactive, list);
			return list.ToArray();
		}

		void Collect<T>(Type type, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) return;
			foreach (Component c in gameObject.GetComponents(type)) list.Add((T)(object)c);
			foreach (Transform child in m_Children.ToList()) child.Collect(type, includeInactive, list);
		}

		public new T GetComponentInParent<T>()
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null && t.gameObject.activeInHierarchy) return (T)(object)c;
			}
			return default(T);
		}
	}
}
