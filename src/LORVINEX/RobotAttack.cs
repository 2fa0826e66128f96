using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Runtime attack of one fighter. PreAttack restarts the cooldown and marks it active; DoAttack
	/// adds a RobotAttackBehaviour to the owner and runs the info's attack steps on it. Only one
	/// attack runs at a time: the run waits for GSRobot.RequestAttack, and RobotAttackDone frees it.
	/// </summary>
	public class RobotAttack
	{
		public Counter cooldown;

		private InfoRobotAttack info;
		private InfoDamageRange[] mult;
		private GameObject owner;
		private GameObject target;
		private AudioClip clipOverride;
		private RobotAttackBehaviour behaviour;
		private bool active;
		private bool interrupted;

		public RobotAttack(InfoRobotAttack info, InfoDamageRange[] mult)
		{
			this.info = info;
			this.mult = mult;
			cooldown = new Counter(info.cooldown);
		}

		public void Init()
		{
			active = false;
			interrupted = false;
			behaviour = null;
			cooldown.Reset();
		}

		/// <summary>
		/// isPlayer is not needed here: the fighters tell player from kaiju themselves.
		/// </summary>
		public void Setup(bool isPlayer, GameObject owner, GameObject target, AudioClip clipOverride)
		{
			this.owner = owner;
			this.target = target;
			this.clipOverride = clipOverride;
		}

		/// <summary>
		/// The cooldown runs only while the attack is not queued or running.
		/// </summary>
		public void Update(float dt)
		{
			if(!active)
			{
				cooldown.Update(dt);
			}
		}

		public bool IsActive()
		{
			return active;
		}

		public bool IsReady()
		{
			return !active && cooldown.IsReady();
		}

		public void PreAttack()
		{
			active = true;
			interrupted = false;
			cooldown.Reset();
		}

		public void DoAttack()
		{
			active = true;
			behaviour = owner.AddComponent<RobotAttackBehaviour>();
			behaviour.infoAttack = info;
			behaviour.StartCoroutine(AttackCR(behaviour));
		}

		/// <summary>
		/// The run stops before its next step and posts RobotAttackDone once it holds the lock.
		/// </summary>
		public void Interrupt()
		{
			if(active)
			{
				interrupted = true;
			}
		}

		public string GetIcon()
		{
			return info.icon;
		}

		public RobotAttackBehaviour GetBehaviour()
		{
			return behaviour;
		}

		#region attack run
		IEnumerator AttackCR(RobotAttackBehaviour b)
		{
			GSRobot gs = null;
			if(b.GetGameStateMgr() != null)
			{
				gs = b.GetGameStateMgr().GetGameState("robot") as GSRobot;
			}

			// Init (new fight or retry) drops this run by clearing behaviour.
			while(behaviour == b && gs != null && !gs.RequestAttack())
			{
				yield return null;
			}
			if(behaviour != b) {yield break;}

			if(!interrupted && !IsFightOver())
			{
				Post(b, NotifyType.RobotAttackStart, Data("gameobject", owner, "target", target, "info", info));

				AttackStep[] steps = info.attackSteps;
				if(steps == null) {steps = new AttackStep[0];}

				int hits = 0;
				foreach(AttackStep step in steps)
				{
					if(step.damage > 0) {hits++;}
				}
				bool showTargets = (target != null && target != owner && hits > 0);
				if(showTargets)
				{
					Post(b, NotifyType.RobotFighterShowTargets, Data("gameobject", target, "targetcount", hits));
				}

				PlaySFX(b, clipOverride);
				int hit = 0;
				foreach(AttackStep step in steps)
				{
					if(step.anim != RobotAnimType.Null)
					{
						Util.SetAnimation(owner, step.anim.ToString());
					}
					if(clipOverride == null)
					{
						PlaySFX(b, step.clip);
					}

					yield return new WaitForSeconds(step.time);
					if(behaviour != b) {yield break;}
					if(interrupted || IsFightOver()) {break;}

					DoStep(b, step, hit);
					if(step.damage > 0) {hit++;}
				}

				if(showTargets)
				{
					Post(b, NotifyType.RobotFighterShowTargets, Data("gameobject", target, "targetcount", 0));
				}
			}

			active = false;
			interrupted = false;
			behaviour = null;
			// After a win or loss the fighters stay as the fight left them.
			if(!IsFightOver())
			{
				Post(b, NotifyType.RobotAttackDone, Data("gameobject", owner, "target", target, "info", info));
			}
			Object.Destroy(b);
		}

		/// <summary>
		/// Damage (the kaiju's mult entry for this hit if it has any, else the step's) and heal get
		/// the owner's effect bonuses; the target fighter scales and applies them (RobotDoDamage).
		/// </summary>
		void DoStep(RobotAttackBehaviour b, AttackStep step, int hit)
		{
			if(target == null) {return;}

			int damage = step.damage;
			int heal = step.heal;
			if(damage > 0 && mult != null && mult.Length > 0)
			{
				InfoDamageRange range = mult[hit < mult.Length ? hit : mult.Length - 1];
				damage = (int)(range.damage * Random.Range(range.min, range.max));
			}

			RobotFighter rfOwner = owner.GetComponent<RobotFighter>();
			if(rfOwner != null)
			{
				if(damage > 0) {damage += (int)rfOwner.GetAddDamage();}
				if(heal > 0) {heal += (int)rfOwner.GetAddHeal();}
			}

			if(damage > 0 || heal > 0)
			{
				Post(b, NotifyType.RobotDoDamage, Data("target", target, "damage", damage, "heal", heal, "info", info));
			}

			if(damage > 0 && target != owner)
			{
				RobotFighter rfTarget = target.GetComponent<RobotFighter>();
				if(rfTarget != null)
				{
					GameObject spot = rfTarget.GetRandomTarget();
					if(spot != null)
					{
						rfTarget.CreateExplosion(spot.transform.position);
					}
				}
				Post(b, NotifyType.RobotFighterHit, Data("target", target));
			}

			if(!string.IsNullOrEmpty(step.effectName))
			{
				Post(b, NotifyType.AddEffectOverTime, Data("target", target, "effectname", step.effectName));
			}
		}

		bool IsFightOver()
		{
			RobotFighter rfOwner = owner.GetComponent<RobotFighter>();
			if(rfOwner != null && rfOwner.IsHPDepleted()) {return true;}
			if(target == null) {return false;}
			RobotFighter rfTarget = target.GetComponent<RobotFighter>();
			return rfTarget != null && rfTarget.IsHPDepleted();
		}

		void PlaySFX(RobotAttackBehaviour b, AudioClip clip)
		{
			if(clip != null && b.GetAudioMgr() != null)
			{
				b.GetAudioMgr().PlaySFX(clip);
			}
		}

		void Post(RobotAttackBehaviour b, NotifyType type, Hashtable data)
		{
			NotifyMgr nm = b.GetNotifyMgr();
			if(nm != null)
			{
				nm.PostNotify(type, b, data);
			}
		}

		// Hashtable from key, value pairs.
		static Hashtable Data(params object[] pairs)
		{
			Hashtable data = new Hashtable();
			for(int i = 0; i + 1 < pairs.Length; i += 2)
			{
				data.Add(pairs[i], pairs[i + 1]);
			}
			return data;
		}
		#endregion
	}
}
