/*
 * Runs the player's fighting robot. It sets HP from the stored player level and bonus. It fills
 * its attack list either from a fight's fixed attack names or from a loadout notification. It
 * fires attacks picked through notifications: a picked attack is prepared and its index queued,
 * then IdleUpdate fires it on a later state-machine update. Once their checks pass, both fill
 * paths clear the attack list, add attacks in order and call base.Init last.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	public class RobotPlayer : RobotFighter
	{
		public DataRobotPlayer robotPlayerStats = new DataRobotPlayer ();
		Queue<int> attackQueue                  = new Queue<int> ();
		/// <summary>
		/// InitWithDataRobotFight adds attacks in this color order. A color with no match is
		/// skipped, so later colors move up one index.
		/// </summary>
		RobotAttackColor[] colorOrder           = new RobotAttackColor[] { RobotAttackColor.Red, RobotAttackColor.Pink, RobotAttackColor.Blue, RobotAttackColor.Green, RobotAttackColor.Yellow };



#region Init
		/// <summary>
		/// Clears the attacks and any queued indices, so a repeated setup starts with no leftover
		/// attacks.
		/// </summary>
		void InitCustom ()
		{
			isPlayer = true;
			attackList.Clear ();
			attackQueue.Clear ();
		}



		void InitPlayerStats ()
		{
			int level       = GameMgr.GetUDM ().GetInt ("PlayerLevel", 0);
			robotPlayerStats.bonusHP = GameMgr.GetUDM ().GetInt ("RobotPlayerBonusHP", 0);

			// Example: baseHP 100, hpModifier 10, level 3 and bonusHP 5 give 100 + 10*2 + 5 = 125.
			// The default level 0 gives level - 1 = -1, which subtracts one hpModifier.
			int hp          = robotPlayerStats.baseHP + robotPlayerStats.hpModifier * (level - 1) + robotPlayerStats.bonusHP;
			InitHP (hp);
		}

		public override void Init ()
		{
			InitCustom ();
			InitPlayerStats ();
			base.Init ();
		}

		/// <summary>
		/// Builds the attack list from the fight's fixed attack names. It returns with nothing
		/// changed if the data, its name array or the robot mode data is missing or empty.
		/// </summary>
		public override void InitWithDataRobotFight (DataRobotFight data)
		{
			if (data == null)
				return;

			if (data.fixedPlayerAttacksName == null)
				return;	

			if (data.fixedPlayerAttacksName.Length <= 0)
				return;


			DataRobotMode dataRobotMode = GSRobot.GetDataRobotMode ();	
			if (dataRobotMode == null)
				return;


			InitCustom ();


			List<DataRobotAttack> predefinedAttacks = new List<DataRobotAttack> ();
			GameObject tmpGO                        = null;
			DataRobotAttack tmpAttack               = null;
			foreach (string attackName in data.fixedPlayerAttacksName)
			{
				if (string.IsNullOrEmpty (attackName))
					continue;

				// Names that are empty, not found under the robot mode object, or lacking attack
				// info are dropped without notice.
				tmpGO                               = Util.Find (dataRobotMode.gameObject, attackName);
				if (tmpGO == null)
					continue;

				tmpAttack                           = tmpGO.GetComponent <DataRobotAttack> ();
				if (tmpAttack == null || tmpAttack.info == null)
					continue;

				predefinedAttacks.Add (tmpAttack);
			}

			// Each color takes only the first matching attack in name order. Extra attacks of the
			// same color, and colors not in colorOrder, are never added.
			for (int i = 0; i < colorOrder.Length; i++)
			{
				foreach (DataRobotAttack predefinedAttack in predefinedAttacks)
				{
					if (predefinedAttack == null || predefinedAttack.info == null)
						continue;

					if (predefinedAttack.info.color != colorOrder[i])
						continue;

					AddAttack (predefinedAttack.info);
					predefinedAttack.info.SetOwnedByPlayer (true);
					break;
				}
			}


			// Calls base.Init, not this class's Init, so HP is not recomputed from the player
			// level on this path.
			base.Init ();
		}



		public override void AddListeners ()
		{
			base.AddListeners ();
			NotifyMgr notifyMgr                     = GetNotifyMgr ();
			if (notifyMgr != null)
			{
				notifyMgr.AddListener (NotifyType.RobotAttackSelected, OnAttackSelected);
				notifyMgr.AddListener (NotifyType.RobotLoadoutDone, OnLoadoutDone);
			}
		}

		public override void RemoveListeners ()
		{
			base.RemoveListeners ();
			NotifyMgr notifyMgr                     = GetNotifyMgr ();
			if (notifyMgr != null)
			{
				notifyMgr.RemoveListener (NotifyType.RobotAttackSelected, OnAttackSelected);
				notifyMgr.RemoveListener (NotifyType.RobotLoadoutDone, OnLoadoutDone);
			}
		}

		void AddAttack (InfoRobotAttack attack)
		{
			if (attack == null)
				return;

			// Self-targeting attacks aim at this robot. Others get goTarget as it stands when the
			// attack is added.
			attackList.Add (new RobotAttack (attack, null));
			GameObject target                       = attack.targetSelf ? gameObject : goTarget;
			attackList[attackList.Count - 1].Setup (isPlayer, gameObject, target, null);
		}
#endregion



#region FSM Overwrite
		protected override void IdleUpdate ()
		{
            base.IdleUpdate();
            // Fires at most one queued attack per idle update. An index outside the list is
            // dequeued and dropped.
            if (attackQueue.Count > 0)
			{
				int attackIndex                     = attackQueue.Dequeue ();

				if (attackIndex < attackList.Count && attackIndex >= 0)
				{
					attackList[attackIndex].DoAttack ();
					fsm.SetState ("Attack", false);
				}
			}
		}
#endregion



#region Notifications
		/// <summary>
		/// Acts only while the state machine is in "Idle". The notification's "index" is 1-based,
		/// so index 1 selects attackList[0].
		/// </summary>
		public void OnAttackSelected (Notify n)
		{
			if (fsm.GetCurrentState () != "Idle")
				return;

			if (n == null || n.data == null)
				return;	

			if (!n.data.ContainsKey ("index"))
				return;

			int attackIndex                         = (int)n.data ["index"];
			attackIndex                             -= 1;
			// An index past the end is ignored, and an attack that is already active is not queued
			// again.
			if (attackIndex >= attackList.Count)
				return;

			if (attackList[attackIndex].IsActive ())
				return;

			attackList[attackIndex].PreAttack ();
			attackQueue.Enqueue (attackIndex);
			UpdateCooldown (0.0f);
		}

		/// <summary>
		/// Rebuilds the attack list from the names in the notification's "list" entry. Attacks are
		/// added, and the analytics event sent, only when goTarget is set; otherwise the list stays
		/// empty before base.Init.
		/// </summary>
		public void OnLoadoutDone (Notify n)
		{
			if (n == null || n.data == null)
				return;	

			if (!n.data.ContainsKey ("list"))
				return;

			List<string> attackNameList                 = (List<string>)n.data ["list"];
			if (attackNameList == null)
				return;

			DataRobotMode dataRobotMode                 = GameMgr.Instance.GetDataRobotMode ();
			if (dataRobotMode == null)
				return;


			attackList.Clear ();

			int level                                   = GameMgr.GetUDM ().GetInt ("PlayerLevel", 0);
			if (goTarget != null)
			{
				GA.Analytics.EventDataBegin ();
				GA.Analytics.EventSetName (string.Format ("robot.{0}.loadout", goTarget.name));
				string attackLoadoutString              = string.Empty;
				InfoRobotAttack robotAttack             = null;
				foreach (string attackName in attackNameList)
				{
					robotAttack                         = dataRobotMode.GetAttack (attackName);

					AddAttack (robotAttack);
					// Joins each resolved attack's code in loadout order. Names that resolve to
					// null add nothing, and AddAttack ignores them too.
					if (robotAttack != null)
						attackLoadoutString             += robotAttack.code;
				}
				GA.Analytics.EventAddData ("loadout", attackLoadoutString);
				GA.Analytics.EventAddData ("playerlevel", level.ToString ());
				GA.Analytics.EventDataEnd ();
			}


			base.Init ();
		}

        public void OnShowChargeBar(Notify n)
        {
            if (n == null || n.data == null)
                return;
        }
#endregion
	}
}
