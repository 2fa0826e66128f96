using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// The subscription gate (UIGateSubscription_Lantevia; with globe set, the Globe carrier's
	/// UIGateSubscription_Lantevia_Globe). The number is the platform's userPhoneNumber label:
	/// register, verify the SMS code, subscribe through the carrier, or redeem a promo code.
	/// </summary>
	public class UIGateSubscription : UIBase
	{
		public bool globe;
		public UILabel verifyCode;
		public UILabel verifyError;
		public UILabel promoCode;

		private string GetNumber()
		{
			return TorrobexPlatformMgr.Instance.userPhoneNumber.text;
		}

		public void OnRegister()
		{
			TorrobexPlatformMgr.Instance.apiCreateUser(GetNumber());
		}

		public void OnResendCode()
		{
			TorrobexPlatformMgr.Instance.apiSendVerificationSMS(GetNumber());
		}

		public void OnVerify()
		{
			TorrobexPlatformMgr.Instance.apiVerifyUser(GetNumber(), verifyCode.text);
			StartCoroutine(VerifyCR());
		}

		// A verified number goes on to the telco check, which opens its carrier's gate.
		private IEnumerator VerifyCR()
		{
			TorrobexPlatformMgr tpm = TorrobexPlatformMgr.Instance;
			while (tpm.hasPendingRequests())
			{
				yield return null;
			}
			bool verified = tpm.callSucceded() && tpm.lastRequest.response.status == 200;
			NGUITools.SetActive(verifyError.gameObject, !verified);
			if (verified)
			{
				GetUIMgr().ShowUI("UIGateConnectingToServer");
				tpm.apiCheckTelco(GetNumber());
			}
		}

		public void OnSubscribe()
		{
			if (globe)
			{
				TorrobexPlatformMgr.Instance.apiSubscribeGlobe(GetNumber());
			}
			else
			{
				TorrobexPlatformMgr.Instance.apiSubscribeUser(GetNumber());
			}
			StartCoroutine(CheckSubscriptionCR());
		}

		// The platform then tells whether the carrier subscribed the number.
		private IEnumerator CheckSubscriptionCR()
		{
			while (TorrobexPlatformMgr.Instance.hasPendingRequests())
			{
				yield return null;
			}
			TorrobexPlatformMgr.Instance.apiCheckSubscription(GetNumber());
		}

		public void OnRedeem()
		{
			TorrobexPlatformMgr.Instance.apiRedeemPromoCode(promoCode.text);
		}
	}
}
