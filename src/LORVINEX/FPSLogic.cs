using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Frame-rate meter: counts frames and updates fps every interval seconds of real time.
	/// </summary>
	public class FPSLogic
	{
		public float fps;

		private float interval = 0.5f;
		private float timeLeft;
		private float timeAccum;
		private int frames;

		public void Start(float interval)
		{
			this.interval = interval;
			timeLeft = interval;
			timeAccum = 0f;
			frames = 0;
		}

		public void Update()
		{
			timeLeft -= Time.unscaledDeltaTime;
			timeAccum += Time.unscaledDeltaTime;
			frames++;
			if (timeLeft > 0f)
			{
				return;
			}
			if (timeAccum > 0f)
			{
				fps = frames / timeAccum;
			}
			timeLeft = interval;
			timeAccum = 0f;
			frames = 0;
		}
	}
}
