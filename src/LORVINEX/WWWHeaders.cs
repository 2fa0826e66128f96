using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// HTTP header helpers for the platform calls.
	/// </summary>
	public static class WWWHeaders
	{
		public static void AddAccessTokenHeader(Hashtable headers, string accessToken)
		{
			headers["Authorization"] = "Bearer " + accessToken;
		}
	}
}
