using System;

namespace LORVINEX
{
	/// <summary>
	/// Float range set in the inspector.
	/// </summary>
	[Serializable]
	public class MinMaxF
	{
		public float min;
		public float max;

		// For the serializer.
		public MinMaxF()
		{
		}

		public MinMaxF(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		public float GetRandom()
		{
			return UnityEngine.Random.Range(min, max);
		}

		/// <summary>
		/// Whole number from min to max, both included.
		/// </summary>
		public int GetRandomInt()
		{
			return UnityEngine.Random.Range((int)min, (int)max + 1);
		}
	}
}
