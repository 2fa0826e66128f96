/*
 * Defines a serializable dialog description and a dialog UI that fills its title and body from a
 * Hashtable and sets up its buttons. Every button first gets OnCancel, then any EventDelegate
 * arrays passed as yesdelegatelist, nodelegatelist or okdelegatelist are added after it. Yes and
 * No are shown together for a choice; otherwise only OK is shown.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	[System.Serializable]
	public class DataDialog
	{
		public string title;
		public string body;

		/// <summary>
		/// Empty by default, so code reading these arrays never gets null from a freshly made
		/// instance.
		/// </summary>
		public EventDelegate[] yesDelegates = new EventDelegate[0];
		public EventDelegate[] noDelegates = new EventDelegate[0];
	}

	public class UIDialog : UIBase
	{
		public UIButton yesBtn;
		public UIButton noBtn;
		public UIButton okBtn;
		public UILabel body;
		public UILabel title;

		public override void Show (Hashtable param)
		{
			// Without yes, no, body or title the dialog is not shown at all; okBtn is optional.
			if (yesBtn == null || noBtn == null || body == null || title == null) return;

			base.Show (param);

			if (body != null) {
				body.text = "";
			}
			if (title != null) {
				title.text = "";
			}

			if (yesBtn != null) {
				// Cleared so delegates from an earlier Show don't pile up; OnCancel always runs
				// first.
				yesBtn.onClick.Clear();
				yesBtn.onClick.Add( new EventDelegate(OnCancel) );
			}
			if (noBtn != null) {
				noBtn.onClick.Clear();
				noBtn.onClick.Add( new EventDelegate(OnCancel) );
			}
			if (okBtn != null) {
				okBtn.onClick.Clear();
				okBtn.onClick.Add( new EventDelegate(OnCancel) );
			}

			// A "type" other than "ok", or any yes or no delegate list, makes this a choice:
			// {type:"ok", yesdelegatelist:...} still shows Yes and No and hides OK.
			bool forChoice = false;
			if (param != null) {
				if (param.ContainsKey("type") && (string)param["type"] != "ok") {
					forChoice = true;
				}
				if (SetDelegate(param, "yesdelegatelist", yesBtn)) {
					forChoice = true;
				}
				if (SetDelegate(param, "nodelegatelist", noBtn)) {
					forChoice = true;
				}
				SetDelegate(param, "okdelegatelist", okBtn);
				if (param.ContainsKey("dialogbody") && body != null) {
					body.text = (string)param["dialogbody"];
				}
				if (param.ContainsKey("dialogtitle") && title != null) {
					title.text = (string)param["dialogtitle"];
				}
			}

			if (yesBtn != null) {
				NGUITools.SetActive(yesBtn.gameObject, forChoice);
			}

			if (noBtn != null) {
				NGUITools.SetActive(noBtn.gameObject, forChoice);
			}

			if (okBtn != null) {
				NGUITools.SetActive(okBtn.gameObject, !forChoice);
			}
		}

		/// <summary>
		/// Adds each delegate in the named array to the button's click list. Returns true when the
		/// key exists, even for an empty array; a value that is not an EventDelegate[] makes the
		/// cast throw.
		/// </summary>
		bool SetDelegate (Hashtable param, string paramName, UIButton btn) {
			if (btn == null) return false;
			if (param == null) return false;
			if (string.IsNullOrEmpty(paramName)) return false;
			if (!param.ContainsKey(paramName)) return false;
			EventDelegate[] ds = (EventDelegate[])param[paramName]; 
			foreach (EventDelegate d in ds) {
				btn.onClick.Add(d);
			}
			return true;
		}
	}
}
