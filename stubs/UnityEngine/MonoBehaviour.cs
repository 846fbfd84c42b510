// Stand-in for Unity's MonoBehaviour: coroutines and Invoke by name; the lifecycle is driven by Runtime.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_OnEnableCalled;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (m_Destroyed || gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Runtime.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Runtime.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			var routine = Runtime.Call(this, m, args) as IEnumerator;
			if (routine == null || m_Destroyed || !gameObject.activeInHierarchy) return null;
			return Runtime.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, c => c.m_MethodName == methodName); }

		public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutines(this, c => c.m_Root == routine); }

		public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(this, c => c == routine); }

		public void StopAllCoroutines() { Runtime.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Runtime.AddInvoke(this, methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Runtime.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke() { Runtime.CancelInvokes(this, null); }

		public void CancelInvoke(string methodName) { Runtime.CancelInvokes(this, methodName); }

		public bool IsInvoking(string methodName) { return Runtime.IsInvoking(this, methodName); }

		public bool IsInvoking() { return Runtime.IsInvoking(this, null); }
	}
}
