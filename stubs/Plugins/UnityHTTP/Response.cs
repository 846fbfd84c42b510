// Stand-in for UnityHTTP's HTTP.Response: status and body of a reply.
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status;
		private readonly byte[] bytes;

		internal Response(int status, byte[] bytes)
		{
			this.status = status;
			this.bytes = bytes;
		}

		public string Text
		{
			get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
		}
	}
}
