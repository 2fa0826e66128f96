using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Moves an enemy along x at a constant speed while the run is being played. Enemy switches it
	/// off when the enemy dies, falls into a pit or the player is dying, and back on at run start.
	/// </summary>
	public class EnemyMovement : ALTBehaviour
	{
		// World units per second; negative runs towards the player
		public float speed = -3.0f;
		public bool playRunAnimation = true;

		private bool isMoving = false;

		public bool IsMoving()
		{
			return isMoving;
		}

		void Update()
		{
			isMoving = speed != 0 && IsRunPlaying();
			float vx = isMoving ? speed : 0.0f;

			if (rigidbody2D != null)
			{
				Vector2 v = rigidbody2D.velocity;
				v.x = vx;
				rigidbody2D.velocity = v;
			}
			else if (isMoving)
			{
				transform.position += new Vector3(vx * Time.deltaTime, 0, 0);
			}
		}

		void OnDisable()
		{
			isMoving = false;
			if (rigidbody2D != null)
			{
				Vector2 v = rigidbody2D.velocity;
				v.x = 0;
				rigidbody2D.velocity = v;
			}
		}

		bool IsRunPlaying()
		{
			if (GetGameStateMgr() == null)
			{
				return false;
			}
			GameState gs = GetGameStateMgr().GetCurrentState();
			return gs != null && gs.IsPlaying();
		}
	}
}
