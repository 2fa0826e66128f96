namespace LORVINEX
{
	/// <summary>
	/// Credits screen, opened from the settings; its back button hides it (OnCancel).
	/// </summary>
	public class UICredits : UIBase
	{
	}
}
