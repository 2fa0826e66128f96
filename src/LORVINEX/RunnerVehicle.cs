using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The sky runner: flies forward between floorY and ceilingY, each jump lifts it, the right
	/// side fires its ProjectileGenerator, and its death sends the run back to the ground.
	/// </summary>
	public class RunnerVehicle : RunnerGround
	{
		public float floorY = 10.5f;
		public float ceilingY = 16.0f;

		void Awake()
		{
			plane = RunnerPlane.Sky;
		}

		public override bool SupportLeftRightInput()
		{
			return true;
		}

		protected override void OnJump()
		{
			SetVelocityY(jumpSpeed);
		}

		public override void AttackButtonPressed()
		{
			base.AttackButtonPressed();
			ProjectileGenerator gun = GetComponentInChildren<ProjectileGenerator>();
			if (gun != null && !isDying && !isDead)
			{
				gun.Fire();
			}
		}

		protected override void UpdateGround()
		{
			Vector3 pos = transform.position;
			Vector2 v = rigidbody2D.velocity;
			isGrounded = pos.y <= floorY;
			if ((isGrounded && v.y < 0) || pos.y > ceilingY)
			{
				pos.y = Mathf.Clamp(pos.y, floorY, ceilingY);
				v.y = 0.0f;
				transform.position = pos;
				rigidbody2D.velocity = v;
			}
		}

		protected override void PostDead()
		{
			GetNotifyMgr().PostNotify(NotifyType.VehiclePlayerDead, this);
		}
	}
}
