/*
 * An asset listing purchasable run boosts. Each has localized text, icons, coin and gem costs, and
 * a logic type with plane, distance, multiplier and count values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	[System.Serializable]
	public class DataRunBoosts : ScriptableObject
	{
		[System.Serializable]
        public class Info
        {
			[Header("User stuff")]
            //Basic Info
			[SerializeField] string locName;			
			/// <summary>
			/// Both text fields are private and serialized, so callers read them only through the
			/// accessors below, which pass them to Util.GetLoc.
			/// </summary>
			[SerializeField] string locDesc;
            public string icon;
            public UIAtlas iconAtlas;
			public string iconHUD;
			public UIAtlas iconAtlasHUD;
            public int costCoins;
            public int costGems;

			[Header("Logic")]
			public LogicType logic;
			public RunnerPlane plane;
			public float distance;
			public float mult;
			public int count;

			#region Accessor Functions
			public string GetLocName()
			{
				return Util.GetLoc(locName);
			}

			public string GetLocDesc()
			{
				return Util.GetLoc(locDesc);
			}
			#endregion
        }

		public List<Info> itemSet = new List<Info>();

		public enum LogicType {Revive, HeadStart, PowerUpDist, PowerUpTime};
	}
}
