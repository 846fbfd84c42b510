// Stand-in for the Facebook SDK's result interfaces, with the one result class that carries them.
using System.Collections.Generic;
using MiniJSON;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult { }

	public interface IAppRequestResult : IResult { }

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	internal class FacebookResult : IGraphResult, IAppRequestResult, ILoginResult
	{
		public string Error { get; private set; }
		public string RawResult { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public bool Cancelled { get; private set; }
		public AccessToken AccessToken { get; private set; }

		// The reply is serialized and parsed again, so callers get JSON-shaped copies, never the stored data.
		internal FacebookResult(Dictionary<string, object> reply, AccessToken token = null)
		{
			RawResult = Json.Serialize(reply);
			ResultDictionary = Json.Deserialize(RawResult) as Dictionary<string, object>;
			Cancelled = reply.ContainsKey("cancelled");
			AccessToken = token;
		}

		internal static FacebookResult Failure(string message)
		{
			Dictionary<string, object> error = new Dictionary<string, object> { { "message", message }, { "type", "OAuthException" } };
			FacebookResult r = new FacebookResult(new Dictionary<string, object> { { "error", error } });
			r.Error = message;
			return r;
		}
	}
}
