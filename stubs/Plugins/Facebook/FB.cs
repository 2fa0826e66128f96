// Stand-in for the Facebook SDK's sign-in (Facebook.FB): no network, login always succeeds.
using System;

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

		public static void Login(string scope, FacebookDelegate callback)
		{
			loggedIn = true;
			Console.Out.WriteLine("FB: Login " + scope);
			if (callback != null)
			{
				callback(new FBResult("{\"is_logged_in\":true}", null));
			}
		}

		public static void Logout()
		{
			loggedIn = false;
			Console.Out.WriteLine("FB: Logout");
		}
	}
}
