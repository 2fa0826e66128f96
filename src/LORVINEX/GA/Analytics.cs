/*
 * Static analytics with the same begin, add and end event order as the LORVINEX class, but here
 * ending an event sends it to the UA tracker. State is static and shared: Begin sets a default
 * name and clears the payload, and SetName and AddData act only while an event is open. End sends
 * the event and then marks it ended. Calls made out of order log a warning and are otherwise
 * ignored. Purchases of both kinds are tracked through UA.
 */
using UA;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX.GA
{
	public static class Analytics
	{
		enum EventState
		{
			None,
			Began,
			Ended
		}

		static string eventName;
		static Dictionary<string, string> userPropertyPayload = new Dictionary<string, string>();
		static Dictionary<string, string> payload = new Dictionary<string, string>();
		/// <summary>
		/// One shared state, so a second Begin before End is refused rather than nesting.
		/// </summary>
		static EventState eventState = EventState.None;

		public static void EventSetName(string theEventName)// - (NSString*)theEventName
		{
			if(eventState != EventState.Began)
			{
				Debug.LogWarning("EventAddData called without calling begin");
				return;
			}

			eventName = theEventName;
		}

		public static void EventAddData(string key, string val)
		{
			if(eventState != EventState.Began)
			{
				Debug.LogWarning("EventAddData called without calling begin");
				return;
			}

			// A repeated key replaces the earlier value, so each key is sent once.
			if (payload.ContainsKey(key))
			{
				payload[key] = val;
			} else {
				payload.Add(key, val);
			}
		}

		public static void EventDataBegin()
		{
			switch(eventState)
			{
			case EventState.Began:
				// "EventDataBegin called more than once without ending"
				Debug.LogWarning("EventDataBegin called more than once without ending");
				break;

			case EventState.None:
			case EventState.Ended:
				eventState = EventState.Began;
				// Used as the event name when EventSetName is not called before End.
				eventName = "default_event"; // dummy name
				payload.Clear();
				break;
			}
		}

		public static void EventDataEnd()
		{
			switch(eventState)
			{
			case EventState.None:
			case EventState.Ended:
				// "EventDataEnd called without calling EventDataBegin"
				Debug.LogWarning("EventDataEnd called without calling EventDataBegin");
				break;

			default:
				// Each payload entry goes out as its own TrackEvent call under the same event
				// name. For example, two keys produce two calls; an event without data, one.
				foreach (KeyValuePair<string, string> keyVal in payload)
					UA.Analytics.Instance.TrackEvent(eventName, keyVal.Key, keyVal.Value);
				if (payload.Count == 0)
					UA.Analytics.Instance.TrackEvent(eventName, string.Empty, string.Empty);
				eventState = EventState.Ended;
				break;
			}
		}

		public static void InAppPurchase(int quantity, string productId, double productPrice, string currency)
		{
			// The price is cast to int, which drops the fraction: 4.99 is sent as 4.
			UA.Analytics.Instance.TrackPurchase(productId, currency, (int)productPrice, quantity);
		}

		public static void Purchase(string key, string currency, int cost, int quantity)
		{
			// The currency "coin" is sent as an empty currency; all others pass through.
			if (currency == "coin")
				UA.Analytics.Instance.TrackPurchase(key, string.Empty, cost, quantity);
				else
					UA.Analytics.Instance.TrackPurchase(key, currency, cost, quantity);
		}
	}
}
