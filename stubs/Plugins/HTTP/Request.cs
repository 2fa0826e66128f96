// Stand-in for UnityHTTP's HTTP.Request: a real HTTP request sent on a worker thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		public static bool LogAllRequests = false;
		public static bool VerboseLogging = false;

		static HttpClient client = new HttpClient();

		public string method;
		public string uri;
		public Response response;

		byte[] bytes;
		List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		volatile bool done = false;
		ManualResetEvent finished = new ManualResetEvent(false);

		// Polled once a frame: as in the player, up to a frame (1/30 s) of real time passes between polls.
		public bool isDone
		{
			get { if (!done) { finished.WaitOne(33); } return done; }
		}

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		// The form's fields are the body, sent with the form's content type whatever the method.
		public Request(string method, string uri, WWWForm form)
		{
			this.method = method;
			this.uri = uri;
			bytes = form.data;
			AddHeader("Content-Type", "application/x-www-form-urlencoded");
		}

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		// Starts the request; isDone turns true when it ends. On a connection failure response
		// stays null.
		public void Send()
		{
			done = false;
			finished.Reset();
			response = null;
			ThreadPool.QueueUserWorkItem(delegate(object state) { Run(); });
		}

		void Run()
		{
			string log;
			try
			{
				HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri);
				if (bytes != null)
				{
					msg.Content = new ByteArrayContent(bytes);
				}
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
					{
						msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				HttpResponseMessage res = client.Send(msg);
				Response r = new Response();
				r.status = (int)res.StatusCode;
				r.bytes = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				response = r;
				log = "NET: " + method + " " + uri + " " + r.status + (VerboseLogging ? " " + r.Text : "");
			}
			catch (Exception e)
			{
				log = "NET: " + method + " " + uri + " failed: " + e.Message;
			}
			if (LogAllRequests || response == null)
			{
				Console.Out.WriteLine(log);
			}
			done = true;
			finished.Set();
		}
	}
}
