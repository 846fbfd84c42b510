// Stand-in for Unity's physics: box overlaps of enabled colliders each fixed step, reported as trigger and collision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		internal static readonly HashSet<Collider> s_Colliders = new HashSet<Collider>();
		static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		internal static void Forget(Collider c)
		{
			s_Colliders.Remove(c);
			s_Touching.RemoveWhere(p => p.Item1 == c || p.Item2 == c);
		}

		static bool Overlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax)
		{
			return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
		}

		internal static void Step()
		{
			List<Collider> live = s_Colliders.Where(c => !c.m_Destroyed && c.enabled && c.gameObject.m_Scene.live &&
				c.gameObject.activeInHierarchy).ToList();
			var boxes = live.ToDictionary(c => c, c => c.WorldBox());
			var bodies = live.ToDictionary(c => c, c => c.attachedRigidbody);
			var now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in live.Where(c => bodies[c] != null))
			{
				foreach (Collider b in live)
				{
					if (a == b || (bodies[b] != null && bodies[b] == bodies[a])) continue;
					if (bodies[b] != null && b.GetInstanceID() < a.GetInstanceID()) continue;
					(Vector3 min, Vector3 max) ba = boxes[a], bb = boxes[b];
					if (Overlap(ba.min, ba.max, bb.min, bb.max)) now.Add((a, b));
				}
			}
			foreach ((Collider, Collider) pair in now)
			{
				bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
				if (!s_Touching.Contains(pair)) Report(pair, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger);
				else if (!trigger) Report(pair, "OnCollisionStay", false);
			}
			foreach ((Collider, Collider) pair in s_Touching.Where(p => !now.Contains(p)).ToList())
			{
				bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
				if (!pair.Item1.m_Destroyed && !pair.Item2.m_Destroyed) Report(pair, trigger ? "OnTriggerExit" : "OnCollisionExit", trigger);
			}
			s_Touching.Clear();
			s_Touching.UnionWith(now);
		}

		static void Report((Collider a, Collider b) pair, string message, bool trigger)
		{
			Send(pair.a, pair.b, message, trigger);
			if (!pair.a.m_Destroyed && !pair.b.m_Destroyed) Send(pair.b, pair.a, message, trigger);
		}

		static void Send(Collider self, Collider other, string message, bool trigger)
		{
			if (self.m_Destroyed || other.m_Destroyed || !self.gameObject.activeInHierarchy) return;
			object arg = trigger ? (object)other : new Collision(other);
			self.gameObject.Deliver(message, arg, true);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
			{
				body.gameObject.Deliver(message, arg, true);
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal virtual (Vector3 min, Vector3 max) WorldBox()
		{
			Vector3 p = transform.position;
			return (p, p);
		}

		protected (Vector3, Vector3) Box(Vector3 center, Vector3 size)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3(center.x + size.x * ((i & 1) == 0 ? -0.5f : 0.5f), center.y + size.y * ((i & 2) == 0 ? -0.5f : 0.5f),
					center.z + size.z * ((i & 4) == 0 ? -0.5f : 0.5f));
				Vector3 w = m.MultiplyPoint3x4(corner);
				min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
				max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
			}
			return (min, max);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override (Vector3 min, Vector3 max) WorldBox() { return Box(center, size); }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity = Vector3.zero;
	}

	public class Collision
	{
		readonly Collider m_Collider;

		internal Collision(Collider other) { m_Collider = other; }

		public Collider collider { get { return m_Collider; } }
		public GameObject gameObject { get { return m_Collider.gameObject; } }
		public Transform transform { get { return m_Collider.transform; } }
	}
}
