// Stand-in for the AppsFlyer plug-in: records and prints each call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
	public static List<string> calls = new List<string>();

	public static void setCurrencyCode(string currencyCode)
	{
		Record("setCurrencyCode " + currencyCode);
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Record("trackEvent " + eventName + " " + eventValue);
	}

	static void Record(string call)
	{
		calls.Add(call);
		Console.Out.WriteLine("AppsFlyer: " + call);
	}
}
