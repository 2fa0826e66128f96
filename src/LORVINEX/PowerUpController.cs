/*
 * Runs a timed power-up effect through four states: Active, Fade, Exit and Inactive. Activate
 * stores the remaining time and fade threshold, then enters Active. timeLeft is not counted down
 * here; it changes only through Activate, UpdateTime and Deactivate. Each Update steps the
 * machine, which moves on as timeLeft crosses fadeStart, exitStart and zero, playing a matching
 * animation on the child with the AnimatorHelper. Colliders and projectile generators on this
 * object are switched on when Active is entered and off when Inactive is entered.
 */
using UnityEngine;

namespace LORVINEX
{
	public class PowerUpController : ALTBehaviour
	{
		private float timeLeft;
		private float fadeStart = 3f;
		private float exitStart = 1f;
		private GameObject goAnimated;
		private FSM fsm = new FSM();

		private void Awake()
		{
			fsm.AddState("Active",		ActiveEnter,	ActiveUpdate,		null, false);
			fsm.AddState("Fade",		FadeEnter,		FadeUpdate,			null, false);
			fsm.AddState("Exit",		ExitEnter,		ExitUpdate,			null, false);
			fsm.AddState("Inactive",	InactiveEnter,	InactiveUpdate,		null, true);
		}

		private void Start()
		{
			// If no child has an AnimatorHelper, goAnimated stays null and every animation call
			// receives null.
			AnimatorHelper aHelper	= GetComponentInChildren<AnimatorHelper>();
			if(aHelper != null)
				goAnimated			= aHelper.gameObject;
		}

		private void Update()
		{
			fsm.Update();
		}

		/**
		 * ==============================
		 * public method
		 * ==============================
		 */
		public void Init()
		{
		}

		public void Activate(float _duration, float _fadeStart)
		{
			Init();
			timeLeft	= _duration;
			fadeStart	= _fadeStart;
			fsm.SetState("Active", true);
			// Steps the machine at once instead of waiting for the next Update.
			fsm.Update();
		}

		public void Deactivate()
		{
			timeLeft = 0;
			fsm.SetState("Inactive", false);
		}

		public void UpdateTime(float _timeLeft)
		{
			timeLeft	= _timeLeft;
		}

		public void ToggleComponents(bool isActive)
		{
			Collider2D[] cB2DA = GetComponents<Collider2D>();
			foreach(Collider2D cB2D in cB2DA)
			{
				if(cB2D == null)
					continue;
				cB2D.enabled = isActive;
			}

			ProjectileGenerator[] projGenA = GetComponents<ProjectileGenerator>();
			foreach(ProjectileGenerator projGen in projGenA)
			{
				if(projGen == null)
					continue;
				projGen.enabled = isActive;
			}
		}

		/** 
		 * ==============================
		 * private method 
		 * ==============================
		 */
		private void ActiveEnter()
		{
			Util.SetAnimation(goAnimated, "Enter");
			ToggleComponents(true);
		}

		private void ActiveUpdate()
		{
			// Example: after Activate(10, 3), the effect stays Active until UpdateTime reports 3
			// or less. It exits at 1 or less and goes Inactive at 0.
			if(timeLeft <= fadeStart)
				fsm.SetState("Fade", false);
		}

		private void FadeEnter()
		{
			Util.SetAnimation(goAnimated, "Fade");
		}

		private void FadeUpdate()
		{
			if(timeLeft <= exitStart)
				fsm.SetState("Exit", false);
		}

		private void ExitEnter()
		{
			Util.SetAnimation(goAnimated, "Exit");
		}

		private void ExitUpdate()
		{
			if(timeLeft <= 0)
				fsm.SetState("Inactive", false);
		}

		private void InactiveEnter()
		{
			Util.SetAnimation(goAnimated, "Inactive");
			ToggleComponents(false);
		}

		private void InactiveUpdate()
		{
		}
	}
}
