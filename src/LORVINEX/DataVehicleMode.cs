/*
 * Defines a serializable prize (type, amount, id) with copy and display helpers, an audio clip
 * with a volume, and a component holding run mode infos.
 */
using UnityEngine;

namespace LORVINEX
{
	[System.Serializable]
	public class PrizeData
	{
		public PrizeType type;
		public int amount;
		public string id;

		public PrizeData()
		{
			type = PrizeType.Coins;
			amount = 0;
			id = string.Empty;
		}

		/// <summary>
		/// A null source leaves id null, not empty as the parameterless constructor sets it.
		/// </summary>
		public PrizeData(PrizeData p)
		{
			if (p != null)
			{
				type = p.type;
				amount = p.amount;
				id = p.id;
			}
		}

		public override string ToString()
		{
			if (type == PrizeType.Coins)
				return amount.ToString() + "(c)";
			else if (type == PrizeType.Gems)
				return amount.ToString() + "(g)";
			else
				return amount.ToString() + type.ToString();
		}
	}

	[System.Serializable]
	public class InfoClip
	{
		public AudioClip clip;
		public float volume = 1.0f;
	}

	public class DataVehicleMode : ALTBehaviour
	{
		public InfoRunMode[] infos;
		
	}
}
