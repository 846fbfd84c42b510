// Stand-in for UnityHTTP's HTTP.Request: a real HTTP request sent on a worker thread with HttpClient; the caller polls isDone.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		private static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });

		private readonly string method;
		private readonly Uri uri;
		private readonly byte[] bytes;
		private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public Response response;
		public Exception exception;
		private volatile bool finished;
		private int sentFrame;

		// A reply travels over the network: it is in at the earliest in the frame after the one that sent the request.
		public bool isDone { get { return finished && UnityEngine.Time.frameCount > sentFrame; } }

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		public Request(string method, string uri, byte[] bytes) : this(method, uri)
		{
			this.bytes = bytes;
		}

		public void SetHeader(string name, string value)
		{
			headers[name] = value;
		}

		// Any status is a response; only a failure to get one (no connection, timeout) sets exception.
		public void Send()
		{
			finished = false;
			sentFrame = UnityEngine.Time.frameCount;
			exception = null;
			response = null;
			UnityEngine.Runtime.RequestStarted();
			Task.Run(Run);
		}

		private async Task Run()
		{
			try
			{
				using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri))
				{
					if (bytes != null)
						msg.Content = new ByteArrayContent(bytes);
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
						{
							msg.Content.Headers.Remove(h.Key);
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage reply = await client.SendAsync(msg).ConfigureAwait(false))
						response = new Response((int)reply.StatusCode, await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				}
			}
			catch (Exception e)
			{
				exception = e;
			}
			UnityEngine.Runtime.RequestEnded();
			finished = true;
		}
	}
}
