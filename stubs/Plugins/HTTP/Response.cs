// Stand-in for UnityHTTP's HTTP.Response.
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status = 200;
		internal byte[] bytes;

		public string Text
		{
			get { return (bytes == null) ? null : Encoding.UTF8.GetString(bytes); }
		}
	}
}
