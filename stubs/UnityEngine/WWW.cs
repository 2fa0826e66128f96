// Stands in for Unity's WWW and WWWForm: a GET (or file read) on a worker thread; form fields URL-encoded.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public sealed class WWW
	{
		private static HttpClient http = new HttpClient();
		private string url;
		private byte[] bytes;
		private string error;
		private volatile bool done;

		public WWW(string url)
		{
			this.url = url;
			Thread worker = new Thread(Fetch);
			worker.IsBackground = true;
			worker.Start();
		}

		private void Fetch()
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					bytes = File.ReadAllBytes(uri.LocalPath);
				}
				else
				{
					HttpResponseMessage response = http.GetAsync(uri).Result;
					bytes = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
			done = true;
		}

		internal bool isDone
		{
			get { return done; }
		}

		// The downloaded image, or null while loading, on error or when nothing came.
		public Texture2D texture
		{
			get { return done && error == null && bytes != null && bytes.Length > 0 ? new Texture2D(bytes) : null; }
		}
	}

	public sealed class WWWForm
	{
		private StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0)
			{
				fields.Append('&');
			}
			fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value));
		}

		// The body as application/x-www-form-urlencoded.
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(fields.ToString()); }
		}
	}
}
