/*
 * Runs one robot-mode fight as a playable game state. Enter picks the fight level from saved user
 * data, finds the player and kaiju under the RobotMode root, builds a finite state machine and
 * starts it in ComicsStart or Generate. Update then drives the machine: Generate, then Loadout or
 * Ready, then Fighting, Celebrate, an optional ComicsEnd, Finish and Quit. Most transitions come
 * from notification handlers (comic clicks, loadout done, win or loss, pause retry or quit), not
 * from the states' update methods. The states share dataFight, currFightLevel, the two fighter
 * objects, one delay counter and an attack lock, and Exit undoes the listeners and saved level
 * that Enter set up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LORVINEX
{
	public class GSRobot : PlayableGameState
	{
		/// <summary>
		/// Prefix for per-level fight nodes. GetFightDataObject appends a two-digit index, so level
		/// 3 is looked up as "_DataFight03".
		/// </summary>
		private const string DATA_FIGHT_PREFIX = "_DataFight";
		/// <summary>
		/// Same text as the prefix, but GetFights looks it up with no suffix, as the parent of all
		/// fight nodes.
		/// </summary>
		private const string DATA_FIGHT_ROOT = "_DataFight";
		/// <summary>
		/// Name of the scene object whose DataRobotMode component holds the mode data and the
		/// reward cards that FinishEnter searches.
		/// </summary>
		private const string DATA_ROBOT_MODE = "_DataRobot";
		private GameObject goPlayer;
		private GameObject goKaiju;
		private GameObject goSwipeOverlay;
		/// <summary>
		/// Written by OnKaijuWin and OnPlayerWin, then read by CelebrateUpdate to pick the ending
		/// comic and by FinishEnter for the summary and reward.
		/// </summary>
		private bool isPlayerWin;
		/// <summary>
		/// Stays null when InitCurrentLevelData finds no usable node; most getters and states then
		/// fall back or skip their work.
		/// </summary>
		private DataRobotFight dataFight = null;
		/// <summary>
		/// Level 0 is the tutorial (see IsTutorial); the fallback in InitCurrentLevelData can also
		/// leave it at the saved finished level.
		/// </summary>
		private int currFightLevel;
		/// <summary>
		/// A transform paired with the world position it had when captured, so Generate can put the
		/// fighters back for each retry.
		/// </summary>
		private struct ResetInfo
		{
			public Transform t;
			public Vector3 position;

			public ResetInfo (Transform _t, Vector3 _position)
			{
				// Copies the caller's transform and position as given.
				this.t = _t;
				this.position = _position;
			}
		}

		/// <summary>
		/// Filled once by InitResetData and emptied in Exit, so each Enter captures fresh
		/// positions.
		/// </summary>
		private List<ResetInfo> resetSet = new List<ResetInfo> ();
		/// <summary>
		/// Shared by Generate (1 s), Celebrate (constant or 4 s) and Quit (0.1 s). Each state sets
		/// the limit and resets it on enter, so only the current state's timing applies.
		/// </summary>
		private Counter delay = new Counter (1.0f);
		/// <summary>
		/// Built once by InitFSM; its Update, called from this state's Update, runs the current
		/// state's update method.
		/// </summary>
		private FSM fsm = new FSM ();

		/* Attacking */
		bool canAttack = true;
		
		/* Enter: Called when PlayableGameState is entering stack (only once) */
		public override void Enter ()
		{
			// Base setup runs before any lookup or listener registration.
			base.Enter ();
			
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			
			/* Register to Notifications */
			GetNotifyMgr ().AddListener (NotifyType.PauseGame, OnPauseGame);
			// Each listener added here is removed in Exit, so the two lists must stay paired.
			GetNotifyMgr ().AddListener (NotifyType.UnpauseGame, OnUnpauseGame);
			GetNotifyMgr ().AddListener (NotifyType.UIPauseRetry, OnUIPauseRetry);
			GetNotifyMgr ().AddListener (NotifyType.UIPauseQuit, OnUIPauseQuit);

			// Attack start and done feed the canAttack lock that RequestAttack checks.
			GetNotifyMgr ().AddListener (NotifyType.RobotAttackStart, OnAttackStart);
			GetNotifyMgr ().AddListener (NotifyType.RobotAttackDone, OnAttackDone);

			// The root under which InitPlayer and InitKaiju search, so it must be found before
			// they run.
			goBase = Util.Find (GameMgr.Instance.gameObject, "RobotMode");
			if (goBase != null) {
				goBase.SetActive (true);
			}
			// The swipe overlay is only switched on here; nothing in this class turns it off.
			goSwipeOverlay = Util.Find (GameMgr.Instance.gameObject, "SwipeOverlay");
			if (goSwipeOverlay != null) {
				goSwipeOverlay.SetActive (true);
			}
			
			// The mode data is handed to the game manager only when the scene object exists.
			DataRobotMode goDataRobotMode = GetDataRobotMode ();
			if (goDataRobotMode != null) {
				GameMgr.Instance.SetDataRobotMode (goDataRobotMode);
			}
			
			/* Disable all kaiju */
			RobotKaiju[] allKaiju = goBase.GetComponentsInChildren<RobotKaiju> ();
			// Every kaiju under the root is switched off first; InitKaiju then switches on only
			// the one named by the fight data.
			foreach (RobotKaiju kaiju in allKaiju) {
				if (kaiju != null && kaiju.gameObject != null) {
					kaiju.gameObject.SetActive (false);
				}
			}
			
			// Order matters. The level data comes first because InitKaiju reads
			// dataFight.kaijuName. InitResetData runs after both fighters are found so their
			// positions can be captured, and InitFSM runs before the states are set below.
			InitCurrentLevelData ();
			InitPlayer ();
			InitKaiju ();
			InitFSM ();
			InitResetData ();
			
			// The player targets the chosen kaiju, which is null when there is no fight data.
			if (goPlayer != null) {
				RobotFighter robotPlayer = goPlayer.GetComponent<RobotFighter> ();
				if (robotPlayer != null) {
					robotPlayer.goTarget = goKaiju;
				}
			}

			/* ONLY add to robot PLAY count (not PLAY count TEMP) to replace old play analytics */
			UserDataMgr.AddToPrefsInt ("PlayCount", 1);
			// Both counters are bumped on every Enter, including retries that leave and reenter
			// the state.
			UserDataMgr.AddToPrefsInt ("PlayCountRobot", 1);
			
			/* Switch to comics or start if no comics */
			if (this.dataFight != null && this.dataFight.comicsIntro > 0) {
				// An intro comic number above zero shows the comic and parks the machine in
				// ComicsStart. A click there moves on to Generate.
				Hashtable args = new Hashtable ();
				args.Add ("Comics", this.dataFight.comicsIntro);
				args.Add ("WaitGenerate", false);
				
				GetUIMgr ().ShowUI ("UIComics", args);
				
				fsm.SetState ("ComicsStart", true);
			} else {
				/* Switch to generate */
				fsm.SetState ("Generate", true);
			}


			/* Disable camera */
			mainCamera = Camera.main;
			// The camera stays off during setup and GenerateUpdate turns it back on after its
			// delay. Of its children, only the one whose name compares equal to the fight theme
			// stays active.
			if (mainCamera != null) {
				mainCamera.enabled = false;

				if (this.dataFight != null) {
					foreach (Transform t in mainCamera.transform) {
						if (Util.StringCompare (t.name, this.dataFight.theme, false) == 0) {
							t.gameObject.SetActive (true);
						} else {
							t.gameObject.SetActive (false);
						}
					}
				}
			}



		}
		
		public override void Update ()
		{
			base.Update ();
			
			// Runs the current state's update method once per frame, after the base update.
			fsm.Update ();
			
			/* Debug shortcut: Ctrl+W kills the kaiju, Ctrl+L kills the player */
			if (Input.GetKey (KeyCode.RightControl) || Input.GetKey (KeyCode.LeftControl)) {
				GameObject target = null;
				// W hits the kaiju and L the player; a GetKeyDown check means one hit per key
				// press while Control is held.
				if (Input.GetKeyDown (KeyCode.W)) {
					target = goKaiju;
				} else if (Input.GetKeyDown (KeyCode.L)) {
					target = goPlayer;					
				}
				if (target != null) {
					Hitpoints hitpoints = target.GetComponent<Hitpoints> ();
					if (hitpoints != null) {
						hitpoints.AddHP (-1000000);
					}
				}
			}
		}
		
		/* Exit: Called when PlayableGameState is exiting stack (only once) */
		public override void Exit ()
		{
			// Teardown mirrors Enter: the tutorial is stopped, the root hidden, listeners dropped,
			// the saved level cleared and the UI hidden.
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);

			/* Stop tutorial if needed */
			StopTutorial ();
			
			// Hides the root before its listeners are removed and it is destroyed further down.
			if (goBase != null) {
				goBase.SetActive (false);
			}
			
			/* Unregister Notification */
			GetNotifyMgr ().RemoveListener (NotifyType.PauseGame, OnPauseGame);
			GetNotifyMgr ().RemoveListener (NotifyType.UnpauseGame, OnUnpauseGame);
			GetNotifyMgr ().RemoveListener (NotifyType.UIPauseRetry, OnUIPauseRetry);
			GetNotifyMgr ().RemoveListener (NotifyType.UIPauseQuit, OnUIPauseQuit);

			GetNotifyMgr ().RemoveListener (NotifyType.RobotAttackStart, OnAttackStart);
			GetNotifyMgr ().RemoveListener (NotifyType.RobotAttackDone, OnAttackDone);
			// A fight left before Finish (pause quit, the tutorial's end comic) still holds these.
			GetNotifyMgr ().RemoveListener (NotifyType.RobotKaijuWin, OnKaijuWin);
			GetNotifyMgr ().RemoveListener (NotifyType.RobotPlayerWin, OnPlayerWin);

			/* Clear the current level playing */
			GameMgr.GetUDM ().SetInt ("RobotCurrentLevel", -1);
			GameMgr.GetUDM ().Save ();
			
			// Hides every robot UI that a state may have left open, since Exit can come from any
			// state.
			GetUIMgr ().HideUI ("UIHUDRobot");
			GetUIMgr ().HideUI ("UIRobotLoadout");
			GetUIMgr ().HideUI ("UIRobotTitleCard");
			GetUIMgr ().HideUI ("UIRobotSummary");
			
			/* Clear reset data */
			resetSet.Clear ();
			// References are dropped before the root they live under is destroyed.
			goPlayer = null;
			goKaiju = null;
			
			// base.Exit runs last, after this state's own cleanup.
			GameObject.Destroy (goBase);
			
			base.Exit ();
		}
		
		/* API */
		public override GameObject GetPlayerGO ()
		{
			// Null until InitPlayer finds "Player", and again after Exit.
			return goPlayer;
		}
		
		public override GameObject GetRootGO ()
		{
			// The RobotMode root found in Enter.
			return goBase;
		}
		
		/* FSM States */
		public void ComicsStartEnter ()
		{
			// OnUIComicsClicked removes this listener itself. The matching removal in
			// ComicsStartExit covers leaving the state some other way.
			GetNotifyMgr ().AddListener (NotifyType.UIComicsClicked, OnUIComicsClicked);
		}
		
		public void ComicsStartUpdate ()
		{
		}
		
		public void ComicsStartExit ()
		{
			// Removing a listener that OnUIComicsClicked already removed is expected on the normal
			// path.
			GetNotifyMgr ().RemoveListener (NotifyType.UIComicsClicked, OnUIComicsClicked);
		}
		
		
		
		public void ComicsEndEnter ()
		{
			// While in ComicsEnd, a click leads to Quit for the tutorial or to Finish otherwise.
			GetNotifyMgr ().AddListener (NotifyType.UIComicsClicked, OnUIComicsClicked);
			
			// Announces the fight has stopped while the ending comic, shown by CelebrateUpdate, is
			// on screen.
			GetNotifyMgr ().PostNotify (NotifyType.RobotStopFight, this);
		}
		
		public void ComicsEndUpdate ()
		{
		}
		
		public void ComicsEndExit ()
		{
			// Removes the click listener when ComicsEnd is left in any way.
			GetNotifyMgr ().RemoveListener (NotifyType.UIComicsClicked, OnUIComicsClicked);
		}
		
		public void GenerateEnter ()
		{
			// Entered from the intro comic, from Enter, or again on a pause retry, so it must
			// fully restart a fight.
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);

			// While in Generate, a UIComicsClicked is sent by OnUIComicsClicked to Ready or to
			// Loadout.
			GetNotifyMgr ().AddListener (NotifyType.UIComicsClicked, OnUIComicsClicked);
			// A retry mid-fight skips Finish, so Ready's win and loss listeners are dropped here
			// before Ready adds them again.
			GetNotifyMgr ().RemoveListener (NotifyType.RobotKaijuWin, OnKaijuWin);
			GetNotifyMgr ().RemoveListener (NotifyType.RobotPlayerWin, OnPlayerWin);

			// Clears UI left over from a previous attempt before the title card is shown.
			GetUIMgr ().HideUI ("UIRunLoadoutTEMP");
			GetUIMgr ().HideUI ("UIHUDRobot");
			GetUIMgr ().HideUI ("UIRobotLoadout");
			
			// The title card uses the fallback name, description and sprite when there is no fight
			// data.
			Hashtable args = new Hashtable ();
			args.Add ("kaijuname", GetKaijuName ());
			args.Add ("kaijudesc", GetKaijuDesc ());
			args.Add ("kaijusprite", GetKaijuSprite ());
			GetUIMgr ().ShowUI ("UIRobotTitleCard", args);

			AudioMgr am = GameMgr.Instance.GetAudioMgr ();
			if (am != null && this.dataFight != null) {
				am.PlaySFX (dataFight.clipTitleCard);
			}
			
			// Both fighters are turned on before ResetState, because Unity does not send
			// BroadcastMessage to inactive objects, so the Init broadcast would miss them.
			if (goPlayer != null) {
				goPlayer.SetActive (true);
			}
			if (goKaiju != null) {
				goKaiju.SetActive (true);
			}

			// Restores the saved positions, zeroes the elapsed time and broadcasts Init under the
			// root.
			ResetState ();
			
			// One second passes before RobotGenerateFinished is posted and the camera comes back
			// on.
			delay.SetLimit (1.0f);
			delay.Reset ();
			
			// Clears the attack lock, which a retry can leave taken by an attack that never posted
			// RobotAttackDone.
			canAttack = true;
		}
		
		/// <summary>
		/// Saved by Enter from Camera.main; null when the scene has no main camera.
		/// </summary>
		Camera mainCamera = null;
		public void GenerateUpdate ()
		{
			// Uses scaled delta time, so this wait stops while OnPauseGame has the time scale at
			// zero.
			delay.Update (Time.deltaTime);
			if (delay.IsReady ()) {
				// Posting happens once the counter is ready. Leaving Generate depends on a click
				// notification, not on this method.
				GetNotifyMgr ().PostNotify (NotifyType.RobotGenerateFinished, this);

				/* Renable camera */
				if (mainCamera != null) {
					mainCamera.enabled = true;
				}
			}
		}
		
		public void GenerateExit ()
		{
			// Fighters get the fight data as Generate is left, so it is applied before Loadout or
			// Ready begins.
			ApplyDataFight ();
		}
		
		/////
		
		public void LoadoutEnter ()
		{
			// Reached only when the fight defines no fixed player attacks (see OnUIComicsClicked).
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			
			// OnRobotLoadoutDone removes this listener before it moves to Ready.
			GetNotifyMgr ().AddListener (NotifyType.RobotLoadoutDone, OnRobotLoadoutDone);
			GetUIMgr ().ShowUI ("UIRobotLoadout");
		}
		
		public void LoadoutUpdate ()
		{
		}
		
		public void LoadoutExit ()
		{
		}
		
		/////
		
		public void ReadyEnter ()
		{
			// The win and loss listeners are added from here; FinishExit, GenerateEnter and Exit
			// each remove them.
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			
			GetNotifyMgr ().AddListener (NotifyType.RobotKaijuWin, OnKaijuWin);
			GetNotifyMgr ().AddListener (NotifyType.RobotPlayerWin, OnPlayerWin);
			
			GetUIMgr ().ShowUI ("UIHUDRobot");
			
			/* Play background music  */
			AudioMgr am = GameMgr.Instance.GetAudioMgr ();
			// Music changes only when the fight data, its info, the audio manager and a clip all
			// exist.
			if (this.dataFight != null && this.dataFight.info != null && am != null) {
				if (this.dataFight.info.bgMusic != null) {
					am.SetBGMusic (this.dataFight.info.bgMusic, true);
				}
			}

			/* Start the tutorial specific stuff */
			if (this.currFightLevel == 0) {
				// Level 0 is the tutorial; StopTutorial ends it from CelebrateEnter or Exit.
				TutorialMgr tm = GameMgr.Instance.GetTutorialMgr ();
				if (tm != null) {
					tm.StartTutorial ("_DataRobotTutorial");
				}
			}
		}
		
		public void ReadyUpdate ()
		{
			// Ready hands over to Fighting on its first update, so it lasts a single frame after
			// ReadyEnter.
			fsm.SetState ("Fighting", false);
		}
		
		public void ReadyExit ()
		{
		}
		
		/////
		
		public void FightingEnter ()
		{
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			
			// Paired with the stop notice in FightingExit, so any way out of Fighting (win, loss,
			// retry, quit) stops the fight.
			GetNotifyMgr ().PostNotify (NotifyType.RobotStartFight, this);
		}
		
		public void FightingUpdate ()
		{
		}
		
		public void FightingExit ()
		{
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			
			GetNotifyMgr ().PostNotify (NotifyType.RobotStopFight, this);
		}
		
		/////
		public void CelebrateEnter ()
		{
			// Entered from the win or loss handler.
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);

			/* Stop tutorial if needed */
			StopTutorial ();

			// The 4 s fallback applies only when the game manager has no data constants; otherwise
			// robotCelebrateDelay replaces it.
			delay.SetLimit (4.0f);			/* < 3.0f truncates player or kaiju animations */
			if (GameMgr.Instance.GetDataConstants () != null) {
				delay.SetLimit (GameMgr.Instance.GetDataConstants ().robotCelebrateDelay);
			}
			delay.Reset ();
		}
		
		public void CelebrateUpdate ()
		{
			// Stays true only while both fighters show Idle or Dead. Any other animation returns
			// early, so the check repeats on the next frame.
			bool loopCelebrate = true;
			delay.Update (Time.deltaTime);
			if (delay.IsReady () == false) {
				return;
			}
			
			/* Check player win or lose */
			if (Util.IsAnimationPlaying (goPlayer, "Idle") || Util.IsAnimationPlaying (goPlayer, "Dead")) {
				// good, done with animation
			} else {
				loopCelebrate = false;
			}
			
			if (loopCelebrate == false) {
				return;
			}
			
			/* Check kaiju win or lose */
			if (Util.IsAnimationPlaying (goKaiju, "Idle") || Util.IsAnimationPlaying (goKaiju, "Dead")) {
				// good, done with animation
			} else {
				loopCelebrate = false;
			}
			
			if (loopCelebrate == false) {
				return;
			}

			// Win uses comicsWin and loss uses comicsLose, each only when above zero. For example,
			// a win with comicsWin 0 and comicsLose 5 goes straight to Finish.
			if (this.dataFight != null) {
				int comicsIndex = -1;
				Hashtable args = new Hashtable ();
				args.Add ("WaitGenerate", false);
				if (this.isPlayerWin && this.dataFight.comicsWin > 0) {
					comicsIndex = this.dataFight.comicsWin;
				} else if (!this.isPlayerWin && this.dataFight.comicsLose > 0) {
					comicsIndex = this.dataFight.comicsLose;
				}
				
				if (comicsIndex > 0) {
					args.Add ("Comics", comicsIndex);
					GetUIMgr ().ShowUI ("UIComics", args);
					// The end comic is shown first; a click then leads on from ComicsEnd.
					fsm.SetState ("ComicsEnd", true);
					return;
				}
			}

			/* Go to finish state if no longer looping */
			fsm.SetState ("Finish", false);
		}
		
		public void CelebrateExit ()
		{
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
		}
		
		/////
		public void FinishEnter ()
		{
			/* NOTE: This state will be called twice because of comics, only execute on non-null data */
			if (this.dataFight == null) {
				return;
			}

			// Runs only when dataFight is set; the early return above skips the whole summary.
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			
			// OnDismissSummary removes this listener only once no level-up screen is pending.
			GetNotifyMgr ().AddListener (NotifyType.UIRobotSummaryClicked, OnDismissSummary);
			GetUIMgr ().HideUI ("UIPause");
			GetUIMgr ().HideUI ("UIHUDRobot");
			
			Hashtable args = new Hashtable ();
			// "iswin" and "kaijuname" are always passed; "rewardcard" is added only for a new
			// reward.
			args.Add ("iswin", isPlayerWin);
			
			/* Check to see if robot will attack card is rewarded */
			DataRobotMode dataRobotMode = GetDataRobotMode ();
			// The reward card is a child of the mode data object, found by the name in the fight
			// data.
			if (dataRobotMode != null && !string.IsNullOrEmpty(this.dataFight.rewardCardName)) {
				DataRobotAttack rewardCard = null;
				GameObject goRobotCard = Util.Find (dataRobotMode.gameObject, this.dataFight.rewardCardName);
				if (goRobotCard != null) {
					rewardCard = goRobotCard.GetComponent<DataRobotAttack> ();
				}
				
				if (rewardCard != null && rewardCard.info != null && isPlayerWin) {
					InfoRobotAttack info = rewardCard.info;
					// A card is granted only on a win and only if not yet owned. A replay that
					// wins again passes no "rewardcard" to the summary.
					if (!info.IsOwnedByPlayer ()) {
						info.SetOwnedByPlayer (true);
						args.Add ("rewardcard", info);
					}
				}
			}
			
			// The summary receives "tutorial" instead of the kaiju object's name on level 0.
			if (this.IsTutorial ()) {
				args.Add ("kaijuname", "tutorial");
			} else {
				args.Add ("kaijuname", goKaiju.name);
			}
			GetUIMgr ().ShowUI ("UIRobotSummary", args);
			
			// Fighter animations are reset after the summary is shown.
			ResetFighterAnims ();
		}
		
		public void FinishUpdate ()
		{
		}
		
		public void FinishExit ()
		{
			// Ends the win and loss listening that ReadyEnter started.
			GetNotifyMgr ().RemoveListener (NotifyType.RobotKaijuWin, OnKaijuWin);
			GetNotifyMgr ().RemoveListener (NotifyType.RobotPlayerWin, OnPlayerWin);
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
		}
		
		/////
		public void QuitEnter ()
		{
			// Without both fighters the state does no cleanup and sets no new delay.
			if (goPlayer == null || goKaiju == null) {
				return;
			}
			
			ResetFighterAnims ();
			
			// Attack behaviours are stripped from both fighters so nothing keeps attacking on the
			// way out.
			RobotAttackBehaviour[] goPlayerBeh = goPlayer.GetComponents<RobotAttackBehaviour> ();
			RobotAttackBehaviour[] goKaijuBeh = goKaiju.GetComponents<RobotAttackBehaviour> ();
			foreach (RobotAttackBehaviour beh in goPlayerBeh) {
				GameObject.Destroy (beh);
			}
			foreach (RobotAttackBehaviour beh in goKaijuBeh) {
				GameObject.Destroy (beh);
			}
			
			/* Put a small delay before leaving to wait for animation completion */
			delay.SetLimit (0.1f);
			// Restarts the shared counter, now with its 0.1 s limit.
			delay.Reset ();
		}
		
		public void QuitUpdate ()
		{
			delay.Update (Time.deltaTime);
			if (delay.IsReady () == false) {
				return;
			}
			
			// After the short wait, the root and the robot UI are hidden and the game state
			// manager switches to the main menu.
			goBase.SetActive (false);
			GetUIMgr ().HideUI ("UIPause");
			GetUIMgr ().HideUI ("UIHUDRobot");
			GetUIMgr ().HideUI ("UIRobotSummary");
			
			GetGameStateMgr ().SetState ("mainmenu");
		}
		
		public void QuitExit ()
		{
		}
		
		/* API */
		public void OnUIComicsClicked (Notify n)
		{
			// Routes a click according to the current state.
			Util.Log ("OnUIComicsClicked");
			// Each state that wants clicks adds the listener again on enter, so it is removed
			// before every state change to keep it from firing twice.
			GetNotifyMgr ().RemoveListener (NotifyType.UIComicsClicked, OnUIComicsClicked);
			// ComicsStart goes to Generate. ComicsEnd goes to Quit for the tutorial or Finish
			// otherwise. Any other state, in practice Generate, goes to Ready when the fight lists
			// fixed player attacks, or else to Loadout.
			if (fsm.GetCurrentState () == "ComicsStart") {
				fsm.SetState ("Generate", false);
			} else if (fsm.GetCurrentState () == "ComicsEnd") {
				if (currFightLevel == 0) {
					/* When tutorial, skip to quit when done */
					fsm.SetState ("Quit", false);
				} else {
					fsm.SetState ("Finish", false);
				}
			} else if (this.dataFight != null && dataFight.fixedPlayerAttacksName.Length > 0) {
				/* Skip loadout only when fixed attacks are speceified */
				fsm.SetState ("Ready", false);
			} else {
				// Also reached when there is no fight data.
				fsm.SetState ("Loadout", false);
			}
		}
		
		public void OnKaijuWin (Notify n)
		{
			// Reached when the player loses, through RobotKaijuWin.
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			
			// A saved 0 marks the last fight as lost; OnPlayerWin writes 1.
			GameMgr.GetUDM ().SetInt ("RobotPlayerWin", 0);
			fsm.SetState ("Celebrate", false);
			isPlayerWin = false;

			string kaijuName = goKaiju.name;
			// Outside the tutorial, the per-kaiju "<name>Wins" preference is raised by one. The
			// tutorial reports under the name "tutorial".
			if(this.IsTutorial() == false) {
				GameMgr.GetUDM().GetInt(kaijuName + "Wins", 0);
				UserDataMgr.AddToPrefsInt(kaijuName + "Wins", 1);
			} else {
				/* Use the name "tutorial" for tutorial end tracking */
				kaijuName = "tutorial";
			}

			/* Mark clear tutorial */
			if(this.IsTutorial()) {
				// The tutorial counts as complete even when it is lost.
				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("robot.tutorial.complete");
				GA.Analytics.EventDataEnd();
			}

			// For a kaiju object named X, the event is "robot.X.loss", and its HP field is the
			// kaiju's remaining share, or -1 with no Hitpoints.
			int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("robot." + kaijuName + ".loss");
			GA.Analytics.EventAddData("elapsedtime", timeElapsed.ToString());
			GA.Analytics.EventAddData("hppercentage", GetKaijuCurrentHP().ToString());
			GA.Analytics.EventAddData("playerlevel", playerLevel.ToString());
			GA.Analytics.EventDataEnd();

			/* Track for SoftLock */
			if(GameMgr.GetUDM().HasKey("RobotPlayerLoss") == false) {
				GameMgr.GetUDM().SetInt("RobotPlayerLoss", 1);
			} else {
				UserDataMgr.AddToPrefsInt("RobotPlayerLoss", 1);
			}

			if(GameMgr.GetUDM().HasKey("RobotPlayerLosingStreak") == false) {
				GameMgr.GetUDM().SetInt("RobotPlayerLosingStreak", 1);
			} else {
				UserDataMgr.AddToPrefsInt("RobotPlayerLosingStreak", 1);
			}
		}
		
		public void OnPlayerWin (Notify n)
		{
			// Reached when the player wins, through RobotPlayerWin.
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			
			GameMgr.GetUDM ().SetInt ("RobotPlayerWin", 1);
			


			/* Check for the rate on WM trigger */
			int robotFinishedLevel = GameMgr.GetUDM ().GetInt ("RobotFinishedLevel", -1);
			// The finished level is only ever raised. With 2 saved, winning level 3 stores 3 and
			// flags the rating prompt, while replaying level 2 changes nothing. A tutorial win
			// stores 0, which leads InitCurrentLevelData to pick level 1 next.
			bool rateShowOnWM = false;
			if (currFightLevel > robotFinishedLevel) {
				GameMgr.GetUDM ().SetInt ("RobotFinishedLevel", currFightLevel);
				rateShowOnWM = true;
			}
			
			fsm.SetState ("Celebrate", false);
			GameMgr.GetUDM().SetInt("RobotPlayerLosingStreak", 0);
			isPlayerWin = true;

			/* Player Win Analytics */
			int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			// Tutorial wins report under "robot.tutorial.win" and never trigger the rating prompt.
			if(currFightLevel == 0) {
				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("robot.tutorial.win");
				GA.Analytics.EventAddData("elapsedtime", timeElapsed.ToString());
				GA.Analytics.EventAddData("hppercentage", GetRobotCurrentHP().ToString());
				GA.Analytics.EventAddData("playerlevel", playerLevel.ToString());
				GA.Analytics.EventDataEnd();
			} else {
				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("robot." + goKaiju.name + ".win");
				GA.Analytics.EventAddData("elapsedtime", timeElapsed.ToString());
				GA.Analytics.EventAddData("hppercentage", GetRobotCurrentHP().ToString());
				GA.Analytics.EventAddData("playerlevel", playerLevel.ToString());
				GA.Analytics.EventDataEnd();

				// The prompt is requested only the first time a non-tutorial level is finished.
				if (rateShowOnWM == true) {
					UserDataMgr.RateShowOnWM ();
				}
			}
		}
		
		public void OnDismissSummary (Notify n)
		{
			// A completed level shows its level-up (then a due daily reward) first; each posts
			// UIRobotSummaryClicked again when done.
			if (GetAchievementMgr ().IsLevelComplete (-1)) {
				GetUIMgr ().HideUI ("UIRobotSummary");
				GetUIMgr ().ShowUI ("UILevelUp");
				return;
			}
			// Once nothing else is pending, the listener is removed and the game leaves through
			// Quit.
			GetNotifyMgr ().RemoveListener (NotifyType.UIRobotSummaryClicked, OnDismissSummary);
			fsm.SetState ("Quit", false);
		}
		
		public void OnPauseGame (Notify n)
		{
			// With the time scale at zero, Time.deltaTime is zero, so every delay driven by it
			// stops.
			Time.timeScale = 0.0f;
		}
		
		public void OnUnpauseGame (Notify n)
		{
			Time.timeScale = 1.0f;
		}
		
		public void OnUIPauseRetry (Notify n)
		{
			// Time is restored first because a retry can come from a paused screen.
			Time.timeScale = 1.0f;
			string kaijuName = goKaiju.name;
			if (this.IsTutorial ()) {
				kaijuName = "tutorial";
			}
			// A retry sent by the summary screen is not counted as a pause retry.
			if (n.sender.GetType () != typeof(UIRobotSummary)) {
				GA.Analytics.EventDataBegin ();
				GA.Analytics.EventSetName ("robot." + kaijuName + ".retry.pause");
				GA.Analytics.EventAddData ("elapsedtime", timeElapsed.ToString ());
				GA.Analytics.EventDataEnd ();
			}
			
			// Generate resets positions, the attack lock and the UI, so the same level restarts.
			fsm.SetState ("Generate", false);
		}
		
		public void OnUIPauseQuit (Notify n)
		{
			// Time is restored before leaving so QuitUpdate's delay can advance.
			Time.timeScale = 1.0f;
			string kaijuName = goKaiju.name;
			if (this.IsTutorial ()) {
				kaijuName = "tutorial";
			}
			GA.Analytics.EventDataBegin ();
			GA.Analytics.EventSetName ("robot." + kaijuName + ".map.pause");
			GA.Analytics.EventAddData ("elapsedtime", timeElapsed.ToString ());
			GA.Analytics.EventDataEnd ();
			
			// QuitEnter strips the attack behaviours before the timed exit.
			fsm.SetState ("Quit", false);
		}
		
		public void OnAttackStart (Notify n)
		{
			// The lock is also taken by RequestAttack; this handler sets it from the notification
			// as well.
			canAttack = false;
			Util.Log ("GSRobot::OnStartAttack CanAttack = false");
		}

		public void OnAttackDone (Notify n)
		{
			// Frees the lock so the next RequestAttack succeeds.
			canAttack = true;
			Util.Log ("GSRobot::OnAttackDone CanAttack = true");
		}

		
		public void OnRobotLoadoutDone (Notify n)
		{
			// The listener is removed before the change so a repeated notice cannot switch states
			// twice.
			GetNotifyMgr ().RemoveListener (NotifyType.RobotLoadoutDone, OnRobotLoadoutDone);
			
			fsm.SetState ("Ready", false);
		}
		
		#region RobotMode Specific functions
		void ResetState ()
		{
			/* Restore positions */
			foreach (ResetInfo info in resetSet) {
				// The Unity null check also skips transforms that have been destroyed.
				if (info.t == null) {
					continue;
				}
				info.t.position = info.position;
			}
			
			// The elapsed time reported by the analytics events restarts with each Generate.
			timeElapsed = 0;
			Util.Log (this.GetType ().Name + "::" + System.Reflection.MethodInfo.GetCurrentMethod ().Name);
			// Every active object under the root gets Init. DontRequireReceiver avoids errors for
			// objects with no Init method.
			goBase.BroadcastMessage ("Init", null, SendMessageOptions.DontRequireReceiver);
		}
		
		void AddToReset (GameObject go)
		{
			// A fighter that was not found is not tracked.
			if (go == null) {
				return;
			}
			
			resetSet.Add (new ResetInfo (go.transform, go.transform.position));
		}
		#endregion
		
		
		public bool RequestAttack (){
			// Works as a test-and-set: the first caller gets true and takes the lock, and later
			// callers get false until OnAttackDone or GenerateEnter frees it.
			if (canAttack) {
				Util.Log ("Attack locked to someone");
				canAttack = false;
				return true;
			}
			
			return false;
		}

		public bool IsAttackInProgress () {
			// True while an attack holds the lock.
			return !canAttack;
		}
		
		#region Inits
		protected void InitResetData ()
		{
			// Only the first call after the set is emptied captures positions, so later calls
			// cannot overwrite the starting spots.
			if (resetSet.Count <= 0) {
				AddToReset (goPlayer);
				AddToReset (goKaiju);
			}
		}
		
		protected void InitFSM ()
		{
			// States are added only once; reentering the game state keeps the existing machine.
			if (fsm.IsEmpty ()) {
				fsm.AddState ("Generate", GenerateEnter, GenerateUpdate, GenerateExit, true);
				fsm.AddState ("ComicsStart", ComicsStartEnter, ComicsStartUpdate, ComicsStartExit);
				fsm.AddState ("ComicsEnd", ComicsEndEnter, ComicsEndUpdate, ComicsEndExit);
				fsm.AddState ("Loadout", LoadoutEnter, LoadoutUpdate, LoadoutExit);
				fsm.AddState ("Ready", ReadyEnter, ReadyUpdate, ReadyExit);
				fsm.AddState ("Fighting", FightingEnter, FightingUpdate, FightingExit);
				fsm.AddState ("Celebrate", CelebrateEnter, CelebrateUpdate, CelebrateExit);
				fsm.AddState ("Finish", FinishEnter, FinishUpdate, FinishExit);
				fsm.AddState ("Quit", QuitEnter, QuitUpdate, QuitExit);
			}
		}
		
		protected void InitPlayer ()
		{
			// The player is looked up by the fixed name "Player" under the root.
			goPlayer = Util.Find (goBase, "Player"); /* FIND */
			if (goPlayer != null) {
				goPlayer.SetActive (true);
			}
		}
		
		protected void InitKaiju ()
		{
			// Cleared first, so missing data or a missing name leaves no kaiju from an earlier
			// fight.
			goKaiju = null;
			
			if (this.dataFight == null) {
				return;
			}
			if (string.IsNullOrEmpty (this.dataFight.kaijuName)) {
				return;
			}
			
			goKaiju = Util.Find (goBase, this.dataFight.kaijuName);
			if (goKaiju != null) {
				goKaiju.SetActive (true);
			}
		}
		
		protected void ApplyDataFight ()
		{
			// Both fighters get the same fight data; each is skipped if it lacks a RobotFighter.
			if (this.dataFight == null) {
				return;
			}
			if (goPlayer != null) {
				RobotFighter rp = goPlayer.GetComponent<RobotFighter> ();
				if (rp != null) {
					rp.InitWithDataRobotFight (this.dataFight);
				}
			}
			if (goKaiju != null) {
				RobotFighter rk = goKaiju.GetComponent<RobotFighter> ();
				if (rk != null) {
					rk.InitWithDataRobotFight (this.dataFight);
				}
			}
		}
		
		protected void InitCurrentLevelData ()
		{
			// Both saved and current levels default to -1 when absent.
			int robotFinishedLevel = GameMgr.GetUDM ().GetInt ("RobotFinishedLevel", -1);
			int robotCurrentLevel = GameMgr.GetUDM ().GetInt ("RobotCurrentLevel", -1);
			
			currFightLevel = -1;
			
			// Cases: both -1 gives 0 (tutorial); current -1 with finished 4 gives 5; a saved
			// current level of 3 gives 3; current -1 with finished 0 (tutorial won) falls to the
			// default 1.
			if (robotCurrentLevel == -1 && robotFinishedLevel == -1) /* First time to any robot mode (including tutorial) */ {
				currFightLevel = 0;
			} else if (robotCurrentLevel == -1 && robotFinishedLevel > 0) /* First time to robot mode (not tutorial) */ {
				currFightLevel = robotFinishedLevel + 1;
			} else if (robotCurrentLevel >= 0) /* Trying the next robot level */ {
				currFightLevel = robotCurrentLevel;
			} else /* Default to fight tier 1 */ {
				currFightLevel = 1;
			}
			
			/* Search if there's a valid data fight node, if not then use the previous level */
			GameObject goFightDataNode = GetFightDataObject (currFightLevel);
			// When the chosen level has no node, for example 6 with only 01 to 05 present, the
			// last finished level (5) is used instead.
			if (goFightDataNode == null) {
				currFightLevel = robotFinishedLevel;
				goFightDataNode = GetFightDataObject (currFightLevel);
			}
			
			if (goFightDataNode != null) {
				dataFight = goFightDataNode.GetComponent<DataRobotFight> ();
				if (dataFight != null) {
					Debug.LogWarning ("DataFight for level " + currFightLevel + " is used!");
					// Saves the chosen level as current; Exit clears it back to -1.
					GameMgr.GetUDM ().SetInt ("RobotCurrentLevel", currFightLevel);
				} else {
					Debug.LogWarning ("DataFight for level " + currFightLevel + " is missing!");
				}
			}
		}
		#endregion
		#region Others
		
		void ResetFighterAnims ()
		{
			// Each fighter is reset only when it exists and has a RobotFighter.
			if (goPlayer != null) {
				RobotFighter rp = goPlayer.GetComponent<RobotFighter> ();
				if (rp != null) {
					rp.ResetAnimAndDisable ();
				}
			}
			if (goKaiju != null) {
				RobotFighter rk = goKaiju.GetComponent<RobotFighter> ();
				if (rk != null) {
					rk.ResetAnimAndDisable ();
				}
			}
		}
		
		public bool IsTutorial ()
		{
			// Level 0 is the tutorial everywhere in this class.
			return currFightLevel == 0;
		}

		public int GetDataFightCount ()
		{
			int i;
			// Counts consecutive nodes from 1. With nodes 01 to 05, index 6 is missing, the loop
			// breaks and 5 is returned. Node 00 and any nodes after a gap are not counted.
			for (i = 1; i < 1000; i++) {
				GameObject goFightDataNode = GetFightDataObject (i);
				if (goFightDataNode == null) {
					break;
				}
			}
			
			return i - 1;
		}
		
		public static GameObject GetFightDataObject (int index)
		{
			// D2 pads the index to at least two digits: 7 gives "_DataFight07" and 12 gives
			// "_DataFight12". GameObject.Find returns only active objects.
			string goDataFightName = string.Format ("{0}{1,0:D2}", DATA_FIGHT_PREFIX, index);
			return GameObject.Find (goDataFightName);
		}
		
		public float GetRobotCurrentHP ()
		{
			// Returns -1 when the player has no Hitpoints component.
			Hitpoints hp = goPlayer.GetComponent<Hitpoints> ();
			if (hp != null) {
				return hp.GetHPPercent ();
			}
			
			return -1;
		}

		public string GetKaijuName ()
		{
			if (this.dataFight != null && this.dataFight.info != null) {
				// Falls back to fixed text when there is no fight data or info.
				return Util.GetLoc (this.dataFight.info.nameLocalized);
			}
			
			return "Kaiju";
		}
		
		public string GetKaijuDesc ()
		{
			if (this.dataFight != null && this.dataFight.info != null) {
				return Util.GetLoc (this.dataFight.info.descLocalized);
			}
			
			return "Your worst nightmare";
		}
		
		public string GetKaijuSprite ()
		{
			if (this.dataFight != null && this.dataFight.info != null) {
				// Needs info to be set even though only kaijuTitleCard is read.
				return this.dataFight.kaijuTitleCard;
			}
			
			return "UI_RobotPortrait_Triface";
		}

		public float GetKaijuCurrentHP ()
		{
			// Returns -1 when the kaiju has no Hitpoints component.
			Hitpoints hp = goKaiju.GetComponent<Hitpoints> ();
			if (hp != null) {
				return hp.GetHPPercent ();
			}
			
			return -1;
		}
		
		/* Helper functions */
		public DataRobotFight GetDataFight ()
		{
			return this.dataFight;
		}
		
		public GameObject GetGOKaiju ()
		{
			return this.goKaiju;
		}
		
		public static DataRobotMode GetDataRobotMode ()
		{
			// Returns null when the scene has no active "_DataRobot" object.
			GameObject goDataRobotMode = GameObject.Find (DATA_ROBOT_MODE);
			if (goDataRobotMode == null) {
				return null;
			}
			
			return goDataRobotMode.GetComponent<DataRobotMode> ();
		}
		
		public static DataRobotFight[] GetFights ()
		{
			GameObject goDataFights = GameObject.Find (DATA_FIGHT_ROOT);
			if (goDataFights == null) {
				return null;
			}
			
			// The true argument includes inactive children, so every fight node is listed.
			return goDataFights.GetComponentsInChildren<DataRobotFight> (true);
		}
		
		private void StopTutorial ()
		{
			// Called from CelebrateEnter and Exit at any level, so the tutorial-done flag is set
			// after any fight ends.
			TutorialMgr tm = GameMgr.Instance.GetTutorialMgr ();
			if (tm != null) {
				tm.Stop ();
			}
			
			/* Mark as complete */
			GameMgr.GetUDM ().SetInt ("TutorialRobotDone", 1);
		}
		#endregion
	}
}
