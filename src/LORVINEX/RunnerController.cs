/*
 * Base runner behaviour: it turns touch, mouse and keyboard input into jump and attack button
 * states, counts distance travelled, detects the level section above the runner, holds one timed
 * power-up and a list of run boosts, and sends analytics events for deaths, retries and exits.
 * OnEnable and OnDisable add and remove the same notification handlers, so each handler fires only
 * while the component is enabled. No Update helper is called inside this class; whoever calls them
 * each frame drives distance counting, periodic high-score saving, section detection and boost
 * pruning. Init must run before the power-up methods, because they use the player sprite that Init
 * looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;

//	Used to animate player, on death and on powerup

namespace LORVINEX
{
	public class RunnerController: ALTBehaviour
	{
		/// <summary>
		/// Pressed marks the first frame of a press, Repeat a press that is still held, and
		/// Released no press.
		/// </summary>
		public enum ButtonState
		{
			Pressed,
			Repeat,
			Released
		}

		protected RunnerPlane plane;

		public AudioClip clipDeath;
		public AudioClip clipPowerUpEnd;

		public AudioClip clipPowerUpFade;
		/// <summary>
		/// Name of the child object that carries the active power-up; an empty string means no
		/// power-up is active, and ResetPowerUp returns at once in that case.
		/// </summary>
		protected string powerUpName = string.Empty;
		public float powerupFadeStart = 3.0f;
		/// <summary>
		/// Duration of the current power-up after the boost multiplier is applied; it is reported
		/// in PowerUpChanged and is not counted down in this class.
		/// </summary>
		protected float powerUpTime = 0.0f;
		protected GameObject powerUpGo = null;

		protected ButtonState jumpBtn = ButtonState.Released;
		protected ButtonState attackBtn = ButtonState.Released;

		protected GameObject goPlayerSprite = null;

		public GameObject warningGO;

		//	Sections
		protected string sectionPrevious = string.Empty;
		/// <summary>
		/// Name of the last section object found by UpdateSection; sections are told apart only by
		/// name.
		/// </summary>
		protected string sectionCurrent = string.Empty;
		/// <summary>
		/// Countdown in seconds before the next section raycast; the first check comes after one
		/// second and later checks every half second.
		/// </summary>
		protected float sectionCheckInt = 1.0f;
		protected GameObject sectionCurrentGo;
		protected const int SECTION_RC_SIZE = 10;
		/// <summary>
		/// Reused result buffer, so the section raycast allocates no new array.
		/// </summary>
		protected RaycastHit2D[] sectionRCResult = new RaycastHit2D[SECTION_RC_SIZE];

		//	Finishing
		public AudioClip clipFinishRun;
		public AudioClip clipRunLoop;

		//	Highscore
		protected float timeInUse = 0.0f;
		/// <summary>
		/// Gates high-score saving; UpdateHighScore ticks it with frame time and saves once it
		/// reports ready.
		/// </summary>
		protected Counter highscoreInterval = new Counter(2.0f);

		//	Distance
		protected int prevDistance = 0;
		/// <summary>
		/// Whole units counted by NotifyRunOneMeter; Init sets it back to zero.
		/// </summary>
		protected int totalTravelDistance = 0;

		//	This section is all about Game Logic so subclasses are key
		public virtual void OnEnable()
		{
			// With no notify manager, no handler is registered and the runner ignores kills,
			// pauses and UI events.
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null)
			{	// game logic things
				nm.AddListener(NotifyType.RunEnemyKillPlayer, OnEnemyKillPlayer);
				nm.AddListener(NotifyType.RunHazardKillPlayer, OnHazardKillPlayer);
				nm.AddListener(NotifyType.RunEndReached, OnEndReached);

				nm.AddListener(NotifyType.PauseGame, OnPauseGame);
				nm.AddListener(NotifyType.UnpauseGame, OnUnpauseGame);

				nm.AddListener(NotifyType.UIPauseQuit, OnUIPauseQuit);
				nm.AddListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
				nm.AddListener(NotifyType.UIReviveExpired, OnUIReviveExpired);
				nm.AddListener(NotifyType.UISummaryContinue, OnUISummaryQuit);

                nm.AddListener(NotifyType.WarnPlayer, OnWarnPlayer);
			}
		}

		public virtual void OnDisable()
		{
			// This list must match OnEnable exactly, so that no handler is left registered on a
			// disabled component.
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null)
			{
				nm.RemoveListener(NotifyType.RunEnemyKillPlayer, OnEnemyKillPlayer);
				nm.RemoveListener(NotifyType.RunHazardKillPlayer, OnHazardKillPlayer);
				nm.RemoveListener(NotifyType.RunEndReached, OnEndReached);

				nm.RemoveListener(NotifyType.PauseGame, OnPauseGame);
				nm.RemoveListener(NotifyType.UnpauseGame, OnUnpauseGame);

				nm.RemoveListener(NotifyType.UIPauseQuit, OnUIPauseQuit);
				nm.RemoveListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
				nm.RemoveListener(NotifyType.UIReviveExpired, OnUIReviveExpired);
				nm.RemoveListener(NotifyType.UISummaryContinue, OnUISummaryQuit);

                nm.RemoveListener(NotifyType.WarnPlayer, OnWarnPlayer);
			}
		}

		/// <summary>
		/// Adds frame time in seconds; Init sets the total back to zero.
		/// </summary>
		protected void UpdateTimeInUse()
		{
			timeInUse += Time.deltaTime;
		}

		/// <summary>
		/// Calls NotifyRunOneMeter once for each whole unit gained since the last call. For
		/// example, with prevDistance 3 and x at 6.4, it makes three calls. When the runner moves
		/// backwards the loop does not run and prevDistance drops, so those units are counted again
		/// when the runner moves forward.
		/// </summary>
		protected virtual void UpdateDistance()
		{
			int curDistance = GetDistance();
			while (prevDistance < curDistance)
			{
				NotifyRunOneMeter();
				prevDistance += 1;
			}
			prevDistance = curDistance;
		}

		/// <summary>
		/// Saves through the user data manager at most once per Counter interval, not every frame.
		/// </summary>
		protected virtual void UpdateHighScore()
		{
			highscoreInterval.Update(Time.deltaTime);
			if (!highscoreInterval.IsReady())
			{
				return;
			}
			highscoreInterval.Reset();

			if (GetUserDataMgr() != null)
			{
				GetUserDataMgr().UpdateHighScore();
			}
		}

		/// <summary>
		/// Input is ignored while the UI camera reports a hovered object and before the run has
		/// started. Touch takes priority: mouse and keys are read only on frames with no touch.
		/// </summary>
		protected virtual void UpdateInput()
		{
			//	block user input on game - black overlay that opens on esc/pause is actually part of controlle
			if (UICamera.hoveredObject != null)
			{
				return;
			}

			//	ignore inputs till started ready set go
			if (!IsRunStarted())
			{
				return;
			}

			//	if a finger exists
			if (Input.touchCount > 0)
			{
				CheckTouchInput();
			}
			else
			{
				CheckKeyMouseInput();
			}
		}

        //  The current goal of this method is to show a cool warning sign above the appropriate spawn point.
        public virtual void OnWarnPlayer(Notify n)
        {
            if (n == null || n.data == null)
            {
                return;
            }

            if (!n.data.ContainsKey("gameobject"))
            {
                return;
            }
            if (warningGO == null)
            {
                return;
            }

            GameObject go = (GameObject)n.data["gameobject"];
            if (go == null)
            {
                return;
            }

            //  Instantiate and Parent
            GameObject warnGo = Instantiate(warningGO, new Vector3(0.0f, go.transform.position.y), Quaternion.identity) as UnityEngine.GameObject;
            warnGo.transform.parent = go.transform;
        }

		/// <summary>
		/// Reads at most the first two touches. The first touch on the left half of the screen
		/// drives jump, and the first touch on the right half drives attack. Without left/right
		/// support, every touch drives jump. On a 1080-wide screen, a touch at x 300 jumps and one
		/// at 800 attacks; a touch at exactly 540, or a second left touch, is ignored when
		/// left/right input is supported.
		/// </summary>
		protected virtual void CheckTouchInput()
		{
			if (Input.touchCount <= 0)
			{
				return;
			}

			bool leftTouchFound = false;
			bool rightTouchFound = false;
			for (int i = 0; i < Input.touchCount && i < 2; ++i)
			{
				Touch t = Input.GetTouch(i);
				//	left side
				if ((!leftTouchFound && t.position.x < (Screen.width * 0.5f)) || (!SupportLeftRightInput()))
				{
					switch (t.phase)
					{
						case TouchPhase.Began:
							JumpButtonPressed();
							break;
						case TouchPhase.Moved:
						case TouchPhase.Stationary:
							JumpButtonRepeat();
							break;
						case TouchPhase.Ended:
						case TouchPhase.Canceled:
							JumpButtonReleased();
							break;
						default:
							break;
					}
					leftTouchFound = true;
				}
				//	right side
				else if (SupportLeftRightInput() && !rightTouchFound)
				{
					if (t.position.x > (Screen.width * 0.5f))
					{
						switch (t.phase)
						{
							case TouchPhase.Began:
								AttackButtonPressed();
								break;
							case TouchPhase.Moved:
							case TouchPhase.Stationary:
								AttackButtonRepeat();
								break;
							case TouchPhase.Ended:
							case TouchPhase.Canceled:
								AttackButtonReleased();
								break;
							default:
								break;
						}
						rightTouchFound = true;
					}
				}
			}
		}

		/// <summary>
		/// Left mouse button or left arrow counts as left; right mouse button or right arrow counts
		/// as right. On the frame of a press the held checks are also true, so the else-if chains
		/// make sure only the Pressed call is made. Without left/right support, both sides feed
		/// jump.
		/// </summary>
		protected virtual void CheckKeyMouseInput()
		{
			//	check both keyboard and mouse for jump and attack buttons

			//	left stuff
			bool leftPressed = Input.GetMouseButtonDown(0) || Input.GetKeyDown("left");
			bool leftRepeat = Input.GetMouseButton(0) || Input.GetKey("left");
			bool leftReleased = Input.GetMouseButtonUp(0) || Input.GetKeyUp("left");
			//	right stuff
			bool rightPressed = Input.GetMouseButtonDown(1) || Input.GetKeyDown("right");
			bool rightRepeat = Input.GetMouseButton(1) || Input.GetKey("right");
			bool rightReleased = Input.GetMouseButtonUp(1) || Input.GetKeyUp("right");

			if (SupportLeftRightInput())
			{
				if (leftPressed)
				{
					JumpButtonPressed();
				}
				else if (leftRepeat)
				{
					JumpButtonRepeat();
				}
				else if (leftReleased)
				{
					JumpButtonReleased();
				}
				if (rightPressed)
				{
					AttackButtonPressed();
				}
				else if (rightRepeat)
				{
					AttackButtonRepeat();
				}
				else if (rightReleased)
				{
					AttackButtonReleased();
				}
			}
			else
			{
				if (leftPressed || rightPressed)
				{
					JumpButtonPressed();
				}
				else if (leftRepeat || rightRepeat)
				{
					JumpButtonRepeat();
				}
				else if (leftReleased || rightReleased)
				{
					JumpButtonReleased();
				}
			}
		}

		/// <summary>
		/// Casts a ray straight up from the runner with raycastsHitTriggers switched on, so trigger
		/// colliders tagged Section are found; the global setting is restored afterwards. Each
		/// Section hit whose name differs from the current one posts CurrentSectionChanged. If
		/// several sections are hit, each becomes current in turn and the last one wins.
		/// </summary>
		protected virtual void UpdateSection()
		{
			sectionCheckInt -= Time.deltaTime;
			if (sectionCheckInt > 0.0f)
			{
				return;
			}
			sectionCheckInt = 0.5f;

			bool hitTriggers = Physics2D.raycastsHitTriggers;
			Physics2D.raycastsHitTriggers = true;
            // Results land in the fixed buffer of SECTION_RC_SIZE, so at most ten hits are seen.
            // Slots past the hit count keep hits from earlier casts, so only the first hitCount are
            // read.
            int hitCount = Physics2D.RaycastNonAlloc(transform.position, Vector2.up, sectionRCResult);

			for (int i = 0; i < hitCount; i++)
			{
				RaycastHit2D hit = sectionRCResult[i];
				if (hit && hit.collider && hit.collider.gameObject)
				{
					if (hit.collider.gameObject.CompareTag("Section"))
					{
						string name = hit.collider.gameObject.name;
						if (sectionCurrent != name)
						{
							// Keeps the old name as the previous section before the new one
							// replaces it.
							sectionPrevious = string.Copy(sectionCurrent);
							sectionCurrent = name;
							sectionCurrentGo = hit.collider.gameObject;

							Hashtable data = new Hashtable();
							data.Add("name", name);
							data.Add("gameobject", sectionCurrentGo);
							GetNotifyMgr().PostNotify(NotifyType.CurrentSectionChanged, this, data);

							// A section without SectionTutorialText posts an empty tutorial text,
							// which lets listeners clear any text left over from the earlier
							// section.
							if (sectionCurrentGo.GetComponent<SectionTutorialText>() == null)
							{
								data = new Hashtable();
								data.Add("name", string.Empty);
								GetNotifyMgr().PostNotify(NotifyType.RunTutorialText, this, data);
							}
						}
					}
				}
			}
			Physics2D.raycastsHitTriggers = hitTriggers;
		}

		/// <summary>
		/// Called once per whole unit from UpdateDistance; subclasses can extend it.
		/// </summary>
		protected virtual void NotifyRunOneMeter()
		{
			totalTravelDistance++;
		}

		protected List<RunBoostLogic> boostSet = new List<RunBoostLogic>();
		/// <summary>
		/// Removes finished boosts one at a time. The scan restarts after each removal, because
		/// removing from a list during foreach would throw. removeIndex counts the items visited,
		/// so at the break it points to the finished boost. Null entries are skipped and kept in
		/// the list.
		/// </summary>
		protected virtual void UpdateBoosts()
		{
			bool weRemovedA = true;
			while (weRemovedA)
			{
				weRemovedA = false;
				int removeIndex = -1;
				foreach (RunBoostLogic b in boostSet)
				{
					++removeIndex;
					if (b == null)
					{
						continue;
					}
					if (!b.IsDone())
					{
						continue;
					}
					weRemovedA = true;
					break;
				}
				if ( (weRemovedA) && (removeIndex >= 0) && (removeIndex < boostSet.Count) )
				{
					boostSet.RemoveAt(removeIndex);
				}
			}
		}

		//	Helper Methods
		public virtual string GetNamePrefix()
		{
			return "Runner";
		}
		/// <summary>
		/// Removes the prefix wherever it appears in the object name, so for example "RunnerNinja"
		/// gives "Ninja".
		/// </summary>
		public virtual string GetCharName()
		{
			string name = gameObject.name;
			name = name.Replace(GetNamePrefix(), string.Empty);
			return name;
		}
		/// <summary>
		/// The cast truncates toward zero: x 12.9 gives 12, and x -0.5 gives 0.
		/// </summary>
		public virtual int GetDistance()
		{
			return (int)transform.position.x;
		}
		public virtual bool SupportLeftRightInput()
		{
			return false;
		}
		public virtual bool IsShielded()
		{
			return false;
		}
		public virtual bool IsDead()
		{
			return false;
		}
		public virtual bool IsDying()
		{
			return false;
		}
		public virtual void SetDying()
		{
		}
		public int GetTotalTravelDistance()
		{
			return totalTravelDistance;
		}
		public RunnerPlane GetRunnerPlane()
		{
			return plane;
		}
		protected GSRun gsRun;
		/// <summary>
		/// Caches the state only while the current state is named "run"; otherwise it returns null
		/// and tries again on the next call. Once cached, the value is kept even after the state
		/// changes.
		/// </summary>
		protected GSRun GetGSRun()
		{
			if (gsRun == null)
			{
				GameStateMgr gsm = GameMgr.Instance.GetGameStateMgr();
				if (gsm != null)
				{
					if (gsm.GetCurrentStateName() == "run")
					{
						gsRun = (GSRun)gsm.GetCurrentState();
					}
				}
			}
			return gsRun;
		}
		/// <summary>
		/// Holding Space makes both kill handlers return before the runner is set dying.
		/// </summary>
		public virtual bool IsCheatKeyHeld()
		{
			return Input.GetKey(KeyCode.Space);
		}
		public virtual bool IsRunStarted()
		{
			return true;
		}
		protected float GetStateTimeElapsed()
		{
			GameStateMgr gsm = GetGameStateMgr();
			if (gsm == null)
			{
				return 0.0f;
			}
			return gsm.GetTimeElapsed();
		}
		protected float GetRunTimeElapsed()
		{
			if (GetGSRun() == null)
			{
				return 0.0f;
			}
			return GetGSRun().GetTimeInRun();
		}
		/// <summary>
		/// Clamps a negative sky-coin count to zero.
		/// </summary>
		private int GetTotalCoinsFromSky()
		{
			GSRun g = GetGSRun();
			if (g == null)
			{
				return 0;
			}

			if (g.GetCoinsFromSky() <= 0)
			{
				return 0;
			}
			return g.GetCoinsFromSky();
		}
		/// <summary>
		/// Returns "no_coins" when there is no current section or no CoinGroup in it; otherwise it
		/// returns the name of the object holding the first CoinGroup found.
		/// </summary>
		public string GetCurrCoinPrefab()
		{
			string r = "no_coins";
			if (sectionCurrentGo == null)
			{
				return r;
			}

			CoinGroup cg = sectionCurrentGo.GetComponentInChildren<CoinGroup>();
			if (cg != null)
			{
				r = cg.gameObject.name;
			}
			return r;
		}
		public float GetCurrSectionDifficulty()
		{
			if (sectionCurrentGo == null)
			{
				return 0.0f;
			}

			float r = 0.0f;
			DataSection ds = sectionCurrentGo.GetComponent<DataSection>();
			if (ds != null)
			{
				r = ds.GetRoomDifficulty();
			}
			return r;
		}

		/// <summary>
		/// Returns the info of boosts that are still running, skipping the ones that report done.
		/// </summary>
		public List<DataRunBoosts.Info> GetBoosts()
		{
			List<DataRunBoosts.Info> ret = new List<DataRunBoosts.Info>();
			foreach (RunBoostLogic b in boostSet)
			{
				if (b.IsDone())
				{
					continue;
				}
				ret.Add(b.GetInfo());
			}
			return ret;
		}

		/// <summary>
		/// Sets prevDistance to the current x, so the starting position is not counted as
		/// travelled. Without it, a runner starting at x 50 would count 50 units on the first
		/// UpdateDistance.
		/// </summary>
		public virtual void Init()
		{
			timeInUse = 0.0f;
			totalTravelDistance = 0;
			sectionPrevious = string.Empty;
			goPlayerSprite = Util.Find(gameObject, "PlayerSprite");
			prevDistance = GetDistance();
			ResetBoosts();
			GetGSRun();
		}
		/// <summary>
		/// Re-bases the distance counter and clears both buttons, so input held before the run does
		/// not carry into it.
		/// </summary>
		public virtual void StartRun()
		{
			prevDistance = GetDistance();
			JumpButtonReleased();
			AttackButtonReleased();
		}
		public virtual void PreSwitchMode()
		{
			ResetPowerUp();
		}
		/// <summary>
		/// Deactivates the power-up controller first. The stored name, time and object are cleared
		/// only if a child with the stored name is still found; otherwise they stay set and no
		/// notification is posted.
		/// </summary>
		public virtual void ResetPowerUp()
		{
			if (powerUpName == string.Empty)
			{
				return;
			}

			PowerUpController puc = null;
			if (powerUpGo != null)
			{
				puc = powerUpGo.GetComponent<PowerUpController>();
				if (puc != null)
				{
					puc.Deactivate();
				}
			}

			GameObject g = Util.Find(gameObject, powerUpName);
			if (g == null)
			{
				return;
			}
		
			AnimatorHelper ah = goPlayerSprite.GetComponent<AnimatorHelper>();
			if (ah != null)
			{
				ah.PowerUpRemoved(powerUpName);
			}

			Util.Log("ResetPowerUp " + powerUpName);

			powerUpName = string.Empty;
			powerUpTime = 0.0f;

			powerUpGo = null;

			NotifyPowerUpChanged();
		}
		/// <summary>
		/// If the same power-up is picked up again, powerUpTime is reset to the raw duration,
		/// without the boost multiplier and without calling Activate again. For a different
		/// power-up, the old one is reset first and the duration is scaled: 10 seconds with a 1.5
		/// multiplier gives 15. If no child with the new name exists, the old power-up is already
		/// cleared and none replaces it.
		/// </summary>
		public virtual void SetPowerUp(string p, float duration)
		{
			if (p == powerUpName)
			{
				powerUpTime = duration;

				AnimatorHelper ah = goPlayerSprite.GetComponent<AnimatorHelper>();
				if (ah != null)
				{
					ah.PowerUpAdded(powerUpName);
				}

				NotifyPowerUpChanged();
				return;
			}

			ResetPowerUp();

			Util.Log("SetPowerUp " + p);
			GameObject g = Util.Find(gameObject, p);
			if (g == null)
			{
				return;
			}
			duration *= GetBoostPowerUpTimeMult();

			PowerUpController puc = g.GetComponent<PowerUpController>();
			if (puc != null)
			{
				puc.Activate(duration, powerupFadeStart);
			}
			powerUpName = p;
			powerUpTime = duration;

			powerUpGo = g;

			AnimatorHelper ah2 = goPlayerSprite.GetComponent<AnimatorHelper>();
			if (ah2 != null)
			{
				ah2.PowerUpAdded(powerUpName);
			}

			NotifyPowerUpChanged();
		}
		/// <summary>
		/// Listeners get the name and duration; an empty name means the power-up ended.
		/// </summary>
		protected virtual void NotifyPowerUpChanged()
		{
			Hashtable data = new Hashtable();
			data.Add("name", powerUpName);
			data.Add("duration", powerUpTime);
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null)
			{
				nm.PostNotify(NotifyType.PowerUpChanged, this, data);
			}
		}

		/// <summary>
		/// A null result from Create is dropped without logging.
		/// </summary>
		public virtual void AddBoost(DataRunBoosts.Info info)
		{
			RunBoostLogic rbl = RunBoostLogic.Create(info);
			if (rbl != null)
			{
				Util.Log("Added boost " + info.GetLocName());
				boostSet.Add(rbl);
			}
		}
		protected virtual void ResetBoosts()
		{
			Util.Log("ResetBoosts");
			boostSet.Clear();
		}
		/// <summary>
		/// Head-start distances add up; with no boosts the result is 0.
		/// </summary>
		public float GetBoostHeadStartDist()
		{
			float r = 0.0f;
			foreach (RunBoostLogic b in boostSet)
			{
				r += b.GetHeadStartDist();
			}
			return r;
		}
		/// <summary>
		/// Multipliers multiply: boosts with 1.2 and 1.5 give 1.8, and no boosts give 1.0.
		/// </summary>
		public float GetBoostPowerUpDistMult()
		{
			float r = 1.0f;
			foreach (RunBoostLogic b in boostSet)
			{
				r *= b.GetPowerUpDistMult();
			}
			return r;
		}
		public float GetBoostPowerUpTimeMult()
		{
			float r = 1.0f;
			foreach (RunBoostLogic b in boostSet)
			{
				r *= b.GetPowerUpTimeMult();
			}
			return r;
		}

		//	optional: allow for char specific features to be added
		public virtual void JumpButtonPressed()
		{
			jumpBtn = (jumpBtn == ButtonState.Pressed) ? ButtonState.Repeat : ButtonState.Pressed;
		}
		/// <summary>
		/// Only promotes Pressed to Repeat; a held report while Released leaves it Released, so a
		/// hold only counts after a press has been seen.
		/// </summary>
		public virtual void JumpButtonRepeat()
		{
			jumpBtn = (jumpBtn == ButtonState.Pressed) ? ButtonState.Repeat : jumpBtn;
		}
		public virtual void JumpButtonReleased()
		{
			jumpBtn = ButtonState.Released;
		}

		/// <summary>
		/// Unlike jump, a repeated press report always sets Pressed again.
		/// </summary>
		public virtual void AttackButtonPressed()
		{
			attackBtn = ButtonState.Pressed;
		}
		public virtual void AttackButtonRepeat()
		{
			attackBtn = (attackBtn == ButtonState.Pressed) ? ButtonState.Repeat : attackBtn;
		}
		public virtual void AttackButtonReleased()
		{
			attackBtn = ButtonState.Released;
		}

		//	Listeners: optoinal
		public virtual void TrackRunDeath(string cause)
		{
			int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);

			float timeInLevel = GetRunTimeElapsed();

			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("run.death.player." + cause);
			GA.Analytics.EventAddData("distancetravelled", GetDistance().ToString());
			GA.Analytics.EventAddData("totaltimeinlevel", timeInLevel.ToString());
			GA.Analytics.EventAddData("currentprefab", sectionCurrent + ";" + GetCurrCoinPrefab() + ";" + GetCurrSectionDifficulty().ToString());
			GA.Analytics.EventAddData("playerlevel", playerLevel.ToString());
			GA.Analytics.EventDataEnd();
		}

		/// <summary>
		/// Ground coins are the current coins minus the sky coins; for example, 120 coins with 45
		/// from the sky gives 75. Jump counts stay at zero when there is no run state.
		/// </summary>
		void TrackLeaveEvent(string e)
		{
			int jumps = 0;
			int doubleJumps = 0;
			int coins =  GameMgr.GetUDM().GetInt("CurrentCoins", 0);
			int enemiesKilled = GameMgr.GetUDM().GetInt("CurrentEnemyKill", 0);
			int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			float timeInLevel = GetRunTimeElapsed();
			GSRun gs = GetGSRun();
			if (gs != null)
			{
				jumps = gs.GetJumps();
				doubleJumps = gs.GetDoubleJumps();
			}
			int coinsFromSky = GetTotalCoinsFromSky();
			int coinsFromGround = coins - coinsFromSky;
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("run.map." + e);
			GA.Analytics.EventAddData("distancetravelled", GetDistance().ToString());
			GA.Analytics.EventAddData("totaltimeinlevel", timeInLevel.ToString());
			GA.Analytics.EventAddData("currentprefab", sectionCurrent + ";" + GetCurrCoinPrefab().ToString() + ";" + GetCurrSectionDifficulty());
			GA.Analytics.EventAddData("coinsfromsky", coinsFromSky.ToString());
			GA.Analytics.EventAddData("coinsfromground", coinsFromGround.ToString());
			GA.Analytics.EventAddData("enemieskilled", enemiesKilled.ToString());
			GA.Analytics.EventAddData("playerlevel", playerLevel.ToString());
			GA.Analytics.EventAddData("jumps", jumps.ToString());
			GA.Analytics.EventAddData("doublejumps", doubleJumps.ToString());
			GA.Analytics.EventDataEnd();
		}

		//	Game Logic Related
		public virtual void OnEnemyKillPlayer(Notify n)
		{
			//	us just died
			if (IsDead() || IsDying() )
			{
				return;
			}
			
			//	cheating ^_^
			if (IsCheatKeyHeld())
			{
				return;
			}
			
			Util.Log(GetType().Name + "::" + MethodBase.GetCurrentMethod().Name);
			SetDying();
			
			string cause = string.Empty;
			if (n != null && n.data != null && n.data.ContainsKey("name"))
			{
				cause = (string)n.data["name"];
			}
			TrackRunDeath(cause);
		}
		/// <summary>
		/// Same flow as the enemy kill, but an active shield also blocks the death.
		/// </summary>
		public virtual void OnHazardKillPlayer(Notify n)
		{
			// us just died, or we have a goodfella flaming shield on
			if (IsDead() || IsDying() || IsShielded())
			{
				return;
			}
			
			//	cheating ^_^
			if (IsCheatKeyHeld())
			{
				return;
			}
			
			Util.Log(GetType().Name + "::" + MethodBase.GetCurrentMethod().Name);
			SetDying();
			
			string cause = string.Empty;
			if (n != null && n.data != null && n.data.ContainsKey("name"))
			{
				cause = (string)n.data["name"];
			}
			TrackRunDeath(cause);
		}

		public virtual void OnPauseGame(Notify n)
		{
		}
		public virtual void OnUnpauseGame(Notify n)
		{
		}
		public virtual void OnUIReviveExpired(Notify n)
		{
		}

		/// <summary>
		/// Stops the body, plays the finish sound and ends any active power-up.
		/// </summary>
		public virtual void OnEndReached(Notify n)
		{
			rigidbody2D.velocity = Vector3.zero;

			GetAudioMgr().PlaySFX(clipFinishRun);

			ResetPowerUp();
		}
		
		/// <summary>
		/// Does nothing without a "reviveexpired" entry. That flag picks the event name: a retry
		/// after the revive offer ran out, or a retry from pause.
		/// </summary>
		public virtual void OnUIPauseRetry(Notify n)
		{
			if (n == null || n.data == null)
			{
				return;
			}
			if (!n.data.ContainsKey("reviveexpired"))
			{
				return;
			}
			bool reviveExpired = (bool)n.data["reviveexpired"];
			
			string actionTaken = string.Empty;
			int jumps = 0;
			int doubleJumps = 0;
			int coinsFromSky = GetTotalCoinsFromSky();
			int coins = GameMgr.GetUDM().GetInt("CurrentCoins",0);
			int coinsFromGround = coins -coinsFromSky;
			int enemiesKilled = GameMgr.GetUDM().GetInt("CurrentEnemyKill", 0);
			int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			float timeInLevel = GetRunTimeElapsed();
			GSRun gs = GetGSRun();
			if (gs != null)
			{
				jumps = gs.GetJumps();
				doubleJumps = gs.GetDoubleJumps();
			}
			if (reviveExpired)
			{
				actionTaken = "run.retry.norevive";
			}
			else
			{
				actionTaken = "run.retry.pause";
			}
			
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName(actionTaken);
			GA.Analytics.EventAddData("distancetravelled", GetDistance().ToString());
			GA.Analytics.EventAddData("currentprefab", sectionCurrent + ";" + GetCurrCoinPrefab().ToString() + ";" + GetCurrSectionDifficulty());
			GA.Analytics.EventAddData("totaltimeinlevel", timeInLevel.ToString());
			GA.Analytics.EventAddData("coinsfromsky", coinsFromSky.ToString());
			GA.Analytics.EventAddData("coinsfromground", coinsFromGround.ToString());
			GA.Analytics.EventAddData("enemieskilled", enemiesKilled.ToString());
			GA.Analytics.EventAddData("playerlevel", playerLevel.ToString());
			GA.Analytics.EventAddData("jumps", jumps.ToString());
			GA.Analytics.EventAddData("doublejumps", doubleJumps.ToString());
			GA.Analytics.EventDataEnd();
		}
		/// <summary>
		/// Ends the power-up before the leave event is recorded.
		/// </summary>
		public virtual void OnUIPauseQuit(Notify n)
		{
			ResetPowerUp();
			TrackLeaveEvent("pause");
		}
		/// <summary>
		/// Registered for UISummaryContinue; it records the exit as "norevive".
		/// </summary>
		public virtual void OnUISummaryQuit(Notify n)
		{
			ResetPowerUp();
			TrackLeaveEvent("norevive");
		}
	}
}
