/*
 * Drives the robot-fight HUD. It listens on the notify manager for attack start, attack done, HUD
 * text and charge-attack events, and turns them into move labels, name tweens, floating text and
 * the charge bar. Show resets the move widgets and cooldown icons, then a coroutine reveals one
 * cooldown icon per player attack and posts RobotAttacksShown. Fight buttons post
 * RobotAttackSelected with a one-based slot. Update allows the pause button only while time
 * advances and no tutorial runs, and resuming the application opens the pause UI after a short
 * delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

namespace LORVINEX
{
	public class UIHUDRobot : UIBase
	{
		public GameObject goMoveKaiju;
		public GameObject goMovePlayer;
		public GameObject goNameKaiju;
		public GameObject goNamePlayer;
		public HUDText hudPlayer;
		public HUDText hudKaiju;
		public UIButton btnPause;

		/// <summary>
		/// Seconds waited before the first cooldown icon appears and between each following one;
		/// with 0.2 and three attacks, the last icon appears 0.6 s after Show.
		/// </summary>
		public float showAttackInterval = 0.2f;

		/// <summary>
		/// Filled on the first ResetCooldowns call and read by ShowAttacks; it stays null until
		/// Show has run.
		/// </summary>
		private CooldownProgress[] cooldowns;
        private TutorialMgr tutorialMgr;

		public UIHUDRobot()
			: base()
		{}

        // Use this for initialization
        override public void Start()
		{
			base.Start();

			// Floating-text components are looked up by child name; if a child is missing, the
			// matching HUD field keeps whatever was assigned in the inspector.
			GameObject goGUIText = Util.Find(gameObject, "FloatingTextPlayer");
			GameObject goKaijuTxt = Util.Find(gameObject, "FloatingTextKaiju");
			
			if(goGUIText != null)
			{
				hudPlayer = goGUIText.GetComponent<HUDText>();
			}
			
			if(goKaijuTxt != null)
			{
				hudKaiju = goKaijuTxt.GetComponent<HUDText>();			
			}

            // Cached once here, then read by Update and OnApplicationPause to block pausing while
            // the tutorial is active.
            tutorialMgr = GetTutorialMgr();
        }

		void Update()
		{
			// Starts as true and can only be switched off below, so the button is usable only
			// while time is passing and no tutorial is active.
			bool enabled = true;

			//Pause button, disable when no time passes
			if(Time.deltaTime <= 0)
			{
				enabled = false;
			}

            // No pause during the tutorial
            if (enabled && tutorialMgr != null && tutorialMgr.IsActive())
            {
                enabled = false;
            }

			//Update the pause button enable/disable status
			if(btnPause != null && btnPause.isEnabled != enabled)
			{
				// Written only when the value differs, so the button state is not reassigned every
				// frame.
				btnPause.isEnabled = enabled;
			}
		}

        #region Pause

        void OnApplicationPause(bool pauseStatus)
        {
            // Ignore pause during the tutorial
            if (tutorialMgr != null && tutorialMgr.IsActive())
            {
                return;
            }

            // Only the resume call (pauseStatus false) opens the pause UI. It is delayed 0.1 s
            // through Invoke by method name, so renaming OnPause would silently stop it.
            if (!pauseStatus)
			{
				Invoke("OnPause", 0.1f);
			}
		}

		#endregion

		#region Notification Adding and Removing

		/// <summary>
		/// The four handlers are subscribed on each enable and the same four are removed in
		/// OnDisable, so they only react while the HUD is active.
		/// </summary>
		void OnEnable()
		{
			NotifyMgr nMgr = GetNotifyMgr();
			if(nMgr != null)
			{
				nMgr.AddListener(NotifyType.RobotAttackStart, new NotifyMgr.NotifyDelegate(OnRobotAttackStart));
				nMgr.AddListener(NotifyType.RobotAttackDone, new NotifyMgr.NotifyDelegate(OnRobotAttackDone));
				nMgr.AddListener(NotifyType.RobotHUDTextMsg, new NotifyMgr.NotifyDelegate(OnRobotHUDText));
                nMgr.AddListener(NotifyType.ChargeAttack, new NotifyMgr.NotifyDelegate(OnRobotHUDChargeAttack));
			}
		}

		void OnDisable()
		{
			NotifyMgr nMgr = GetNotifyMgr();
			if(nMgr != null)
			{
				nMgr.RemoveListener(NotifyType.RobotAttackStart, new NotifyMgr.NotifyDelegate(OnRobotAttackStart));
				nMgr.RemoveListener(NotifyType.RobotAttackDone, new NotifyMgr.NotifyDelegate(OnRobotAttackDone));
				nMgr.RemoveListener(NotifyType.RobotHUDTextMsg, new NotifyMgr.NotifyDelegate(OnRobotHUDText));
                nMgr.RemoveListener(NotifyType.ChargeAttack, new NotifyMgr.NotifyDelegate(OnRobotHUDChargeAttack));
			}
		}

		#endregion

		#region Attack Widgets

		private void ResetAttackWidgets()
		{
			// Hides both move labels and stops both name tweens, so OnRobotAttackStart can then
			// turn on just the attacking side.
			NGUITools.SetActive(goMoveKaiju, false);
			NGUITools.SetActive(goMovePlayer, false);
			
			if(goNameKaiju != null)
			{
				UITweener[] tweens = goNameKaiju.GetComponents<UITweener>();
				foreach(UITweener tween in tweens)
				{
					tween.enabled = false;
				}
			}
			
			if(goNamePlayer != null)
			{
				UITweener[] tweens = goNamePlayer.GetComponents<UITweener>();
				foreach(UITweener tween in tweens)
				{
					tween.enabled = false;
				}
			}
		}

		private void ResetCooldowns()
		{
			//Cache all of the cooldowns one time
			if(cooldowns == null) cooldowns = GetComponentsInChildren<CooldownProgress>();

            if(cooldowns == null) return;

			//Disable all of the cooldowns
			foreach(CooldownProgress cp in cooldowns)
			{
                if(cp == null) continue;

                NGUITools.SetActive(cp.gameObject, false);
			}
		}

		#endregion

		#region Show or Hide

		public override void Show(Hashtable param)
		{
			base.Show(param);

			//Make sure the attacks are not visible at start
			ResetAttackWidgets();
			ResetCooldowns();
			// The coroutine iterates the cooldowns array filled by ResetCooldowns just above, so
			// this call order matters.
			StartCoroutine(ShowAttacks());

			//Get/set face player names
			InitNames();
		}

		void InitNames()
		{
			DataConstants dc = GameMgr.Instance.GetDataConstants();
			
			if(dc != null && goNamePlayer != null)
			{
				UILabel labelName = goNamePlayer.GetComponent<UILabel>();
				
				if(labelName != null)
				{
					labelName.text = Util.GetLoc(dc.nameRobot);
				}
			}

			GameStateMgr gsMgr = GetGameStateMgr();
			if(gsMgr != null && goNameKaiju != null)
			{
				// The explicit cast requires the current state to be a GSRobot; only a null state
				// is checked.
				GSRobot gsRobot = (GSRobot)gsMgr.GetCurrentState();
				if(gsRobot != null)
				{
					UILabel labelKaiju = goNameKaiju.GetComponent<UILabel>();
					
					if(labelKaiju != null)
					{
						labelKaiju.text = gsRobot.GetKaijuName();
					}
				}
			}
		}

        #endregion

		#region Attack Coroutines

		IEnumerator ShowAttacks()
		{
			yield return new WaitForSeconds(showAttackInterval);

			//Show/Activate the attacks that the player has available
			GameObject player = GameMgr.Instance.GetPlayerGO();
			if(player == null) yield break;

			RobotFighter robotFighter = player.GetComponent<RobotFighter>();
			if(robotFighter == null) yield break;

			int attackCount = robotFighter.GetAttackCount();

			int index = 0;
			// Icons are activated in order of their GameObject names, so child naming decides
			// which slot appears first. The loop stops after attackCount icons: with 3, it
			// activates three icons with a wait between each but none after the last.
			foreach(CooldownProgress cp in cooldowns.ToList<CooldownProgress>().OrderBy(t=>t.name))
			{
				NGUITools.SetActive(cp.gameObject, true);

				index++;

				if(index >= attackCount) break;

				yield return new WaitForSeconds(showAttackInterval);
			}
			
			if(GetNotifyMgr() != null)
			{
				// Posted once the reveal ends, including when the loop breaks at attackCount.
				GetNotifyMgr().PostNotify(NotifyType.RobotAttacksShown, this);
			}
		}

		#endregion

		#region Notification Handling

		public void OnPause()
		{
			UIMgr uiMgr = GetUIMgr();
			if(uiMgr == null) return;

			// Stops a second pause UI and a duplicate PauseGame notification when OnPause is
			// reached again while already paused.
			if(uiMgr.IsUIActive("UIPause")) return;
			
			uiMgr.ShowUI("UIPause");
			
			NotifyMgr nMgr = GetNotifyMgr();
			if(nMgr != null)
			{
				nMgr.PostNotify(NotifyType.PauseGame, this);
			}
		}
		
		private void OnPlayerAttack(int index)
		{
			NotifyMgr nMgr = GetNotifyMgr();
			if(nMgr != null)
			{
				// Listeners receive the side as "Player" and the button's one-based slot, from 1
				// to 5.
				Hashtable data = new Hashtable();
				
				data.Add("name", "Player");
				data.Add("index", index);
				
				nMgr.PostNotify(NotifyType.RobotAttackSelected, this, data);
			}			
		}

		//Called by fight buttons
        public void OnPlayer1Attack()
        {
            OnPlayerAttack(1);
        }

        public void OnPlayer2Attack()
        {
            OnPlayerAttack(2);
        }

        public void OnPlayer3Attack()
		{
			OnPlayerAttack(3);
		}
		
		public void OnPlayer4Attack()
		{
			OnPlayerAttack(4);
		}
		
		public void OnPlayer5Attack()
		{
			OnPlayerAttack(5);
		}

        public void OnRobotHUDChargeAttack(Notify n)
        {
            if (n == null || n.data == null)
            {
                return;
            }

            if (!n.data.ContainsKey("gameobject"))
            {
                return;
            }

            GameObject go = (GameObject)n.data["gameobject"];

            // The charge bar is only shown when the notifying object carries a RobotKaiju; this
            // class does not deactivate it.
            RobotKaiju rk = go.GetComponent<RobotKaiju>();
            if (rk == null)
            {
                return;
            }

            GameObject goFill = Util.Find(gameObject, "ChargeBar");
            if (goFill != null)
            {
                goFill.SetActive(true);
            }
        }

        public void OnRobotAttackStart(Notify n)
		{
            if (n == null || n.data == null)
            {
                return;
            }

			if(!n.data.ContainsKey("gameobject"))
            {
                return;
            }

			if(!n.data.ContainsKey("info"))
			{
                return;
			}

			InfoRobotAttack info = (InfoRobotAttack)n.data["info"];
			string name = info.name;
			string loc = Util.GetLoc(info.nameLocalized);
			GameObject who = (GameObject)n.data["gameobject"];

            Util.Log("Attack Start: " + name + " " + who.name);

			UILabel lblMove = null;

			// Clearing first means a new attack replaces the previous label and tweens instead of
			// adding to them.
			ResetAttackWidgets();

			// The side is chosen by a case-insensitive substring of the object name. A name
			// containing both words turns on both sides, and the player label then gets the text
			// because it is assigned last.
			if(who.name.IndexOf("Kaiju", StringComparison.InvariantCultureIgnoreCase) != -1)
			{
				if(goMoveKaiju != null)
				{
					NGUITools.SetActive(goMoveKaiju, true);
					lblMove = goMoveKaiju.GetComponent<UILabel>();
				}
				
				if(goNameKaiju != null)
				{
					UITweener[] tweens = goNameKaiju.GetComponents<UITweener>();
					foreach(UITweener tween in tweens)
					{
						tween.enabled = true;
					}
				}
			}
			
			if(who.name.IndexOf("Player", StringComparison.InvariantCultureIgnoreCase) != -1)
			{
				if(goMovePlayer != null)
				{
					NGUITools.SetActive(goMovePlayer, true);
					lblMove = goMovePlayer.GetComponent<UILabel>();
				}
				
				if(goNamePlayer != null)
				{
					UITweener[] tweens = goNamePlayer.GetComponents<UITweener>();
					foreach(UITweener tween in tweens)
					{
						tween.enabled = true;
					}
				}
			}

			if(lblMove != null)
			{
				// Shows the localized attack name; info.name appears only in the log line.
				lblMove.text = loc;
			}
		}
		
		public void OnRobotAttackDone(Notify n)
		{
			ResetAttackWidgets();
		}

		public void OnRobotHUDText(Notify n)
		{
			// Returns early because there is nowhere to display text when both floating-text
			// components are missing.
			if(hudPlayer == null && hudKaiju == null) return;

            if (n == null || n.data == null)
            {
                return;
            }

			if(!n.data.ContainsKey("name"))
            {
                return;
            }

			string name = (string)n.data["name"];
			string text = string.Empty;
			Color color = Color.white;
			
			// Damage takes precedence over message: 5 becomes "+5" in green, -3 stays "-3" in red,
			// and 0 is "0" in white. With neither key, an empty white entry is added.
			if(n.data.ContainsKey("damage"))
			{
				int damage = (int)n.data["damage"];
				if(damage > 0)
				{
					text = "+" + damage.ToString();
				}
				else
				{
					text = damage.ToString();
				}
				
				if(damage > 0)
				{
					color = Color.green;
				}
				else if(damage < 0)
				{
					color = Color.red;
				}
				else
				{	
					color = Color.white;
				}
			}
			else if(n.data.ContainsKey("message"))
			{
				text = (string)n.data["message"];
				color = Color.white;
			}

            // Only a name equal to "Player", ignoring case, goes to the player text; any other
            // name, including unknown ones, goes to the kaiju text.
            if (String.Compare(name, "Player", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				if(hudPlayer != null)
				{
					hudPlayer.Add(text, color, 1f);
				}
			}
			else
			{
				if(hudKaiju != null)
				{
					hudKaiju.Add(text, color, 1f);
				}
			}
		}

		#endregion

	}
}
