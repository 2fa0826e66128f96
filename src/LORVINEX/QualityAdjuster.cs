/*
 * Every 5 seconds, picks a quality level from screen pixel count and frame rate. Level 0 applies
 * when the screen is no larger than Quality0Size or fps is under 20, level 1 within Quality1Size
 * or under 40, otherwise 2.
 */
using UnityEngine;

namespace LORVINEX
{
	public class QualityAdjuster : ALTBehaviour
	{
		private const float INTERVAL = 5;
		
		public Vector2 Quality0Size;
		public Vector2 Quality1Size;

		private float timeLeft		= INTERVAL;
		private int currQuality		= 2;

		private FPSLogic fpsLogic	= new FPSLogic();

		private void Start()
		{
			timeLeft				= INTERVAL;
			fpsLogic.Start(0.5f);
		}

		private void Update()
		{
			fpsLogic.Update();
			if(timeLeft <= 0)
			{
				CheckResolution();
				timeLeft		= INTERVAL;
			}
			else
			{
				timeLeft			-= Time.deltaTime;
			}
		}

		private void CheckResolution()
		{
			int quality				= currQuality;
			int screenSize			= Screen.width * Screen.height;
			// The checks run in order, so a low frame rate forces level 0 even on a large screen.
			if(screenSize <= (Quality0Size.x * Quality0Size.y) ||
				fpsLogic.fps < 20f)
				quality				= 0;
			else if(screenSize <= (Quality1Size.x * Quality1Size.y) ||
				fpsLogic.fps < 40f)
				quality				= 1;
			else
				quality				= 2;

			if(currQuality == quality)
				return;
			currQuality				= quality;

			Util.Log("Change Quality to " + currQuality);
			QualitySettings.SetQualityLevel(currQuality);
		}
	}
}
