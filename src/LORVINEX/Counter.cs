namespace LORVINEX
{
	/// <summary>
	/// Timer advanced by hand with Update(dt); ready once the time reaches the limit.
	/// </summary>
	public class Counter
	{
		private float limit;
		private float current;

		public Counter(float limit)
		{
			this.limit = limit;
			current = 0f;
		}

		public void Update(float dt)
		{
			current += dt;
		}

		public bool IsReady()
		{
			return current >= limit;
		}

		public void Reset()
		{
			current = 0f;
		}

		public void SetLimit(float limit)
		{
			this.limit = limit;
		}

		public void ForceReady()
		{
			current = limit;
		}

		/// <summary>
		/// Remaining fraction, from 1 just after Reset down to 0 when ready.
		/// </summary>
		public float GetInvProgress()
		{
			if (limit <= 0f || current >= limit)
				return 0f;
			return 1f - current / limit;
		}
	}
}
