// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient; done when the reply is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Each WWW sends its request as soon as it is constructed, through one shared HttpClient with
	/// a 30 s timeout: as POST when there is body data, otherwise as GET. Send stores the body,
	/// headers and error off the main thread and counts itself in Runtime.RequestsInFlight.
	/// </summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		public readonly string url;
		readonly int m_SentFrame = Time.frameCount;

		public WWW(string url) : this(url, (byte[])null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
					{
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			m_Task = Send(request);
		}

		async Task Send(HttpRequestMessage request)
		{
			Runtime.RequestStarted();
			try
			{
				using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					lock (m_ResponseHeaders)
					{
						m_ResponseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (var h in response.Headers) m_ResponseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
						foreach (var h in response.Content.Headers) m_ResponseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					}
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				Runtime.RequestEnded();
			}
		}

		/// A reply travels over the network: it is in at the earliest in the frame after the one that sent the request.
		public bool isDone { get { return m_Task.IsCompleted && Time.frameCount > m_SentFrame; } }

		/// <summary>
		/// Reports only 0 or 1, whereas Unity reports partial download progress.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }

		public string error { get { return isDone ? m_Error : null; } }

		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Dictionary<string, string> responseHeaders
		{
			get { lock (m_ResponseHeaders) return new Dictionary<string, string>(m_ResponseHeaders); }
		}

		/// The picture is not decoded: a texture named after the address stands for it.
		public Texture2D texture { get { return new Texture2D(1, 1) { name = url }; } }

		public Texture2D textureNonReadable { get { return texture; } }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }

		/// <summary>
		/// Does nothing here, so the request keeps running, whereas Unity's Dispose aborts it.
		/// </summary>
		public void Dispose() { }
	}
}
