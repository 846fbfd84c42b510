// Stand-in for Prime31's ResultLogger demo helper: prints an object (JSON for dictionaries and lists).
using System.Collections;
using UnityEngine;

public static class ResultLogger
{
	public static void logObject(object result)
	{
		Debug.Log(result is IDictionary || result is IList ? MiniJSON.Json.Serialize(result) : (result == null ? "null" : result.ToString()));
	}
}
