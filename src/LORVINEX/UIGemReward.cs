using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Popup for gems the platform server awarded. The gems are credited at once, so the next
	/// sync uploads them; the close button is wired to OnCancel.
	/// </summary>
	public class UIGemReward : UIBase
	{
		public UILabel gemsLabel;

		public void awardGems(int gems)
		{
			Util.Log("UIGemReward::awardGems " + gems);
			GameMgr.GetUDM().EarnedGems(gems);
			if (gemsLabel != null)
			{
				gemsLabel.text = gems.ToString();
			}
			Show();
		}
	}
}
