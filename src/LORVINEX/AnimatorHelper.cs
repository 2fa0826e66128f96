using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Sits on the object whose Animator plays a character's animations. A power-up switches the
	/// controller to that power-up's set through a bool parameter named after it.
	/// </summary>
	public class AnimatorHelper : ALTBehaviour
	{
		// State names of the Animator, the ones GetCurrentAnimation can report
		public string[] animations = new string[] { "Idle", "Run", "Jump", "Attack", "Hurt", "Win", "Death", "Dead", "Enter", "Fade", "Exit", "Inactive" };
		public string defaultAnimation = "Idle";

		public string GetCurrentAnimation()
		{
			foreach (string anim in animations)
			{
				if (Util.IsAnimationPlaying(gameObject, anim))
				{
					return anim;
				}
			}
			return defaultAnimation;
		}

		public void PowerUpAdded(string powerUpName)
		{
			SetPowerUp(powerUpName, true);
		}

		public void PowerUpRemoved(string powerUpName)
		{
			SetPowerUp(powerUpName, false);
		}

		void SetPowerUp(string powerUpName, bool on)
		{
			Animator a = GetComponent<Animator>();
			if (a == null)
			{
				a = GetComponentInChildren<Animator>();
			}
			if (a == null || string.IsNullOrEmpty(powerUpName))
			{
				return;
			}
			a.SetBool(powerUpName, on);
		}
	}
}
