using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// The ground runner: runs forward once the run starts, jumps and double jumps, stands on
	/// colliders tagged "Ground", kills an enemy by passing over its JumpTrigger, and dies on an
	/// enemy or below pitY. Its position is its feet.
	/// </summary>
	public class RunnerGround : RunnerController
	{
		public float runSpeed = 6.0f;
		public float jumpSpeed = 9.0f;
		public float doubleJumpSpeed = 7.0f;
		public float headStartSpeed = 40.0f;
		public float deathTime = 1.0f;		// Seconds of the death animation before the run is told
		public float pitY = -5.0f;
		public float stepHeight = 0.5f;		// Highest ground top still stepped onto

		protected bool isRunning = false;
		protected bool isGrounded = false;
		protected bool hasDoubleJumped = false;
		protected bool isDying = false;
		protected bool isDead = false;
		protected float dyingTime = 0.0f;
		protected float headStartLeft = 0.0f;
		protected int startFrame = 0;
		protected Vector3 lastGroundPos;
		protected RaycastHit2D[] groundRCResult = new RaycastHit2D[SECTION_RC_SIZE];

		public override void OnEnable()
		{
			base.OnEnable();
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null)
			{
				nm.AddListener(NotifyType.RunPlayerStartRun, OnRunPlayerStartRun);
				nm.AddListener(NotifyType.PowerUpCollect, OnPowerUpCollect);
			}
		}

		public override void OnDisable()
		{
			base.OnDisable();
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null)
			{
				nm.RemoveListener(NotifyType.RunPlayerStartRun, OnRunPlayerStartRun);
				nm.RemoveListener(NotifyType.PowerUpCollect, OnPowerUpCollect);
			}
		}

		public override void Init()
		{
			base.Init();
			ResetPowerUp();
			isRunning = false;
			isGrounded = false;
			isDying = false;
			isDead = false;
			headStartLeft = 0.0f;
			lastGroundPos = transform.position;
			rigidbody2D.velocity = Vector3.zero;
			Util.SetAnimation(goPlayerSprite, "Idle");
		}

		/// <summary>
		/// Also the revive: a dead runner comes back, out of a pit onto the last ground it stood on.
		/// </summary>
		public override void StartRun()
		{
			base.StartRun();
			if ((isDying || isDead) && transform.position.y < pitY)
			{
				transform.position = lastGroundPos;
			}
			isDying = false;
			isDead = false;
			isRunning = true;
			startFrame = Time.frameCount;
			Util.SetAnimation(goPlayerSprite, "Run");

			headStartLeft = GetBoostHeadStartDist();
			if (headStartLeft > 0)
			{
				GetNotifyMgr().PostNotify(NotifyType.RunHeadStartBegin, this);
			}
		}

		// The tap that started the run is not a jump.
		public override bool IsRunStarted()
		{
			return isRunning && Time.frameCount > startFrame;
		}

		public override bool IsDying()
		{
			return isDying;
		}

		public override bool IsDead()
		{
			return isDead;
		}

		public override void SetDying()
		{
			Util.Log(GetType().Name + "::SetDying");
			isDying = true;
			dyingTime = deathTime;
			ResetPowerUp();
			Util.SetAnimation(goPlayerSprite, "Death");
			GetAudioMgr().PlaySFX(clipDeath);

			Hashtable data = new Hashtable();
			data.Add("runnerplane", plane.ToString());
			GetNotifyMgr().PostNotify(NotifyType.RunPlayerDying, this, data);
		}

		// A head start flies through enemies.
		public override void OnEnemyKillPlayer(Notify n)
		{
			if (headStartLeft <= 0)
			{
				base.OnEnemyKillPlayer(n);
			}
		}

		public override void JumpButtonPressed()
		{
			base.JumpButtonPressed();
			if (jumpBtn == ButtonState.Pressed && !isDying && !isDead)
			{
				OnJump();
			}
		}

		protected virtual void OnJump()
		{
			GSRun gs = GetGSRun();
			if (isGrounded)
			{
				SetVelocityY(jumpSpeed);
				if (gs != null)
				{
					gs.IncrementJump();
				}
			}
			else if (!hasDoubleJumped)
			{
				SetVelocityY(doubleJumpSpeed);
				hasDoubleJumped = true;
				if (gs != null)
				{
					gs.IncrementDoubleJump();
				}
			}
		}

		protected void SetVelocityY(float vy)
		{
			Vector2 v = rigidbody2D.velocity;
			v.y = vy;
			rigidbody2D.velocity = v;
			isGrounded = false;
		}

		void Update()
		{
			if (!isRunning)
			{
				// Held in place until the run starts
				rigidbody2D.velocity = Vector3.zero;
				rigidbody2D.Sleep();
				return;
			}

			UpdateTimeInUse();
			UpdateBoosts();
			UpdatePowerUp();
			if (headStartLeft > 0)
			{
				UpdateHeadStart();
				return;
			}
			UpdateInput();
			UpdateGround();
			UpdateDying();

			Vector2 v = rigidbody2D.velocity;
			v.x = (isDying || isDead) ? 0.0f : runSpeed;
			rigidbody2D.velocity = v;
			if (!isDying && !isDead)
			{
				Util.SetAnimation(goPlayerSprite, isGrounded ? "Run" : "Jump");
			}

			UpdateDistance();
			UpdateHighScore();
			UpdateSection();
		}

		/// <summary>
		/// Lands on the highest ground top under the feet (up to stepHeight above them); while in
		/// the air, an enemy's JumpTrigger below or around the runner means the enemy is jumped.
		/// </summary>
		protected virtual void UpdateGround()
		{
			Vector3 pos = transform.position;
			Vector2 v = rigidbody2D.velocity;
			GameObject goTrigger = null;
			isGrounded = false;

			int count = Physics2D.RaycastNonAlloc(new Vector2(pos.x, pos.y + stepHeight), Vector2.up * -1.0f, groundRCResult);
			for (int i = 0; i < count && !isGrounded; i++)
			{
				Collider2D col = groundRCResult[i].collider;
				if (col.gameObject.name == "JumpTrigger")
				{
					goTrigger = col.gameObject;
				}
				if (col.isTrigger || !col.gameObject.CompareTag("Ground") || v.y > 0)
				{
					continue;
				}
				float top = col.bounds.max.y;
				if (pos.y <= top + 0.01f)
				{
					pos.y = top;
					v.y = 0.0f;
					transform.position = pos;
					rigidbody2D.velocity = v;
					lastGroundPos = pos;
					isGrounded = true;
					hasDoubleJumped = false;
				}
			}

			if (goTrigger != null && !isGrounded && !isDying && !isDead)
			{
				Hashtable data = new Hashtable();
				data.Add("gameobject", goTrigger);
				GetNotifyMgr().PostNotify(NotifyType.RunPlayerJumpOverEnemy, this, data);
			}

			if (pos.y < pitY && !isDying && !isDead && !IsCheatKeyHeld())
			{
				SetDying();
				TrackRunDeath("Pit");
			}
		}

		protected void UpdateDying()
		{
			if (!isDying)
			{
				return;
			}
			dyingTime -= Time.deltaTime;
			if (dyingTime > 0)
			{
				return;
			}

			// A revive boost brings the runner back at once; enemies that stopped go on too.
			foreach (RunBoostLogic b in boostSet)
			{
				if (b != null && !b.IsDone() && b.CanRevive(this))
				{
					Hashtable data = new Hashtable();
					data.Add("controller", this);
					GetNotifyMgr().PostNotify(NotifyType.RunPlayerStartRun, this, data);
					return;
				}
			}

			isDying = false;
			isDead = true;
			isRunning = false;
			GetUserDataMgr().UpdateHighScore();
			PostDead();
		}

		protected virtual void PostDead()
		{
			GetNotifyMgr().PostNotify(NotifyType.RunPlayerDead, this);
		}

		// Forward at headStartSpeed, out of the physics, until the bought distance is run.
		void UpdateHeadStart()
		{
			float step = headStartSpeed * Time.deltaTime;
			headStartLeft -= step;
			transform.position += new Vector3(step, 0, 0);
			rigidbody2D.velocity = Vector3.zero;
			rigidbody2D.Sleep();
			UpdateDistance();
			if (headStartLeft <= 0)
			{
				GetNotifyMgr().PostNotify(NotifyType.RunHeadStartEnd, this);
			}
		}

		void UpdatePowerUp()
		{
			if (powerUpName == string.Empty)
			{
				return;
			}
			powerUpTime -= Time.deltaTime;
			PowerUpController puc = powerUpGo != null ? powerUpGo.GetComponent<PowerUpController>() : null;
			if (puc != null)
			{
				puc.UpdateTime(powerUpTime);
			}
			if (powerUpTime <= 0)
			{
				GetAudioMgr().PlaySFX(clipPowerUpEnd);
				ResetPowerUp();
			}
		}

		void OnPowerUpCollect(Notify n)
		{
			if (isDying || isDead || n.data == null)
			{
				return;
			}
			SetPowerUp((string)n.data["name"], (float)n.data["duration"]);
		}

		void OnRunPlayerStartRun(Notify n)
		{
			if (n.data != null && n.data.ContainsKey("controller") && (RunnerController)n.data["controller"] == this)
			{
				StartRun();
			}
		}
	}
}
