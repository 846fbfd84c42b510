// Stand-in for Unity's Java bridge: there is no Java here, so a Java class answers only if a stand-in registered it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// Java class stand-ins by class name: (object, method, arguments) -> result.
		public static readonly Dictionary<string, Func<AndroidJavaObject, string, object[], object>> Classes =
			new Dictionary<string, Func<AndroidJavaObject, string, object[], object>>();

		public readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Invoke("<init>", args);
		}

		protected object Invoke(string method, object[] args)
		{
			if (Classes.TryGetValue(className, out Func<AndroidJavaObject, string, object[], object> handler)) return handler(this, method, args);
			Debug.Log("AndroidJavaObject: no Java class " + className + " for " + method);
			return null;
		}

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

		public T Call<T>(string methodName, params object[] args) { return (T)(Invoke(methodName, args) ?? default(T)); }

		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args) { return (T)(Invoke(methodName, args) ?? default(T)); }

		public T GetStatic<T>(string fieldName) { return (T)(Invoke(fieldName, new object[0]) ?? default(T)); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public class AssetBundle : Object { }
}
