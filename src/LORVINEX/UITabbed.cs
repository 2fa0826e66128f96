namespace LORVINEX
{
	/// <summary>
	/// Base of the store panels with tabs (UIStoreCoins); the panel behaviour is UIBase's.
	/// </summary>
	public class UITabbed : UIBase
	{
	}
}
