// Stand-in for the Facebook SDK's FB: sign-in and Graph answers from the JSON file named by FB.DataFile ("me", "friends", "invitable_friends", scores).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		// Path of the JSON file holding {"me":{id,name,...,score}, "friends":[...], "invitable_friends":[...], "cancelLogins":N}; set by the host.
		// The first N login dialogs of a run are answered as cancelled by the user.
		public static string DataFile;

		private static Dictionary<string, object> data;
		private static string dataPath;
		private static int loginDialogs;
		private static int appRequests;

		// The session the SDK keeps on the device between starts, as the native SDK does.
		private static string SessionFile
		{
			get { return Path.Combine(Application.persistentDataPath, "FacebookSession.txt"); }
		}

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			if (AccessToken.CurrentAccessToken == null && File.Exists(SessionFile))
			{
				string[] session = File.ReadAllLines(SessionFile);
				AccessToken.CurrentAccessToken = new AccessToken(session[0], session[1]);
			}
			Debug.Log("FB: initialized" + (IsLoggedIn ? ", session of " + AccessToken.CurrentAccessToken.UserId : ""));
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			FacebookResult result;
			Dictionary<string, object> me = Me();
			Dictionary<string, object> d = Data();
			loginDialogs++;
			if (d != null && d.ContainsKey("cancelLogins") && loginDialogs <= Convert.ToInt32(d["cancelLogins"]))
				result = new FacebookResult(new Dictionary<string, object> { { "cancelled", true } });
			else if (me == null || !me.ContainsKey("id"))
				result = FacebookResult.Failure("No Facebook user: FB.DataFile has no \"me\"");
			else
			{
				AccessToken.CurrentAccessToken = new AccessToken("EAAB" + Guid.NewGuid().ToString("N"), me["id"].ToString());
				File.WriteAllLines(SessionFile, new[] { AccessToken.CurrentAccessToken.TokenString, AccessToken.CurrentAccessToken.UserId });
				Dictionary<string, object> reply = new Dictionary<string, object>();
				reply["access_token"] = AccessToken.CurrentAccessToken.TokenString;
				reply["user_id"] = AccessToken.CurrentAccessToken.UserId;
				reply["granted_permissions"] = permissions == null ? new List<string>() : new List<string>(permissions);
				result = new FacebookResult(reply, AccessToken.CurrentAccessToken);
			}
			Debug.Log("FB: login " + (result.Cancelled ? "cancelled" : result.Error ?? "as " + AccessToken.CurrentAccessToken.UserId));
			// The callback runs before LogInWithReadPermissions returns, and no dialog is shown.
			// The SDK calls back only after the user closes its login dialog.
			if (callback != null)
				callback(result);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			File.Delete(SessionFile);
			Debug.Log("FB: logged out");
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			// The callback runs here, before API returns. The SDK calls it only after the Graph
			// request has finished, on a later frame.
			FacebookResult result = Graph(query, method, formData);
			Debug.Log("FB: " + method + " " + query + (result.Error != null ? " -> " + result.Error : ""));
			if (callback != null)
				callback(result);
		}

		// The request dialog: sent to the ids given, or to the friends the user picks in it (here none: it is closed).
		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			FacebookResult result;
			List<string> recipients = new List<string>();
			if (to != null)
			{
				foreach (string id in to)
				{
					if (!string.IsNullOrEmpty(id))
						recipients.Add(id);
				}
			}
			if (!IsLoggedIn)
				result = FacebookResult.Failure("An active access token must be used to send an app request.");
			else if (recipients.Count == 0)
				result = new FacebookResult(new Dictionary<string, object> { { "cancelled", true } });
			else
			{
				appRequests++;
				Dictionary<string, object> reply = new Dictionary<string, object> { { "request", (1000000000L + appRequests).ToString() }, { "to", recipients } };
				result = new FacebookResult(reply);
			}
			Debug.Log("FB: app request titled \"" + title + "\" \"" + message + "\" data \"" + data + "\" filters " + Json.Serialize(filters)
				+ " max " + maxRecipients + " -> " + result.RawResult);
			if (callback != null)
				callback(result);
		}

		private static Dictionary<string, object> Data()
		{
			if (data == null || dataPath != DataFile)
			{
				dataPath = DataFile;
				data = null;
				if (!string.IsNullOrEmpty(DataFile) && File.Exists(DataFile))
					data = Json.Deserialize(File.ReadAllText(DataFile)) as Dictionary<string, object>;
			}
			return data;
		}

		private static Dictionary<string, object> Me()
		{
			Dictionary<string, object> d = Data();
			return d == null ? null : d.ContainsKey("me") ? d["me"] as Dictionary<string, object> : null;
		}

		private static List<object> Users(string list)
		{
			Dictionary<string, object> d = Data();
			object users;
			return d != null && d.TryGetValue(list, out users) && users is List<object> ? (List<object>)users : new List<object>();
		}

		private static FacebookResult Graph(string query, HttpMethod method, IDictionary<string, string> formData)
		{
			if (!IsLoggedIn)
				return FacebookResult.Failure("An active access token must be used to query information about the current user.");
			Dictionary<string, object> me = Me();
			if (me == null)
				return FacebookResult.Failure("No Facebook user: FB.DataFile has no \"me\"");
			string path = query;
			Dictionary<string, string> args = new Dictionary<string, string>();
			int q = query.IndexOf('?');
			if (q >= 0)
			{
				path = query.Substring(0, q);
				foreach (string pair in query.Substring(q + 1).Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
						args[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
			}
			string[] parts = path.Trim('/').Split('/');
			Dictionary<string, object> user = FindUser(parts[0] == "me" ? AccessToken.CurrentAccessToken.UserId : parts[0]);
			string fields = args.ContainsKey("fields") ? args["fields"] : null;
			int limit = args.ContainsKey("limit") ? int.Parse(args["limit"]) : int.MaxValue;
			if (parts.Length == 1 && user != null && method == HttpMethod.GET)
				return new FacebookResult(Fields(user, fields ?? "id,name"));
			if (parts.Length == 2 && parts[1] == "scores")
				return Scores(user, method, formData);
			if (parts.Length == 2 && user == me && method == HttpMethod.GET && (parts[1] == "friends" || parts[1] == "invitable_friends"))
				return new FacebookResult(Edge(Users(parts[1]), fields ?? "id,name", limit));
			return FacebookResult.Failure("Unsupported " + method + " request: " + query);
		}

		private static Dictionary<string, object> FindUser(string id)
		{
			Dictionary<string, object> me = Me();
			if (me != null && id == Convert.ToString(me["id"]))
				return me;
			foreach (object u in Users("friends"))
			{
				Dictionary<string, object> friend = u as Dictionary<string, object>;
				if (friend != null && friend.ContainsKey("id") && Convert.ToString(friend["id"]) == id)
					return friend;
			}
			return null;
		}

		// GET <user>/scores gives that user's score, GET app/scores (or APPID/scores) the scores of everyone with the app,
		// POST me/scores {"score"} stores a new score for the signed-in user.
		private static FacebookResult Scores(Dictionary<string, object> user, HttpMethod method, IDictionary<string, string> formData)
		{
			Dictionary<string, object> me = Me();
			if (method == HttpMethod.POST)
			{
				long score;
				if (user != me || formData == null || !formData.ContainsKey("score") || !long.TryParse(formData["score"], out score))
					return FacebookResult.Failure("(#100) A score must be posted for the current user");
				me["score"] = score;
				return new FacebookResult(new Dictionary<string, object> { { "success", true } });
			}
			List<object> players = new List<object>();
			if (user != null)
				players.Add(user);
			else
			{
				players.Add(me);
				players.AddRange(Users("friends"));
			}
			List<object> entries = new List<object>();
			foreach (object p in players)
			{
				Dictionary<string, object> player = p as Dictionary<string, object>;
				if (player == null || !player.ContainsKey("score"))
					continue;
				Dictionary<string, object> who = new Dictionary<string, object> { { "id", Convert.ToString(player["id"]) }, { "name", player.ContainsKey("name") ? player["name"] : null } };
				entries.Add(new Dictionary<string, object> { { "user", who }, { "score", player["score"] } });
			}
			entries.Sort((a, b) => Convert.ToInt64(((Dictionary<string, object>)b)["score"]).CompareTo(Convert.ToInt64(((Dictionary<string, object>)a)["score"])));
			return new FacebookResult(new Dictionary<string, object> { { "data", entries } });
		}

		private static Dictionary<string, object> Edge(List<object> users, string fields, int limit)
		{
			List<object> page = new List<object>();
			foreach (object u in users)
			{
				if (page.Count >= limit)
					break;
				if (u is Dictionary<string, object>)
					page.Add(Fields((Dictionary<string, object>)u, fields));
			}
			Dictionary<string, object> summary = new Dictionary<string, object> { { "total_count", users.Count } };
			return new Dictionary<string, object> { { "data", page }, { "summary", summary } };
		}

		// Field list as Graph takes it: "id,name,picture.width(100),friends.limit(100).fields(first_name,id)".
		private static Dictionary<string, object> Fields(Dictionary<string, object> user, string fields)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (string field in SplitFields(fields))
			{
				string name = Regex.Match(field, @"^[^.(]*").Value;
				if (name == "picture" && !user.ContainsKey("picture"))
				{
					Dictionary<string, object> pic = new Dictionary<string, object> { { "url", "https://graph.facebook.com/" + user["id"] + "/picture" }, { "is_silhouette", false } };
					result[name] = new Dictionary<string, object> { { "data", pic } };
				}
				else if (name == "friends" && user == Me())
				{
					Match limit = Regex.Match(field, @"\.limit\((\d+)\)");
					Match sub = Regex.Match(field, @"\.fields\((.*)\)");
					result[name] = Edge(Users("friends"), sub.Success ? sub.Groups[1].Value : "id,name", limit.Success ? int.Parse(limit.Groups[1].Value) : int.MaxValue);
				}
				else if (user.ContainsKey(name) && name != "score")
					result[name] = name == "id" ? Convert.ToString(user[name]) : user[name];
			}
			return result;
		}

		private static List<string> SplitFields(string fields)
		{
			List<string> list = new List<string>();
			int depth = 0;
			int start = 0;
			for (int i = 0; i <= fields.Length; i++)
			{
				if (i == fields.Length || (fields[i] == ',' && depth == 0))
				{
					if (i > start)
						list.Add(fields.Substring(start, i - start).Trim());
					start = i + 1;
				}
				else if (fields[i] == '(')
					depth++;
				else if (fields[i] == ')')
					depth--;
			}
			return list;
		}
	}
}
