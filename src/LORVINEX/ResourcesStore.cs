using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The store's items, loaded from Resources "Store".
	/// </summary>
	public class ResourcesStore : ScriptableObject
	{
		public enum Type
		{
			IAP,
			Convert,
		}

		/// <summary>
		/// One item. A Convert item turns numGems gems into numCoins coins.
		/// </summary>
		[System.Serializable]
		public class Info
		{
			public Type type;
			public string idIAP;
			public int numGems;
			public int numCoins;
		}

		public Info[] infos;
	}
}
