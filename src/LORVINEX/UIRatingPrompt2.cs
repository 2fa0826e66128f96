/*
 * Second rating prompt: opens this app's store page and records that the player rated it.
 */
using UnityEngine;

namespace LORVINEX
{
	public class UIRatingPrompt2 : UIBase 
	{
		public void OnRateBtn()
		{
			string bundleID = "com.torrobex.lorvinex";
			// Falls back to the hard-coded bundle id when no PlayerSettings asset loads.
			DataPlayerSettings settings = Resources.Load<DataPlayerSettings>("PlayerSettings");
			if(settings != null)
			{
				bundleID = settings.GetBundleIdentifier();
			}
			string url = "market://details?id=" + bundleID;
			Util.Log(url);
			Application.OpenURL(url);
			UserDataMgr.RateRated();
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("complete.feedback.rate");
			GA.Analytics.EventDataEnd();
			Hide();
		}
	}
}
