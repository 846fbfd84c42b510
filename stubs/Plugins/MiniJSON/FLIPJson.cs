// Stand-in for the copy of MiniJSON that ships inside the FLIP SDK (FLIP.MiniJSON.Json); forwards to MiniJSON.Json.
namespace FLIP.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return global::MiniJSON.Json.Deserialize(json);
		}

		public static string Serialize(object obj)
		{
			return global::MiniJSON.Json.Serialize(obj);
		}
	}
}
