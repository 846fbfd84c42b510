// Stand-in for Unity's coroutine machinery: Coroutine, the yield instructions and AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		bool m_Done;
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress is only ever 0 before completion and 1 after it. Unity's AsyncOperation also
		/// reports values in between while the operation runs.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		internal void Complete() { m_Done = true; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, FixedUpdate, EndOfFrame }

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_MethodName;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		int m_Frame;
		float m_WakeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Root = routine;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		internal void Stop() { m_Done = true; }

		internal bool Ready(Phase phase)
		{
			if (m_Owner.m_Destroyed || !m_Owner.gameObject.activeInHierarchy)
			{
				m_Done = true;
				return false;
			}
			object w = m_Wait;
			if (w is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Update) return false;
			if (w is WaitForSeconds) return Time.time >= m_WakeTime;
			if (w is Coroutine c) return c.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			if (w is WWW www) return www.isDone;
			return Runtime.frameCount > m_Frame;
		}

		/// Runs the routine to its next yield.
		internal void Step()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					more = false;
					m_Stack.Clear();
					m_Done = true;
					return;
				}
				if (m_Done) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
					{
						m_Done = true;
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					m_Stack.Push(nested);
					continue;
				}
				m_Wait = current;
				m_Frame = Runtime.frameCount;
				if (current is WaitForSeconds ws) m_WakeTime = Time.time + ws.m_Seconds;
				return;
			}
		}
	}

}
