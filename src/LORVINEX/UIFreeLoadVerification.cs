using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// The free-load screen (UIFreeLoadVerification_Lantevia) the main menu opens: shows the
	/// player's code, checks it with the platform, and lets the player start once closed.
	/// </summary>
	public class UIFreeLoadVerification : UIBase
	{
		public UILabel labelCode;
		public UILabel labelResult;

		// By TorrobexPlatformMgr.FreeCodeResult.
		private static string[] resultTexts = { StringConstants.StringUIFreeLoadNoText, StringConstants.StringUIFreeLoadCodeIncorrect,
			StringConstants.StringUIFreeLoadGiftDelivered1, StringConstants.StringUIFreeLoadGemsReceived1, StringConstants.StringUIFreeLoadGiftClaimed1 };

		public override void Show(Hashtable param)
		{
			base.Show(param);
			labelCode.text = PlayerPrefs.GetString("FreeLoadCode", "<CODE>");
		}

		public void OnCheckCode()
		{
			TorrobexPlatformMgr.Instance.apiCheckCode();
			StartCoroutine(CheckCodeCR());
		}

		private IEnumerator CheckCodeCR()
		{
			TorrobexPlatformMgr tpm = TorrobexPlatformMgr.Instance;
			while (tpm.hasPendingRequests())
			{
				yield return null;
			}
			if (!tpm.callSucceded())
			{
				yield break;
			}
			labelResult.text = resultTexts[tpm.freeCodeResult];
			if (tpm.freeCodeResult >= (int)TorrobexPlatformMgr.FreeCodeResult.LoadDelivered)
			{
				PlayerPrefs.SetString("FreeLoadClaimed", "true");
			}
		}

		// The main menu leaves its start button to this screen.
		public override void OnCancel()
		{
			base.OnCancel();
			UIMainMenu menu = (UIMainMenu)GetUIMgr().GetUIBase("UIMainMenu");
			NGUITools.SetActive(menu.startButtonGroup, true);
			menu.startButton.isEnabled = true;
		}
	}
}
