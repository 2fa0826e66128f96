/*
 * Drives one side of a robot fight through a six-state machine (Stop, Idle, Attack, Hurt, Dying,
 * Celebrate). Update ticks that machine every frame, and the Idle and Attack states advance attack
 * cooldowns and effect-over-time timers. Fight events arrive as NotifyMgr messages whose Hashtable
 * payloads carry a "target" or "gameobject" key, and each handler ignores messages aimed at
 * another object. Damage and healing go through the Hitpoints component, scaled by the effects in
 * eotList. When HP reaches zero the fighter dies, its goTarget celebrates and a win is posted for
 * the other side. Init clears attacks, effects and tweens and parks the fighter in Stop.
 */
namespace LORVINEX
{
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class RobotFighter : ALTBehaviour
{
	/// <summary>
	/// Picks this fighter's side: HUD labels, the cooldown "team" value, idle and win
	/// notifications, and whether target circles are picked or shown.
	/// </summary>
	protected bool				isPlayer;
	/// <summary>
	/// Cached "robot" game state, fetched on first use by IsAttackInProgress and
	/// GetPlayerTargetName.
	/// </summary>
	protected GSRobot			gameState;

	/// <summary>
	/// The opponent: it is told to celebrate when this fighter dies, and when this fighter is the
	/// player its name goes into the kaiju-win payload.
	/// </summary>
	public GameObject		goTarget;

	public AudioClip		clipDashForward;
	public AudioClip		clipDashBack;
	public AudioClip		clipHurt;
	public AudioClip		clipDeath;
	public AudioClip		clipWin;
	/// <summary>
	/// Length of the death explosion burst in seconds; DeathExplosion spawns one explosion every
	/// 0.2 seconds over this span.
	/// </summary>
	public float			deathExplosionTime = 3.0f;

	/// <summary>
	/// Set in Start after Init, and DyingEnter tweens the fighter back to this point.
	/// </summary>
	protected Vector3		resetPos;

	protected List<RobotAttack> attackList = new List<RobotAttack>();

	/// <summary>
	/// Queue read by UpdateAnimation: index 0 is the entry currently playing, and PlayAnimationSet
	/// puts an empty placeholder there first.
	/// </summary>
	protected List<string>	animList = new List<string>();
	/// <summary>
	/// HurtEnter saves prevAnim and prevState, and HurtUpdate restores both once the Hurt animation
	/// has finished.
	/// </summary>
	protected string		prevAnim;
	protected string		prevState;
	protected FSM			fsm = new FSM();
	protected Animator		animator;

	/// <summary>
	/// Active effects over time; GetMultDamage, GetAddDamage, GetAddHeal and GetMultCDSpeed fold
	/// these into single values.
	/// </summary>
	protected List<InfoEffectOverTime> eotList = new List<InfoEffectOverTime>();

	protected bool			isTargetted;
	/// <summary>
	/// Damage taken during the current incoming attack. It is zeroed when such an attack starts and
	/// when it ends, and a positive value at the end strips effects flagged disableOnHit.
	/// </summary>
	protected int			damageRecieved;
	protected Hitpoints		hp;
	/// <summary>
	/// Latch so CheckHPDepleted runs the death sequence only once until Init clears it.
	/// </summary>
	protected bool			hpDepDone;
	/// <summary>
	/// Limits the reduced-damage HUD message to one per attack; OnAttackDone clears it.
	/// </summary>
	protected bool			reducedDamageTextDone;

	#region public:
	void	Awake()
	{
		// States are looked up later by these exact strings in SetState and GetCurrentState
		// comparisons, so renaming one here breaks those calls. Stop is the only state registered
		// with the true flag.
		fsm.AddState("Stop",				new FSMStateEventDg(StopEnter),			new FSMStateEventDg(StopUpdate),		new FSMStateEventDg(StopExit),			true);
		fsm.AddState("Idle",				new FSMStateEventDg(IdleEnter),			new FSMStateEventDg(IdleUpdate),		new FSMStateEventDg(IdleExit),			false);
		fsm.AddState("Attack",				new FSMStateEventDg(AttackEnter),		new FSMStateEventDg(AttackUpdate),		new FSMStateEventDg(AttackExit),		false);
		fsm.AddState("Hurt",				new FSMStateEventDg(HurtEnter),			new FSMStateEventDg(HurtUpdate),		new FSMStateEventDg(HurtExit),			false);
		fsm.AddState("Dying",				new FSMStateEventDg(DyingEnter),		new FSMStateEventDg(DyingUpdate),		new FSMStateEventDg(DyingExit),			false);
		fsm.AddState("Celebrate",			new FSMStateEventDg(CelebrateEnter),	new FSMStateEventDg(CelebrateUpdate),	new FSMStateEventDg(CelebrateExit),		false);
	}

	public virtual void	Start()
	{
		// Cached before Init runs. If Hitpoints is missing, IsHPDepleted reports true and the
		// first Update sends the fighter to Dying.
		hp		= gameObject.GetComponent<Hitpoints>();
		animator= gameObject.GetComponent<Animator>();

		Init();

		// Captured after Init, so it is the position the object holds when Start runs.
		resetPos = transform.position;

		Vector3 tempScale = transform.localScale;
		// Only the depth scale is changed; the x and y scale keep their values.
		tempScale.z = 0.1f;
		transform.localScale = tempScale;

		// Adds an AudioSource only when none is attached.
		if(this.audio == null)
		{
			gameObject.AddComponent<AudioSource>();
		}
	}

	public virtual void	Update()
	{
		fsm.Update();
		// This check runs every frame in every state, after the state update; the hpDepDone latch
		// stops the death sequence from repeating.
		CheckHPDepleted();
	}

	public virtual void	OnEnable()
	{
		AddListeners();
	}

	public virtual void	OnDisable()
	{
		// Leaves the object on its Idle animation when it is disabled, and unsubscribes so
		// messages no longer reach it.
		Util.SetAnimation(gameObject, "Idle");
		RemoveListeners();
		iTween.Stop(gameObject);
	}

	public virtual void	OnDestroy()
	{
		RemoveListeners();
		iTween.Stop(gameObject);
	}

	/// <summary>
	/// Resets the fighter for a new fight in this order: it stops tweens, deletes clone children,
	/// destroys any RobotAttackBehaviour so no attack stays in progress, re-inits every attack in
	/// attackList, and drops all effects. A subclass must fill attackList before calling this, as
	/// RobotKaiju does.
	/// </summary>
	public virtual void	Init()
	{
		hpDepDone = false;
		
		iTween.Stop(gameObject);
		Util.DeleteAllChildrenClones(gameObject);
		
		RobotAttackBehaviour[] behaviours = gameObject.GetComponents<RobotAttackBehaviour>();
		foreach(RobotAttackBehaviour ra in behaviours)
		{
			Object.Destroy(ra);
		}
		
		foreach(RobotAttack ra in attackList)
		{
			ra.Init();
		}
		
		RemoveAllEOT();

		Util.SetAnimation(gameObject, "Idle");
		
		// Forced into Stop, where cooldowns are reported but do not advance, until OnStartFight
		// switches the fighter to Idle.
		fsm.SetState("Stop", true);
		
		Animator a = GetComponent<Animator>();
		if(a != null)
		{
			// Restores normal animator speed; OnAttackDone also resets it.
			a.speed = 1.0f;
		}
	}

	public virtual void InitWithDataRobotFight(DataRobotFight data){}

	/// <summary>
	/// This method and RemoveListeners must list the same eight type and handler pairs. A pair
	/// registered here but not removed there stays subscribed after the object is disabled or
	/// destroyed.
	/// </summary>
	public virtual void AddListeners()
	{
		NotifyMgr nm = GetNotifyMgr();
		if(nm != null)
		{
			nm.AddListener(NotifyType.RobotDoDamage,			OnDoDamage);
			nm.AddListener(NotifyType.RobotFighterHit,			OnFighterHit);
			nm.AddListener(NotifyType.AddEffectOverTime,		OnAddEffect);
			nm.AddListener(NotifyType.RobotFighterShowTargets,	OnShowTargets);
			nm.AddListener(NotifyType.RobotAttackStart,			OnAttackStart);
			nm.AddListener(NotifyType.RobotAttackDone,			OnAttackDone);
			nm.AddListener(NotifyType.RobotStartFight,			OnStartFight);
			nm.AddListener(NotifyType.RobotStopFight,			OnStopFight);
		}
	}

	public virtual void RemoveListeners()
	{
		NotifyMgr nm = GetNotifyMgr();
		if(nm != null)
		{
			nm.RemoveListener(NotifyType.RobotDoDamage,				OnDoDamage);
			nm.RemoveListener(NotifyType.RobotFighterHit,			OnFighterHit);
			nm.RemoveListener(NotifyType.AddEffectOverTime,			OnAddEffect);
			nm.RemoveListener(NotifyType.RobotFighterShowTargets,	OnShowTargets);
			nm.RemoveListener(NotifyType.RobotAttackStart,			OnAttackStart);
			nm.RemoveListener(NotifyType.RobotAttackDone,			OnAttackDone);
			nm.RemoveListener(NotifyType.RobotStartFight,			OnStartFight);
			nm.RemoveListener(NotifyType.RobotStopFight,			OnStopFight);
		}
	}

	/// <summary>
	/// Runs as a coroutine because deactivation has to wait until the Idle animation is really
	/// playing.
	/// </summary>
	public void	ResetAnimAndDisable()
	{
		StartCoroutine(ResetAnimAndDisableCR());
	}
	
	public void InitHP(int maxHP)
	{
		// Uses a fresh GetComponent lookup instead of the cached hp field, so it does not depend
		// on Start having run.
		Hitpoints hp = GetComponent<Hitpoints>();
		if(hp != null)
		{
			hp.hpMax = maxHP;
			hp.Init();		
		}
	}
	#endregion

	#region helper methods
	IEnumerator	ResetAnimAndDisableCR()
	{
		Util.SetAnimation(gameObject, "Idle");
		
		// Polls once per frame; if Idle never reports as playing, the object is never deactivated.
		while( !Util.IsAnimationPlaying(gameObject, "Idle") )
		{
			yield return null;
		}
		
		gameObject.SetActive(false);
	}

	public bool	IsHurtState()
	{
		return fsm.GetCurrentState() == "Hurt";
	}
	
	public bool	IsHPDepleted()
	{
		// A missing Hitpoints component counts as depleted.
		if(hp == null) {return true;}
		return hp.GetHP() <= 0;	
	}
	
	protected bool IsAttackInProgress()
	{
		// Fetches and caches the game state on first use. Returns false while no game state
		// manager exists.
		if(gameState == null && GetGameStateMgr() != null)
        {
			gameState = (GSRobot)GetGameStateMgr().GetGameState("robot");
        }
		
		if(gameState != null)
		{
			return gameState.IsAttackInProgress();
		}
		return false;
	}
	
	/// <summary>
	/// Once HP is zero this runs a single time per Init. It forces Dying, tells goTarget to
	/// celebrate, and posts a win for the other side.
	/// </summary>
	void CheckHPDepleted()
	{
		if(hpDepDone)
		{
			return;
		}
		
		if(!IsHPDepleted())
		{
			return;
		}
		hpDepDone = true;
		
		fsm.SetState("Dying", true);

		// goTarget is read without a null check, so it must be assigned before HP can reach zero.
		RobotFighter rf = goTarget.GetComponent<RobotFighter>();
		if(rf != null)
		{
			rf.StartCelebrate();
		}
		
		NotifyMgr nm = GetNotifyMgr();
		if(nm == null) {return;}
		
		Hashtable data = new Hashtable();
		// The "kaiju" key always names the kaiju: goTarget when this fighter is the player, and
		// this object otherwise.
		if(isPlayer)
		{
			data.Add("kaiju", goTarget.name);
			nm.PostNotify(NotifyType.RobotKaijuWin, this, data);			
		}
		else
		{
			data.Add("kaiju", gameObject.name);
			nm.PostNotify(NotifyType.RobotPlayerWin, this, data);
		}
	}
	
	/// <summary>
	/// Each time Idle is seen playing, the head of the queue is dropped and the next name starts.
	/// Example: ["", "A", "B"] drops "" and plays A; the next Idle drops A and plays B; the next
	/// drops B and empties the queue.
	/// </summary>
	void UpdateAnimation()
	{
		if(Util.IsAnimationPlaying(gameObject, "Idle"))
		{
			if(animList.Count > 0)
			{
				animList.RemoveAt(0);
				
				if(animList.Count > 0)
				{
					Util.SetAnimation(gameObject, animList[0]);
				}
			}
		}
	}
	
	/// <summary>
	/// Advances every attack's cooldown by the given time and posts one HUD update per attack.
	/// Attacks are clickable only in Idle and only while no RobotAttackBehaviour component is
	/// attached.
	/// </summary>
	protected void UpdateCooldown(float time)
	{
		bool canActivate = (fsm.GetCurrentState() == "Idle");
		
		if(canActivate)
		{
			RobotAttackBehaviour behaviour = GetComponent<RobotAttackBehaviour>();
			if(behaviour != null)
			{
				// attack in progress
				canActivate = false;
			}
		}
		
		// Slots are numbered from 1 in the payload; "team" is 0 for the player and 1 for the
		// kaiju.
		int index = 1;
		NotifyMgr nm = GetNotifyMgr();
		foreach(RobotAttack ra in attackList)
		{
			ra.Update(time);
			
			Hashtable data = new Hashtable();
			data.Add("index", 		index);
			data.Add("percent", 	ra.cooldown.GetInvProgress() );
			data.Add("team", 		isPlayer ? 0 : 1);
			data.Add("canclick", 	canActivate ? 1 : 0);
			data.Add("isattacking", ra.IsActive() ? 1 : 0);
			data.Add("icon", 		ra.GetIcon());
			nm.PostNotify(NotifyType.RobotCooldownUpdate, this, data);
			
			index++;
		}
	}
	
	/// <summary>
	/// Ages every effect by the frame time first, then removes expired effects and hides their
	/// effect objects.
	/// </summary>
	void UpdateEOT()
	{
		foreach(InfoEffectOverTime eot in eotList)
		{
			eot.duration -= Time.deltaTime;
		}
		
		for(int i = 0; i < eotList.Count; ++i)
		{
			if(eotList[i].duration <= 0.0f)
			{
				// Expired effects flagged disableOnHit stay in the list with a non-positive
				// duration. Only RemoveEOTOnHit, RemoveEOT or RemoveAllEOT take them out.
				if(!eotList[i].disableOnHit)
				{
					// turn off gameobject here
					GameObject go = Util.Find(gameObject, eotList[i].gameObjectName);
					if(go != null)
					{
						go.SetActive(false);
					}
					
					eotList.RemoveAt(i);
					// Stepping back rechecks the entry that moved into index i.
					--i;
				}
			}
		}
	}

	protected virtual void UpdateAI()
	{
		
	}
	
	/// <summary>
	/// Matches names case-insensitively under the current culture and removes only the first match.
	/// </summary>
	public void	RemoveEOT(string name)
	{
		int index = 0;
		foreach(InfoEffectOverTime eot in eotList)
		{
			if( string.Compare(eot.name, name, System.StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				// turn off gameobject here
				GameObject go = Util.Find(gameObject, eotList[index].gameObjectName);
				if(go != null)
				{
					go.SetActive(false);
				}

				// The break right after RemoveAt is required, because continuing the foreach over
				// a list that has just changed would throw.
				eotList.RemoveAt(index);
				break;
			}
			index++;
		}
	}

	/// <summary>
	/// Removes every effect flagged disableOnHit, hides its object and returns the removed entries.
	/// The scan restarts after each removal so indexes stay valid. Null entries are skipped and
	/// left in place.
	/// </summary>
	public List<InfoEffectOverTime>	RemoveEOTOnHit()
	{
		List<InfoEffectOverTime> removeEOTList = new List<InfoEffectOverTime>();
		
		bool found = true;
		while(found)
		{
			found = false;
			
			for(int i = 0; i < eotList.Count; ++i)
			{
				InfoEffectOverTime eot = eotList[i];
				if(eot == null) {continue;}
				if(!eot.disableOnHit) {continue;}
				
				// turn off gameobject here
				GameObject go = Util.Find(gameObject, eot.gameObjectName);
				if(go != null)
				{
					go.SetActive(false);
				}
				removeEOTList.Add(eotList[i]);
				eotList.RemoveAt(i);
				found = true;
				break;
			}
		}
		
		return removeEOTList;
	}
	
	public void	RemoveAllEOT()
	{
		foreach(InfoEffectOverTime eot in eotList)
		{
			// turn off gameobject here
			GameObject go = Util.Find(gameObject, eot.gameObjectName);
			if(go != null)
			{
				go.SetActive(false);
			}
		}
		eotList.Clear();
	}
	
	public int GetAttackCount()
	{
		return attackList.Count;
	}
	
	/// <summary>
	/// Replaces the queue with an empty placeholder followed by the given names, so the first Idle
	/// seen by UpdateAnimation starts names[0].
	/// </summary>
	public void PlayAnimationSet(string[] names)
	{
		animList.Clear();
		animList.Add( string.Empty );
		
		foreach(string name in names)
		{
			animList.Add(name);
		}
	}

	/// <summary>
	/// Multiplies all damage multipliers together, giving 1 when the list is empty. Example: two
	/// effects at 0.5 give 0.25.
	/// </summary>
	public float GetMultDamage()
	{
		float result = 1.0f;
		foreach(InfoEffectOverTime eot in eotList)
		{
			result *= eot.multDamage;
		}
		return result;
	}
	
	/// <summary>
	/// GetAddDamage and GetAddHeal sum their fields and give 0 when the list is empty.
	/// </summary>
	public float GetAddDamage()
	{
		float result = 0.0f;
		foreach(InfoEffectOverTime eot in eotList)
		{
			result += eot.addDamage;
		}
		return result;
	}
	
	public float GetAddHeal()
	{
		float result = 0.0f;
		foreach(InfoEffectOverTime eot in eotList)
		{
			result += eot.addHeal;
		}
		return result;
	}
	
	/// <summary>
	/// Returns the reciprocal of the product of the multipliers. Example: one effect with
	/// multCDSpeed 2 returns 0.5, so Idle and Attack advance cooldowns at half the frame time.
	/// </summary>
	public float GetMultCDSpeed()
	{
		float result = 1.0f;
		foreach(InfoEffectOverTime eot in eotList)
		{
			result *= eot.multCDSpeed;
		}
		return 1.0f / result;
	}
	
	public Vector3	GetResetPos()
	{
		return resetPos;
	}
	
	/// <summary>
	/// The label is seen from this fighter's side: when the target is this object it gets its own
	/// label, otherwise the opponent's. OnDoDamage passes heals as positive and damage as negative.
	/// </summary>
	public void	HUDTextDamage(int damage, GameObject target)
	{
		Hashtable data = new Hashtable();
		if(target == this.gameObject)
		{
			data.Add("name", isPlayer ? "Player" : "Kaiju");
		}
		else
		{
			data.Add("name", isPlayer ? "Kaiju" : "Player");
		}
		data.Add("damage", damage);
		GetNotifyMgr().PostNotify(NotifyType.RobotHUDTextMsg, this, data);	
	}
	
	public void	HUDTextMessage(string message, GameObject target)
	{
		Hashtable data = new Hashtable();
		if(target == this.gameObject)
		{
			data.Add("name", isPlayer ? "Player" : "Kaiju");
		}
		else
		{
			data.Add("name", isPlayer ? "Kaiju" : "Player");
		}
		data.Add("message", message);
		GetNotifyMgr().PostNotify(NotifyType.RobotHUDTextMsg, this, data);	
	}
	
	public void	StartDeathExplosion()
	{
		StartCoroutine(DeathExplosion());
	}
	
	/// <summary>
	/// Clones the child named "Explosion" as a template and parents the clone to this fighter. It
	/// does nothing if that child is missing.
	/// </summary>
	public void	CreateExplosion(Vector3 pos)
	{
		GameObject prefabExp = Util.Find(gameObject, "Explosion");
		if(prefabExp != null)
		{
			GameObject go = (GameObject)Object.Instantiate(prefabExp);
			go.SetActive(true);
			go.transform.parent = this.transform;
			// Forces z to -3 whatever position is passed in.
			pos.z = -3.0f;
			go.transform.position = pos;
		}
	}
	
	/// <summary>
	/// Spawns explosions at random points inside the 2D bounds of the "Parts" child, one every 0.2
	/// seconds. The count is deathExplosionTime / 0.2, truncated toward zero.
	/// </summary>
	IEnumerator DeathExplosion()
	{
		Bounds bounds = Util.GetBounds2D( Util.Find(gameObject, "Parts") );
		
		int count = (int)(deathExplosionTime / 0.2f);
		for(int i = 0; i < count; ++i)
		{
			Vector3 pos = new Vector3();
			pos.x = Random.Range(bounds.min.x, bounds.max.x);
			pos.y = Random.Range(bounds.min.y, bounds.max.y);
			
			CreateExplosion(pos);
			yield return new WaitForSeconds(0.2f);
		}
		
		yield return null;
	}
	
	public void	StartCelebrate()
	{
		fsm.SetState("Celebrate", true);
	}
	#endregion

	#region notify handlers
	/// <summary>
	/// Switches to Hurt only when the message's "target" is this object.
	/// </summary>
	public void OnFighterHit(Notify n)
	{
		if(n == null) {return;}
		if(n.data == null) {return;}
		if(!n.data.ContainsKey("target")) {return;}
		
		GameObject target = (GameObject)n.data["target"];
		if(target != this.gameObject) {return;}
		
		fsm.SetState("Hurt");
	}
	
	/// <summary>
	/// Applies heal and damage aimed at this object. Damage is scaled by GetMultDamage and
	/// truncated; the result is shown as HUD text and added to damageRecieved. A counter attack
	/// interrupts this fighter's active attacks.
	/// </summary>
	public void OnDoDamage(Notify n)
	{
		if(n == null) {return;}
		if(n.data == null) {return;}
		if(!n.data.ContainsKey("target")) {return;}
		
		int heal = 0;
		int damage = 0;
		InfoRobotAttack info = null;
		
		if(n.data.ContainsKey("heal")) {heal = (int)n.data["heal"];}
		if(n.data.ContainsKey("damage")) {damage = (int)n.data["damage"];}
		if(n.data.ContainsKey("info")) { info = (InfoRobotAttack)n.data["info"];}
		
		// A message carrying neither heal nor damage is ignored before the target is even checked.
		if(heal == 0 && damage == 0) {return;}
		
		GameObject target = (GameObject)n.data["target"];
		if(target != this.gameObject) {return;}
		if(hp == null) {return;}
		
		// The heal multiplier is fixed at 1, so heal passes through unchanged.
		float mult = 1.0f;
		int amountHeal = (int)(heal * mult);
		float dmgMult = GetMultDamage();
		
		// Truncated toward zero. Example: damage 10 with a 0.25 multiplier gives 2.
		int amountDamage = (int)(damage * dmgMult);

		Util.Log( "Damage="+amountDamage+", Heal="+amountHeal );

		if(dmgMult < 1.0f && amountDamage > 0 && !reducedDamageTextDone)
		{
			HUDTextMessage(Util.GetLoc("UIRobot/Reduced_Damage"), target);
			reducedDamageTextDone = true;
		}
		
		if(amountHeal > 0)
		{
			HUDTextDamage(amountHeal, target);
		}
		
		if(amountDamage > 0)
		{
			HUDTextDamage(-amountDamage, target);
		}
		
		// Applies the net change in one call. Example: heal 0 and damage 2 add -2 HP.
		hp.AddHP(amountHeal - amountDamage, true);
		damageRecieved += amountDamage;
		
		string interruptedAttack = string.Empty;
		// Every active attack is interrupted, and interruptedAttack ends up holding the name from
		// the last active attack that has a behaviour. It is "miss" when this fighter has no
		// attacks at all.
		if(info != null && info.interrupt) {
			if(attackList.Count == 0)
			{
				interruptedAttack = "miss";
			}
			else
			{
				foreach(RobotAttack ra in attackList)
				{
					if(ra.IsActive())
					{
						RobotAttackBehaviour b = ra.GetBehaviour();
						if(b != null) interruptedAttack = b.infoAttack.name;
						ra.Interrupt();
					}
				}
			}
			
			// This analytics event is sent only from the kaiju side and is named after the
			// countering attack.
			if(!isPlayer)
			{
				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("robot." + GetPlayerTargetName()+ "." + info.name);
				GA.Analytics.EventAddData("attackcountered", interruptedAttack);
				GA.Analytics.EventDataEnd();
			}
		}
	}

	/// <summary>
	/// Adds the named effect from DataRobotMode to this fighter and shows its effect object.
	/// Re-applying an effect that is already present only refreshes its duration; it does not
	/// stack.
	/// </summary>
	public void OnAddEffect(Notify n)
	{
		if(n == null) {return;}
		if(n.data == null) {return;}
		if(!n.data.ContainsKey("target")) {return;}
		
		GameObject target = (GameObject)n.data["target"];
		if(target != this.gameObject) {return;}

		DataRobotMode drm = GameMgr.Instance.GetDataRobotMode();
		if(drm == null) {return;}
		
		if(!n.data.ContainsKey("effectname")) {return;}
		
		InfoEffectOverTime info = drm.GetEOT( (string)n.data["effectname"]);
		if(info == null) {return;}
		
		
		// check to see if eot exists, then just update the duration
		foreach(InfoEffectOverTime eot in eotList)
		{
			if(eot.name == info.name)
			{
				eot.duration = info.duration;
				return;
			}
		}
		
		eotList.Add( new InfoEffectOverTime(info) );
		Util.Log( "add effect "+info.name+" to "+gameObject.name);
		
		GameObject goEffect = Util.Find(gameObject, info.gameObjectName);
		if(goEffect != null)
		{
			goEffect.SetActive(true);
		}
	}
	
	/// <summary>
	/// The player side calls GetTargets with the count, while the kaiju side calls ShowTargets.
	/// </summary>
	public void OnShowTargets(Notify n)
	{
		if(n == null) {return;}
		if(n.data == null) {return;}
		if(!n.data.ContainsKey("gameobject")) {return;}
		if(!n.data.ContainsKey("targetcount")) {return;}
		
		GameObject go = (GameObject)n.data["gameobject"];
		int targetcount = (int)n.data["targetcount"];
		if(go != this.gameObject) {return;}
		
		TargetCircleSet tcs = base.gameObject.GetComponentInChildren<TargetCircleSet>();
		if(tcs == null)
		{
			Debug.LogWarning("TargetCircleSet component not found");
			return;
		}
		
		if(isPlayer)
		{
			tcs.GetTargets(targetcount);
		}
		else
		{
			tcs.ShowTargets(targetcount);
		}
	}
	
	public GameObject	GetRandomTarget()
	{
		TargetCircleSet tcs = base.gameObject.GetComponentInChildren<TargetCircleSet>();
		if(tcs == null)
		{
			Debug.LogWarning("TargetCircleSet component not found");
			return null;
		}
		return tcs.GetRandomTarget();
	}
	
	/// <summary>
	/// If this fighter is the attacker, it switches to Attack. If it is the target, it marks itself
	/// targeted and zeroes damageRecieved, so the tally covers this attack only.
	/// </summary>
	public virtual void OnAttackStart(Notify n)
	{
		if(n == null) {return;}
		if(n.data == null) {return;}
		if(!n.data.ContainsKey("gameobject")) {return;}
		
		GameObject go = (GameObject)n.data["gameobject"];
		if(go == gameObject)
		{
			Util.Log(GetType().Name+"::"+System.Reflection.MethodInfo.GetCurrentMethod().Name+" "+gameObject.name);
			this.fsm.SetState("Attack");
		}
		else
		{
			GameObject target = null;
			
			if(n.data.ContainsKey("target")) {target = (GameObject)n.data["target"];}
			
			if(target == gameObject)
			{
				isTargetted = true;
				damageRecieved = 0;
			}
		}
	}

	/// <summary>
	/// Animator speed and the reduced-damage flag are reset for any message carrying "gameobject",
	/// whichever fighter it names.
	/// </summary>
	public virtual void OnAttackDone(Notify n)
	{
		if(n == null) {return;}
		if(n.data == null) {return;}
		if(!n.data.ContainsKey("gameobject")) {return;}
		
		Animator a = GetComponent<Animator>();
		if(a != null)
		{
			a.speed = 1.0f;
		}
		
		reducedDamageTextDone = false;

		GameObject go = (GameObject)n.data["gameobject"];
		if(go == gameObject)
		{
			Util.Log(GetType().Name+"::"+System.Reflection.MethodInfo.GetCurrentMethod().Name+" "+gameObject.name);
			Util.Log("OnAttackDone SetState Idle");
			fsm.SetState("Idle");
		}
		else
		{
			GameObject target = null;
			
			if(n.data.ContainsKey("target")) {target = (GameObject)n.data["target"];}
			
			if(target == gameObject)
			{
				List<InfoEffectOverTime> removeEOTList = new List<InfoEffectOverTime>();
				// Effects that vanish on hit are removed only if the finished attack actually
				// dealt damage.
				if(damageRecieved > 0)
				{
					removeEOTList = RemoveEOTOnHit();
				}

				// player analytics for kaiju attacks halved by a shield
				if(isPlayer)
				{
					InfoRobotAttack info = new InfoRobotAttack();
				
					foreach(InfoEffectOverTime eot in removeEOTList)
					{
						// On the player side, a shield removed by this attack sends a shield
						// analytics event, with the attack name attached when "info" is present.
						if(eot.name == "EffectShield1")
						{
							GA.Analytics.EventDataBegin();
							GA.Analytics.EventSetName("robot."+ GetPlayerTargetName() + ".Shield1");

							if(n.data.ContainsKey("info")) 
							{
								info = (InfoRobotAttack)n.data["info"];
								GA.Analytics.EventAddData("attackhalved", info.name);
							}
							GA.Analytics.EventDataEnd();
						}
					}
				}

				isTargetted = false;
				damageRecieved = 0;
			}
		}
	}

	/// <summary>
	/// Returns the kaiju's name, "tutorial" during the tutorial, or an empty string when the game
	/// state manager or the kaiju object is missing.
	/// </summary>
	public string	GetPlayerTargetName()
	{
		if(GetGameStateMgr() == null) {return string.Empty;}
		if(gameState == null)
		{
			gameState = (GSRobot)GetGameStateMgr().GetGameState("robot");
		}
		
		GameObject go = gameState.GetGOKaiju();
		if(go == null) {return string.Empty;}
		
		string value = go.name;
		if(gameState.IsTutorial())
		{
			value = "tutorial";
		}
		return value;
	}

	public virtual void OnStartFight(Notify n)
	{
		this.fsm.SetState("Idle");
	}
	
	public virtual void OnStopFight(Notify n)
	{
		this.fsm.SetState("Stop");
	}
	#endregion

	#region state callbacks
	protected virtual void	StopEnter()
	{
	}
	
	protected virtual void	StopUpdate()
	{
		// Passing 0 freezes cooldowns, while the HUD still gets its per-attack updates.
		UpdateCooldown(0.0f);
	}
	
	protected virtual void	StopExit()
	{
	}

	protected virtual void	IdleEnter()
	{
		Util.Log(GetType().Name+"::"+System.Reflection.MethodInfo.GetCurrentMethod().Name+" "+gameObject.name);
		Util.SetAnimation(gameObject, "Idle");
		
		if(GetNotifyMgr() != null)
		{
			if(isPlayer)
			{
				GetNotifyMgr().PostNotify(NotifyType.RobotPlayerIdle, this);
			}
			else
			{
				GetNotifyMgr().PostNotify(NotifyType.RobotKaijuIdle, this);
			}
		}
	}
	
	protected virtual void	IdleUpdate()
	{
		// Idle scales cooldown time by GetMultCDSpeed, ages effects and runs the AI; AttackUpdate
		// does the same except for the AI.
		UpdateCooldown(Time.deltaTime * GetMultCDSpeed());
		UpdateEOT();
		UpdateAI();
	}
	
	protected virtual void	IdleExit()
	{
	}

	protected virtual void	AttackEnter()
	{
	}
	
	protected virtual void	AttackUpdate()
	{
		UpdateCooldown(Time.deltaTime * GetMultCDSpeed());
		UpdateEOT();
	}
	
	protected virtual void	AttackExit()
	{
	}

	/// <summary>
	/// Saves the animation and state that were active before the hit, so HurtUpdate can return to
	/// them.
	/// </summary>
	protected virtual void	HurtEnter()
	{
		Util.Log(GetType().Name+"::"+System.Reflection.MethodInfo.GetCurrentMethod().Name+" "+gameObject.name);

		AnimatorHelper ah = gameObject.GetComponent<AnimatorHelper>();
		if(ah != null)
		{
			prevAnim = ah.GetCurrentAnimation();
		}
		
		prevState = fsm.GetPreviousState();
		
		Util.SetAnimation(gameObject, "Hurt");
		
		if(GetAudioMgr() != null && clipHurt != null)
		{
			GetAudioMgr().PlaySFX(clipHurt);
		}
	}
	
	protected virtual void	HurtUpdate()
	{
		// Returns to the saved state only after Hurt has stopped playing and layer 0 is not in a
		// transition. Without an Animator the fighter stays in Hurt.
		if(!Util.IsAnimationPlaying(gameObject, "Hurt") && animator != null)
		{
			if(!animator.IsInTransition(0))
			{
				Util.Log("Set to prev state: "+prevState);
				Util.SetAnimation(gameObject, prevAnim);
				fsm.SetState(prevState);
			}
		}
	}
	
	protected virtual void	HurtExit()
	{
	}
	
	/// <summary>
	/// Destroys any attack behaviour and stops motion, then tweens back to resetPos over 0.2
	/// seconds while the explosions and the Death animation play.
	/// </summary>
	protected virtual void	DyingEnter()
	{
		RobotAttackBehaviour[] behaviours = gameObject.GetComponents<RobotAttackBehaviour>();
		foreach(RobotAttackBehaviour ra in behaviours)
		{
			Object.Destroy(ra);
		}
		
		// stop any motion
		iTween.Stop(gameObject);
		
		Hashtable info = new Hashtable();
		info.Add("easeType", "easeInOutCubic");
		info.Add("time", 0.2f);
		info.Add("position", resetPos);
		iTween.MoveTo(gameObject, info);
		
		StartDeathExplosion();
		
		// set sprite animation
		Util.SetAnimation(gameObject, "Death");
		
		if(GetAudioMgr() != null && clipDeath != null)
		{
			GetAudioMgr().PlaySFX(clipDeath);
		}
	}
	
	protected virtual void	DyingUpdate()
	{
	}
	
	protected virtual void	DyingExit()
	{
	}

	/// <summary>
	/// Plays the Win animation and, when the clip and audio manager exist, the win sound.
	/// </summary>
	protected virtual void	CelebrateEnter()
	{
		Util.SetAnimation(gameObject, "Win");
		
		if(GetAudioMgr() != null && clipWin != null)
		{
			GetAudioMgr().PlaySFX(clipWin);
		}
	}
	
	protected virtual void	CelebrateUpdate()
	{
	}
	
	protected virtual void	CelebrateExit()
	{
	}
	#endregion
}

}
