using UnityEngine;

namespace LORVINEX
{
	public class DataBoxPrize : ScriptableObject
	{
		[System.Serializable]
		public class IntPair
		{
			public int amount = 0;
			public int weight = 0;
		}

		[System.Serializable]
		public class Prize
		{
			public PrizeType type = PrizeType.Coins;
			public int weight = 0;
			public IntPair[] values;

			/// <summary>
			/// Each amount's chance is its weight over the total. With weights 1 and 3, a roll of 0
			/// picks the first and 1 to 3 pick the second. A zero total rolls 0, matches nothing
			/// and returns 0.
			/// </summary>
			public int GetRandomAmount()
			{
				int sum = 0;
				foreach (var val in values)
				{
					sum += val.weight;
				}
				int i = Random.Range(0, sum);
				Util.Log("Random number " + i + " out of " + sum);
				sum = 0;
				foreach (var val in values)
				{
					sum += val.weight;
					if (i < sum)
					{
						return val.amount;
					}
				}
				return 0;
			}
		}

		public class PrizeResult
		{
			public PrizeType type = PrizeType.Coins;
			public int amount = 100;
		}

		public Prize[] prizes;

		// Helper to randomely retrieve a configured prize based on the weights
		// Does *not* send out notifications to apply/give out the prize
		// That choice is left up to the class that calls this
		public static PrizeResult GetRandomPrize()
		{
			// The asset is loaded from Resources on every call.
			var dp = Resources.Load<DataBoxPrize>("BoxPrize");
			if (dp == null)
				return new PrizeResult ();

			var result = new PrizeResult ();
			int sum = 0;
			foreach (var prize in dp.prizes)
			{
				sum += prize.weight;
			}
			// This uses the same cumulative pick. With a zero total or no match, the default
			// PrizeResult of 100 coins comes back.
			int num = Random.Range(0, sum);
			sum = 0;
			foreach (var prize in dp.prizes)
			{
				sum += prize.weight;
				if (num < sum)
				{
					result.type = prize.type;
					result.amount = prize.GetRandomAmount();
					break;
				}
			}

			return result;
		}
	}
}
