/*
 * Static analytics front end with shared static state: user properties, an event buffer filled
 * between begin and end calls, and purchase tracking. Events follow the order EventDataBegin, then
 * optional EventSetName and EventAddData, then EventDataEnd; a call out of that order logs a
 * warning and changes nothing. Begin resets the name to a default and clears the payload. End here
 * only marks the event as ended. Game purchases go to the UA tracker and in-app purchases go to
 * AppsFlyer.
 */
using UA;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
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
		/// A single state shared by every caller, so only one event can be open at a time.
		/// </summary>
		static EventState eventState = EventState.None;

		public static void AddUserProperty(string key, string data="")
		{
			// Do nothing if property exists
			if (userPropertyPayload.ContainsKey(key))
				return;
			// Add new property
			userPropertyPayload.Add(key, data);
		}

		/// <summary>
		/// Discards all stored properties, so GetUserProperty returns empty strings afterwards
		/// until they are added again.
		/// </summary>
		public static void UpdateUserProperties()
		{
			if (userPropertyPayload.Count == 0)
				return;
			userPropertyPayload.Clear();
		}

		/// <summary>
		/// Unknown keys give an empty string rather than an exception.
		/// </summary>
		public static string GetUserProperty(string key)
		{
			if (!userPropertyPayload.ContainsKey(key))
				return string.Empty;
			return userPropertyPayload[key];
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
				// The default name stays in place unless EventSetName is called before End.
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
				eventState = EventState.Ended;
				break;
			}
		}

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

			// A repeated key overwrites the earlier value, so the payload holds one value per key.
			if (payload.ContainsKey(key))
			{
				payload[key] = val;
			} else {
				payload.Add(key, val);
			}
		}

		/// <summary>
		/// The currency "coin" is reported with an empty currency string; any other currency is
		/// passed through unchanged.
		/// </summary>
		public static void Purchase(string key, string currency, int cost, int quantity)
		{
			if (currency == "coin")
				UA.Analytics.Instance.TrackPurchase(key, string.Empty, cost, quantity);
			else
				UA.Analytics.Instance.TrackPurchase(key, currency, cost, quantity);
		}

		public static void InAppPurchase(int quantity, string productId, double productPrice, string currency)
		{
			// The currency code is set on AppsFlyer before the purchase event, which carries the
			// price as text.
			AppsFlyer.setCurrencyCode(currency);
			AppsFlyer.trackEvent("purchase", productPrice.ToString());
		}
	}
}
