using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// In-game web page: shows the "url" of its show parameters (terms and conditions); its back
	/// button hides it (OnCancel).
	/// </summary>
	public class UIWebView : UIBase
	{
		public UILabel urlLabel;

		public override void Show(Hashtable param)
		{
			base.Show(param);
			if (urlLabel != null && param != null && param.ContainsKey("url"))
			{
				urlLabel.text = (string)param["url"];
			}
		}
	}
}
