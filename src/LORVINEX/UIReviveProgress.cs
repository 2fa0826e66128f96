/*
 * Countdown bar for the revive offer: each unpaused frame subtracts scaled time from duration and
 * shows duration / totalDuration on the slider.
 */
using UnityEngine;

namespace LORVINEX
{
	public class UIReviveProgress : ALTBehaviour 
	{

		public float totalDuration = 10;

		private UISlider slider;
		private float duration;
		private bool isPaused;

		void Start()
		{
			slider = gameObject.GetComponent<UISlider>();
			duration = totalDuration;
		}

		void Update()
		{
			if(isPaused)
			{
				return;
			}
			// Uses scaled time, so the countdown stops when the time scale is zero.
			duration -= Time.deltaTime;
			if(slider)
			{
				slider.value = Mathf.Clamp(duration / totalDuration, 0.0f, 1.0f);
				// At zero it posts UIReviveExpired once, pauses itself and refills, so it stays
				// full until unpaused. With totalDuration 10, expiry comes 10 s of unpaused scaled
				// time after a reset.
				if(slider.value <= 0.0f)
				{
					GetNotifyMgr().PostNotify(NotifyType.UIReviveExpired, this);
					isPaused = true;
					ResetValue();
				}
			}
		}

		public void ResetValue()
		{
			duration = totalDuration;
		}
		
		public void ForceDone()
		{
			duration = 0.0f;
		}
		
		void OnValueChange()
		{

		}

		public void Pause()
		{
			isPaused = true;
		}
		
		public void Unpause()
		{
			isPaused = false;
		}

		public bool IsPaused()
		{
			return isPaused;
		}

	}

}
