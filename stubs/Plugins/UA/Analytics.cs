// Stand-in for the UA analytics SDK (UA.Analytics): records and prints each call.
using System;
using System.Collections.Generic;

namespace UA
{
	public class Analytics
	{
		static Analytics instance = new Analytics();

		public List<string> calls = new List<string>();

		public static Analytics Instance
		{
			get { return instance; }
		}

		public void TrackEvent(string eventName, string key, string value)
		{
			Record("TrackEvent " + eventName + " " + key + "=" + value);
		}

		public void TrackPurchase(string productId, string currency, int price, int quantity)
		{
			Record("TrackPurchase " + productId + " " + currency + " " + price + " x" + quantity);
		}

		void Record(string call)
		{
			calls.Add(call);
			Console.Out.WriteLine("UA: " + call);
		}
	}
}
