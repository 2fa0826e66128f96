// Stand-in for the Facebook SDK's sign-in (Facebook.FB): no network, login succeeds a frame later.
using System;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public static class FB
	{
		static bool loggedIn = false;

		public static bool IsLoggedIn
		{
			get { return loggedIn; }
		}

		// As the SDK does, the answer comes on a later frame, through the SDK's own object.
		public static void Login(string scope, FacebookDelegate callback)
		{
			Console.Out.WriteLine("FB: Login " + scope);
			new GameObject("UnityFacebookSDKPlugin").AddComponent<Answer>().callback = callback;
		}

		public static void Logout()
		{
			loggedIn = false;
			Console.Out.WriteLine("FB: Logout");
		}

		class Answer : MonoBehaviour
		{
			public FacebookDelegate callback;

			void Update()
			{
				loggedIn = true;
				if (callback != null)
				{
					callback(new FBResult("{\"is_logged_in\":true}", null));
				}
				Destroy(gameObject);
			}
		}
	}
}
