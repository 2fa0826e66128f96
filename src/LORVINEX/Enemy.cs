/*
 * Controls one enemy in a run, from spawn to removal. Start matches the object name against the
 * enemy data to load its prize and jump-over rule. It destroys enemies that the player's level,
 * the distance or the current theme does not allow. OnEnable subscribes to run notifications,
 * finds its EnemyMovement and starts a coroutine that plays the entrance once the enemy first
 * comes into view. The enemy dies from the jump trigger or a laser hit and kills the player on
 * contact. After a pit hit it falls with its colliders off until it drops below y -5.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	public class Enemy : ALTBehaviour
	{
		private PrizeData prize;
		private bool killNotified = false;
		/// <summary>
		/// Set by OnPitCollision; Update then destroys the enemy once it reaches y -5 or lower.
		/// </summary>
		private bool collidedWithPit = false;
		private bool killedPlayer = false;
		private bool isDead = false;
		private bool isInCamera = false;
		public bool isInvulnerable = false;
		private EnemyMovement movement = null;
		private GameObject goJumpTrigger = null;
		public AudioClip clipAppear;
		public AudioClip clipDeath;
		public AudioClip clipRunLoop;
		public InfoClip[] clipAppearSet;
		public InfoClip[] clipDeathSet;
		public GameObject goExplosion;
		private GameObject goSprite;
		public string spawnEventName = string.Empty;
		/// <summary>
		/// Solid colliders switched to triggers after killing the player; Update turns them back to
		/// solid and clears the list.
		/// </summary>
		List<Collider2D> modifiedColliders = new List<Collider2D>();
		private bool killIfJumpedOver = true;
		/// <summary>
		/// Union of renderer bounds relative to the root, filled by ComputeBounds. It starts as a
		/// zero-size box at the origin, so the result always contains the root's pivot.
		/// </summary>
		private Bounds localBounds = new Bounds(Vector3.zero,Vector3.zero);

		public void SetKillIfJumpedOver(bool b)
		{
			killIfJumpedOver = b;
		}

		private bool IsDeadAnimationPlaying()
		{
			return Util.IsAnimationPlaying(goSprite,"Dead");
		}
		
		private void Init()
		{
			killNotified = false;
			collidedWithPit =false;
			killedPlayer =false;
			isDead = false;
			isInCamera = false;
			if (movement != null)
			{
				movement.enabled = true;
			}
		}
		void Start()
		{
			collidedWithPit = false;
			killNotified = false;

			goSprite = Util.Find(this.gameObject,"Sprite");

			DataEnemy de = GameMgr.Instance.GetDataEnemy();
			if (de == null)
				return;
		
			// Instantiated copies carry the (Clone) suffix; removing it lets the name match the
			// prefab name in the data entry.
			name = name.Replace("(Clone)",string.Empty);

			int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel",0);

			// Only the first entry whose prefab name matches is used. With no match, prize stays
			// null and killIfJumpedOver keeps its default of true.
			foreach (InfoEnemy info in de.infos)
			{
				if (info.obj == null)
					continue;
				if (Util.StringCompare(info.obj.name,name,false) != 0)
					continue;

				if (info.prize != null)
				{
					prize = new PrizeData(info.prize);
				}
				
				SetKillIfJumpedOver(info.canJumpOver);


				if (info.playerLevel > playerLevel)
				{
					Util.Log("Skipping enemy "+info.obj.name+" because player has not reached this level yet");
					// Destroy is deferred to the end of the frame, so Start still finishes and
					// computes bounds for a rejected enemy.
					Destroy(gameObject);
				}
				else if (!IsMinDistanceReached(info.minDistance))
				{
					Destroy(gameObject);
				}
				else if (!DataSection.ValidWithTheme(GetThemeName(),info.themes))
				{
					Util.Log("Enemy not valid with current theme "+info.obj.name);
					Destroy(gameObject);
				}
				break;
			}

			goJumpTrigger = Util.Find(gameObject,"JumpTrigger");
			if (goJumpTrigger != null)
			{
				// OnJumpedOver compares the notified object with this trigger, so hiding it stops
				// jump-over kills that depend on touching it.
				goJumpTrigger.SetActive(killIfJumpedOver);
			}

			ComputeBounds();
		}

		void ComputeBounds()
		{
			// The root is moved to the origin while renderer bounds are read, so the collected box
			// is relative to the root; the position is restored afterwards.
			Vector3 original = transform.position;
			transform.position = Vector3.zero;

			GetBoundsRecursive(transform);

			transform.position = original;
		}

		void GetBoundsRecursive(Transform t)
		{
			if (t == null)
				return;

			if (t.renderer != null)
			{
				Bounds targetBounds = t.renderer.bounds;

				Vector3 min = localBounds.min;
				Vector3 max = localBounds.max;

				if (targetBounds.min.x < min.x)
					min.x = targetBounds.min.x;
				if (targetBounds.min.y < min.y)
					min.y = targetBounds.min.y;

				if (targetBounds.max.x > max.x)
					max.x = targetBounds.max.x;
				if (targetBounds.max.y > max.y)
					max.y = targetBounds.max.y;

				localBounds.min = min;
				localBounds.max = max;
			}

			foreach (Transform ti in t)
			{
				GetBoundsRecursive(ti);
			}
		}

		bool IsMinDistanceReached(int minDistance)
		{
			GameObject playerGO = GameMgr.Instance.GetPlayerGO();
			if (playerGO == null)
				return true;

			RunnerController rc = playerGO.GetComponent<RunnerController>();
			if (rc != null)
			{
				int travelDist = rc.GetTotalTravelDistance();

				int xPos = (int)transform.position.x;
				// The addition reduces to the enemy's x position in whole units, so minDistance is
				// compared with where the enemy stands: an enemy at x 120 with minDistance 150 is
				// rejected.
				travelDist += xPos - travelDist;

				if (minDistance > travelDist)
				{

					Util.Log("Skipping enemy "+name+" because minDistance="+minDistance+" < travelledDistance="+travelDist);
					return false;
				}
			}

			return true;
		}

		void Update()
		{
			if (IsDeadAnimationPlaying())
			{
				Destroy(gameObject);
			}

			if (movement != null && movement.IsMoving() && movement.enabled && movement.playRunAnimation )
			{
				if (!Util.IsAnimationPlaying(goSprite,"Run"))
				{
					Util.SetAnimation(goSprite,"Run");
				}
			}

			if (collidedWithPit)
			{
				if (transform.position.y <= -5)
				{
					Destroy(gameObject);
				}
			}
			
			if (killedPlayer && modifiedColliders.Count > 0)
			{
				// Restores the colliders that CollideWithPlayer turned into triggers, on the next
				// Update after the kill.
				foreach (Collider2D col in modifiedColliders)
				{
					col.isTrigger = false;
				}
				modifiedColliders.Clear();
			}
		}

		void FixedUpdate()
		{
			// Held still every physics step after death so the body does not drift while the death
			// animation plays.
			if (isDead && rigidbody2D != null)
			{
				rigidbody2D.velocity = Vector3.zero;
				rigidbody2D.Sleep();
			}
		}
		
		IEnumerator CheckIsInMainCamera()
		{
			if (GetGameStateMgr() == null)
				yield break;
			
			GameStateMgr gsMgr = GetGameStateMgr();
			GameState gs = gsMgr.GetCurrentState();
			if (gs == null)
				yield break;
			
			while (true)
			{
				const float waitTime = 0.05f;
				yield return new WaitForSeconds(waitTime);

				bool prev = isInCamera;

				// World bounds are the stored local bounds shifted by the current position,
				// checked every 0.05 seconds.
				Bounds b = localBounds;
				b.min += transform.position;
				b.max += transform.position;
				isInCamera = Util.IsInMainCamera(b);

				// isInCamera is still updated while the game is not playing, so an enemy that
				// comes into view during a pause does not trigger the entrance until it leaves
				// view and enters again.
				if (!gs.IsPlaying())
					continue;
				
				if (prev != isInCamera)
				{
					if (isInCamera)
					{	
						PlayAppearSFX();
						Util.SetAnimation(goSprite,"Enter");
						if (spawnEventName.Length > 0)
						{
                            GA.Analytics.EventDataBegin();
							GA.Analytics.EventSetName("run.spawn."+spawnEventName);
                            GA.Analytics.EventDataEnd();
						}
						// Only the first entry into view is handled; the coroutine then ends.
						yield break;
					}
				}
			}
		}

		void PlayAppearSFX()
		{
			PlayRandomSFX(clipAppearSet,clipAppear);
		}

		void PlayDeathSFX()
		{
			PlayRandomSFX(clipDeathSet,clipDeath);
		}

		void PlayRandomSFX(InfoClip[] clipSet,AudioClip single)
		{
			AudioMgr am = GetAudioMgr();
			if (am == null)
				return;

			// A random clip from the set is preferred and the single clip is the fallback; with
			// neither, nothing plays.
			if (clipSet != null && clipSet.Length > 0)
			{
				int idx = Random.Range(0,clipSet.Length);
				am.PlaySFX(clipSet[idx]);
			}
			else if (single != null)
			{
				am.PlaySFX(single);
			}
		}
		
		void OnEnable()
		{
			NotifyMgr nMgr = GetNotifyMgr();
			if (nMgr != null)
			{
				nMgr.AddListener(NotifyType.RunPlayerJumpOverEnemy,OnJumpedOver);
				nMgr.AddListener(NotifyType.RunPlayerStartRun,OnStartRunning);
				nMgr.AddListener(NotifyType.RunPlayerDying,OnPlayerDying);
				nMgr.AddListener(NotifyType.VehicleLaserHitEnemy,OnLaserHit);
				nMgr.AddListener(NotifyType.RunPitKillEnemy,OnPitCollision);
			}
			
			movement = gameObject.GetComponent<EnemyMovement>();
			
			// Started by name so that StopCoroutine with the same name in OnDisable can stop it.
			StartCoroutine("CheckIsInMainCamera");

			if (GetAudioMgr() != null && GetAudioMgr().IsSfxEnabled() && audio != null && clipRunLoop != null)
			{
				audio.clip = clipRunLoop;
				audio.loop = true;
				audio.Play();	
			}
		}

		void OnDisable()
		{
			NotifyMgr nMgr = GetNotifyMgr();
			if (nMgr != null)
			{
				nMgr.RemoveListener(NotifyType.RunPlayerJumpOverEnemy,OnJumpedOver);
				nMgr.RemoveListener(NotifyType.RunPlayerStartRun,OnStartRunning);
				nMgr.RemoveListener(NotifyType.RunPlayerDying,OnPlayerDying);
				nMgr.RemoveListener(NotifyType.VehicleLaserHitEnemy,OnLaserHit);
				nMgr.RemoveListener(NotifyType.RunPitKillEnemy,OnPitCollision);
				
			}
			
			StopCoroutine("CheckIsInMainCamera");
		}

		public void OnDeath()
		{
			if (isDead)
				return;

			if (isInvulnerable)
				return;

			Util.Log(GetType().Name+"::"+System.Reflection.MethodInfo.GetCurrentMethod().Name);
			isDead = true;

			Collider2D[] cols = gameObject.GetComponentsInChildren<Collider2D>();
			foreach (Collider2D col in cols)
			{
				col.enabled = false;
			}

			PlayDeathSFX();
			Util.SetAnimation(goSprite,"Death");
			ActivateExplosion();

			float deathTime = 10;
			Destroy(gameObject,deathTime);

			if (GetNotifyMgr() != null)
			{
				Hashtable data = new Hashtable();
				// prize comes from the data entry found in Start and must be set by now for both
				// the message and the reward.
				data.Add("message","+"+prize.ToString());
				GetNotifyMgr().PostNotify(NotifyType.HUDTextMsg,this,data);
				GetNotifyMgr().PostNotify(NotifyType.RunEnemyDied,this);
			}
			
			UserDataMgr udm = GetUserDataMgr();
			if (udm != null)
			{
				// Coin prizes go straight to the coin total; any other type goes through
				// EarnedPrize.
				if (prize.type == PrizeType.Coins)
				{
					udm.AddCoins(prize.amount);
				}
				else
				{
					udm.EarnedPrize(prize);
				}
				
				UserDataMgr.AddToPrefsInt("CurrentEnemyKill",1);
			}
			
			if (movement != null)
			{
				movement.enabled =false;
			}
		}

		public void ActivateExplosion()
		{
			if (goExplosion != null)
			{
				goExplosion.SetActive(true);
			}
		}
		
		void CollideWithPlayer(Collision2D col)
		{
			// killNotified stops the stay callback from posting the kill every physics step while
			// contact lasts.
			if (isDead || killNotified)
				return;
			
			if (GameMgr.Instance == null)
				return;
			
			GameObject goPlayer = GameMgr.Instance.GetPlayerGO();

			if (col == null || col.gameObject == null)
				return;

			if (col.gameObject == goPlayer)
			{
				Util.Log(GetType().Name+"::"+System.Reflection.MethodInfo.GetCurrentMethod().Name);
				
				NotifyMgr nMgr = GetNotifyMgr();
				if (nMgr != null)
				{
                    Hashtable data = new Hashtable();
                    data.Add("name", gameObject.name);
                    data.Add("gameobject", gameObject);
					nMgr.PostNotify(NotifyType.RunEnemyKillPlayer,this,data);
					nMgr.PostNotify(NotifyType.VehicleEnemyKillPlayer,this,data);
                    killNotified = true;
				}
				
				killedPlayer = true;

				// Only while movement is enabled: solid colliders become triggers so the enemy no
				// longer pushes against the player, and they are recorded for Update to restore.
				if (movement != null && movement.enabled)
				{
					Collider2D[] cols = GetComponentsInChildren<Collider2D>();
					foreach (Collider2D ec in cols)
					{
						if (ec.isTrigger == true)
						{
							continue;
						}
						ec.isTrigger = true;
						modifiedColliders.Add(ec);
					}
				}
			}
		}
		
		void OnCollisionEnter2D(Collision2D col)
		{
			CollideWithPlayer(col);
		}
		
		void OnCollisionStay2D(Collision2D col)
		{
			CollideWithPlayer(col);
		}


		public void OnJumpedOver(Notify n)
		{
			if (n == null)
			{
				return;
			}
			
			if (n.data == null)
			{
				return;
			}
			
			if (!n.data.ContainsKey("gameobject"))
			{
				return;
			}

			GameObject obj = (GameObject)n.data["gameobject"];

			// The notification names the trigger that was jumped over; only this enemy's own
			// JumpTrigger counts.
			if (obj != goJumpTrigger)
				return;


			OnDeath();
			TrackDeath(gameObject.name,"Jump");
		}
		

		public void OnStartRunning(Notify n)
		{
			if (movement != null)
			{
				movement.enabled =true;
			}
			
		}
		public void OnPlayerDying(Notify n)
		{
			// An enemy that killed the player keeps moving; others stop and idle, and on the sky
			// plane they are removed.
			if (movement != null && !killedPlayer)
			{
				movement.enabled =false;
				Util.SetAnimation(goSprite,"Idle");

				if ((string)n.data["runnerplane"] == RunnerPlane.Sky.ToString())
				{
					Destroy (gameObject);
				}
			}
		}

		private void OnPitCollision(Notify n)
		{
			if (n == null || n.data == null)
			{
				return;
			}
			
			if (!n.data.ContainsKey("gameobject"))
			{
				return;
			}
			
			GameObject obj = (GameObject)n.data["gameobject"];
			if (obj == gameObject)
			{
				Collider2D[] cols = GetComponentsInChildren<Collider2D>();
				foreach (Collider2D col in cols)
				{
					col.enabled = false;
				}
				
				collidedWithPit = true;
				if (movement != null)
				{
					movement.enabled = false;
				}

				// Zeroed and woken so physics resumes the body from rest; Update removes it once y
				// reaches -5.
				if (rigidbody2D != null)
				{
					rigidbody2D.velocity = Vector3.zero;
					rigidbody2D.WakeUp();
				}
			}
		}
		
		public void OnLaserHit(Notify n)
		{
			if (n == null || n.data == null)
			{
				return;
			}
			
			if (!n.data.ContainsKey("gameobject"))
			{
				return;
			}
			
			GameObject obj = (GameObject)n.data["gameobject"];
			if (obj == gameObject)
			{
				OnDeath();
				TrackDeath(gameObject.name,"Laser");
			}
		}
		
		/// <summary>
		/// Sends one analytics event built from the enemy name and the kill source: for name X and
		/// source Jump the event is run.death.X.Jump.
		/// </summary>
		public static void TrackDeath(string name,string src)
		{
            GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("run.death."+name+"."+src);
			GA.Analytics.EventDataEnd();
		}

		string GetThemeName()
		{
			if (GetGameStateMgr() == null)
			{
				return string.Empty;
			}

			GameStateMgr gsMgr = GetGameStateMgr();
			// Returns an empty string when there is no state manager or no current state;
			// otherwise the theme comes from the run state.
			GSRun gs = (GSRun)gsMgr.GetCurrentState();
			if (gs == null)
			{
				return string.Empty;
			}

			return gs.GetThemeName();
		}
	}
}
