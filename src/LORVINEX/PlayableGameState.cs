using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// A game state the player plays in (run, robot fight); counts the seconds played in it.
	/// </summary>
	public class PlayableGameState : GameState
	{
		protected float timeElapsed;

		public PlayableGameState() : base()
		{
		}

		public override void Enter()
		{
			base.Enter();
			timeElapsed = 0f;
		}

		public override void Update()
		{
			base.Update();
			timeElapsed += Time.deltaTime;
		}

		public virtual GameObject GetPlayerGO()
		{
			return null;
		}

		public virtual GameObject GetRootGO()
		{
			return goBase;
		}
	}
}
