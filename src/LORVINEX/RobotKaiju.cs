/*
 * Computer-controlled opponent built on the fighter base. InitWithDataRobotFight sets its HP,
 * loads up to five attacks from DataKaijuAttack children and then runs the base Init. While Idle,
 * UpdateAI waits attackInterval seconds between attempts and usually launches a random attack
 * whose cooldown is ready.
 */
namespace LORVINEX
{
using System.Collections.Generic;
using UnityEngine;

public class RobotKaiju : RobotFighter
{
	[Tooltip("Seconds to wait before attacking again")]
	public float				attackInterval = 2.0f;
	private Counter				delay = new Counter(1.0f);

	#region custom functions
	/// <summary>
	/// Sets goTarget before InitAttacks runs, because each attack's Setup receives this.goTarget.
	/// </summary>
	void InitCustom()
	{
		delay.SetLimit(attackInterval);
		attackList.Clear();
		goTarget = GameMgr.Instance.GetPlayerGO();
	}
	#endregion
	
	#region public functions
	public override void InitWithDataRobotFight(DataRobotFight data)
	{
		if(data == null) {return;}
		if(data.info == null) {return;}
		if(data.gameObject == null) {return;}
		
		InitCustom();
		InitHP(data.info.baseHP);
		InitAttacks(data.gameObject);
		
		base.Init();
	}
	
	private void InitAttacks(GameObject goAttackParent)
	{
		if(goAttackParent == null) {return;}
		
		DataRobotMode drm = GameMgr.Instance.GetDataRobotMode();
		if(drm == null) {return;}
		
		int count = 0;
		DataKaijuAttack[] attacks = goAttackParent.GetComponentsInChildren<DataKaijuAttack>();
		foreach(DataKaijuAttack dka in attacks)
		{
			// Caps the kaiju at five attacks.
			if(count >= 5) {break;}
			
			if(dka == null) {continue;}
			if(dka.info == null) {continue;}

			InfoRobotAttack attack = drm.GetAttack(dka.info.attackName);
			if(attack == null) {continue;}
			
			Util.Log( "Kaiju Attack "+attack.name );
		
			attackList.Add( new RobotAttack(attack, dka.info.mult) );
			// Attacks marked targetSelf aim at the kaiju itself.
			GameObject goTarget = attack.targetSelf ? gameObject : this.goTarget;
			attackList[attackList.Count-1].Setup(isPlayer, gameObject, goTarget, dka.info.clipAttackOverride);
			
			count++;
		}
	}
	#endregion
	
	#region virtual functions
	protected override void UpdateAI()
	{
		if(fsm.GetCurrentState() == "Attack") {return;}
		
		delay.Update(Time.deltaTime);
		// A check is made only once per attackInterval, and the counter restarts whether or not an
		// attack follows.
		if(!delay.IsReady()) {return;}
		delay.Reset();
		
		// Skips roughly 15% of checks.
		if(Random.Range(0.0f, 1.0f) > 0.85f) {return;}

		// make a list of available attacks (cooldown is done)
		List<RobotAttack> availableActions = new List<RobotAttack>();
		foreach(RobotAttack ra in attackList)
		{
			if(ra.IsReady())
			{
				availableActions.Add(ra);
			}
		}
		if(availableActions.Count == 0) {return;}
		
		// The integer overload excludes the upper bound, so pos is always a valid index.
		int pos = Random.Range(0, availableActions.Count);
		availableActions[pos].PreAttack();
		availableActions[pos].DoAttack();

		fsm.SetState("Attack");
	}
	#endregion
}
}
