/*
 * First rating prompt: love opens the second prompt, and feedback opens the feedback URL and
 * records the feedback.
 */
using UnityEngine;

namespace LORVINEX
{
	public class UIRatingPrompt1 : UIBase 
	{
		public string feedbackURL = "http://feedback.example/rate";

		public void OnLoveBtn()
		{
			UIMgr uiMgr = GetUIMgr();
			if(uiMgr == null)
			{
				return;
			}
			uiMgr.ShowUI("UIRatingPrompt2");
			Hide();
		}
		
		public void OnFeedbackBtn()
		{
			Application.OpenURL(feedbackURL);
			UserDataMgr.RateFeedback();
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("complete.feedback.rate");
			GA.Analytics.EventDataEnd();
			OnCancel();
		}

		public override void OnFinishedHide()
		{
			base.OnFinishedHide();
			// Every hide, whether from a button or from cancel, posts DismissRatingPrompt, but
			// only while both managers exist.
			if(GetUIMgr() == null || GetNotifyMgr() == null)
			{
				return;
			}
			GetNotifyMgr().PostNotify(NotifyType.DismissRatingPrompt, this);
		}
	}
}
