/*
 * Runs one play session of an endless runner as a game state. Enter finds the run scene under the
 * game manager, picks the ground and sky runner objects, applies the saved level's data and theme,
 * and records start positions so an attempt can be reset without reloading. A private FSM then
 * drives each attempt through Init, Generate, PreRun, Run and Quit, with Update ticking it every
 * frame and adding to the run timer. Notifications from UI and gameplay (pause, death, revive,
 * item pickup, plane toggle, loadout, head start) are registered in Enter and removed in Exit.
 * They move the FSM or switch the runner between the ground and sky planes, while ResetState
 * clears the per-run counters, flags and saved-data keys at the start of each attempt.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
    public class GSRun : PlayableGameState
    {
        /// <summary>
        /// Name of the scene object whose child count GetRunDataCount reports.
        /// </summary>
        private const string DATA_RUNS = "_DataRuns";
        /// <summary>
        /// Prefix of the per-level data objects; GetRunDataObject appends a two-digit index to it.
        /// </summary>
        private const string DATA_CITY_NAME = "_DataCity";
        /// <summary>
        /// Tutorial id passed to the tutorial manager on every Enter.
        /// </summary>
        private const string DATA_TUTORIAL = "_DataRunTutorial";
        private bool pendingApiUpdate;

        /// <summary>
        /// Active runner object; Enter picks it and SetRunnerPlane swaps it between the ground and
        /// sky runner.
        /// </summary>
        private GameObject goPlayer = null;
        private GameObject goCamera = null;
        /// <summary>
        /// Transforms with their captured positions, restored by ResetState at each Init; rebuilt
        /// on each Enter because Exit clears it.
        /// </summary>
        private List<ResetInfo> resetSet = new List<ResetInfo>();
        /// <summary>
        /// True until the first Enter finishes; InitFSM uses it to register the states once and
        /// afterwards only restart at Init.
        /// </summary>
        private bool firstRun = true;
        /// <summary>
        /// Plane currently shown; holds the enum's default value until GenerateEnter forces Ground.
        /// </summary>
        private RunnerPlane currPlane;
        private bool comicsActive = false;
        /// <summary>
        /// Index of the level data in use; read from RunCurrentLevel in Enter and set back to 0 on
        /// Quit.
        /// </summary>
        private int dataIndex = 0;
        /// <summary>
        /// Per-run statistics zeroed by ResetState; other code fills them through AddCoinsFromSky,
        /// IncrementJump and IncrementDoubleJump.
        /// </summary>
        private int coinsFromSky = 0;
        private int jumps = 0;
        private int doubleJumps = 0;
        /// <summary>
        /// Seconds spent in this state, advanced by scaled delta time in Update, so it stops while
        /// Time.timeScale is 0 during a pause.
        /// </summary>
        private float timeInRun = 0.0f;
        /// <summary>
        /// Chooses the loadout screen over tap-to-start in PreRunEnter; ResetState sets it true and
        /// PreRunExit sets it false, so the second PreRun after a revive shows tap-to-start.
        /// </summary>
        private bool showLoadout = true;
        /// <summary>
        /// Set by the record notifications and reported to analytics when the revive offer expires.
        /// </summary>
        private bool newDistanceRecord = false;
        private bool newCoinRecord = false;
        private AsyncOperation asyncOp = null;
        private string locName = string.Empty;

        /// <summary>
        /// Section generators found under the base object in Enter; every one of them is activated
        /// there.
        /// </summary>
        private List<GenerateSectionNew> genSet = new List<GenerateSectionNew>();
        /// <summary>
        /// Every runner controller found in Enter, added before any of them is destroyed, which is
        /// why the users of this list skip null entries.
        /// </summary>
        private List<RunnerController> playerSet = new List<RunnerController>();
        /// <summary>
        /// Per-attempt state machine; its states are registered in InitFSM and stepped from Update.
        /// </summary>
        private FSM fsm = new FSM();
        /// <summary>
        /// Counter built with 2f that gates the periodic high score update in RunUpdate.
        /// </summary>
        private Counter hsInterval = new Counter(2f);
        /// <summary>
        /// Theme chosen by the current level data; empty when no data holder is found.
        /// </summary>
        private string themeName = string.Empty;

        /// <summary>
        /// Maps the selected ranger index 0, 1 or 2 to a fixed ground and sky runner pair in
        /// PlayerPrefs, which Enter reads right after. Any other index writes nothing, so Enter
        /// falls back to whatever is stored, or to RedStar and Jet.
        /// </summary>
        private void assignRunners()
        {
            // Runners chosen in the saved data (cheat panel; it writes the same prefs) are kept.
            if (GameMgr.GetUDM().HasKey("CurrentRunnerGround") || GameMgr.GetUDM().HasKey("CurrentRunnerSky"))
                return;
            switch (GameMgr.Instance.currentRanger)  //original set
            {
                case 0:
                    PlayerPrefs.SetString("CurrentRunnerGround", "RedStar");
                    PlayerPrefs.SetString("CurrentRunnerSky", "Jet");
                    break;
                case 1:
                    PlayerPrefs.SetString("CurrentRunnerGround", "BlueSpade");
                    PlayerPrefs.SetString("CurrentRunnerSky", "Lion");
                    break;
                case 2:
                    PlayerPrefs.SetString("CurrentRunnerGround", "PinkHeart");
                    PlayerPrefs.SetString("CurrentRunnerSky", "Eagle");
                    break;

            }
        }
        
        /// <summary>
        /// Order matters here: the FSM and listeners are set up first, the runner prefs are written
        /// before they are read, and the scene lookups must finish before InitResetObjects records
        /// positions. If the base object is missing, the player, generators and theme stay empty
        /// and only a warning is logged.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            InitFSM();
            AddListeners();

            assignRunners();

            // The defaults apply only when the key was never stored.
            string GroundRunner = PlayerPrefs.GetString("CurrentRunnerGround", "RedStar"); 
            string SkyRunner = PlayerPrefs.GetString("CurrentRunnerSky", "Jet");

            if (GetTutorialMgr() != null)
            {
                GetTutorialMgr().StartTutorial(DATA_TUTORIAL);
            }
            
            // find the base game object
            goBase = Util.Find(GameMgr.Instance.gameObject, GetBaseObjectName());
            if (goBase != null)
            {
            	goBase.SetActive(true);
                if (Camera.main != null)
                {
            	    goCamera = Camera.main.gameObject;
                }
                else
                {
                    Debug.LogWarning("Camera cannot be found");
                }
                
                // initialize generators
                genSet.Clear();
                
                // Passing true includes inactive children, so generators inside a hidden ground or
                // sky group are found too.
                GenerateSectionNew[] genarr = goBase.GetComponentsInChildren<GenerateSectionNew>(true);
                foreach (GenerateSectionNew gen in genarr)
                {
                    if (gen == null)
                        continue;
                    if (gen.gameObject == null)
                        continue;
                    gen.gameObject.SetActive(true);
                	genSet.Add(gen);
                }

				// find and set the player
				playerSet.Clear();
				GameObject defaultPlayer = null;

                //loop through and find the current character
                RunnerController[] arr = goBase.GetComponentsInChildren<RunnerController>(true);
				foreach (RunnerController obj in arr)
				{
					if (obj == null || obj.gameObject == null)
						continue;
                    
                        Debug.LogError("Found runner "+obj.GetCharName());

                        playerSet.Add(obj);
                        string charName = obj.GetCharName();
                        // Match on character name ignoring case. The chosen ground and sky runners
                        // both stay alive for plane switching. The first other runner is kept as the
                        // fallback until the loop ends; every other runner object is destroyed.
                        if (string.Compare(charName, GroundRunner, System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // When both the ground and the sky runner are found, goPlayer ends as
                            // whichever came later in the search; GenerateEnter then forces the
                            // ground plane, which chooses the runner again.
                            goPlayer = obj.gameObject;

                            //finalise name for views
                            obj.gameObject.name = "RunnerRedStar";
                            obj.gameObject.SetActive(true);

                        }
                        else if (string.Compare(charName, SkyRunner, System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            goPlayer = obj.gameObject;

                            //finalise name for views
                            obj.gameObject.name = "RunnerJet";
                            obj.gameObject.SetActive(true);
                        }
                        else if (defaultPlayer == null)
                        {
                            defaultPlayer = obj.gameObject;
                        }
                        else
                        {
                            UnityEngine.Object.Destroy(obj.gameObject);
                        }
				}

				// Example: when the prefs name runners that match no child, the first other runner
				// becomes the player; when a match was found, that fallback is destroyed instead.
				if (goPlayer == null && defaultPlayer != null)
                {
                    Debug.Log("Current runner cannot be found, defaulting to first one");
                    defaultPlayer.SetActive(true);
                    goPlayer = defaultPlayer;
                }
                else if (defaultPlayer != null)
                {
                    UnityEngine.Object.Destroy(defaultPlayer);
                }

                // initiate themes
				themeName = string.Empty;

				// find current data
				dataIndex = GameMgr.GetUDM().GetInt("RunCurrentLevel", 0);
				GameObject goData = GetRunDataObject(dataIndex);
                if (goData == null)
                {
                    dataIndex = 0;
                    goData = GetRunDataObject(0);
                }
                
				if (goData != null)
				{
					DataProcHolder h = goData.GetComponent<DataProcHolder>();
					if (h != null)
					{
                        themeName = h.theme;
                        locName = h.GetLocName();
					}
				}
				
                // Of the objects found by this prefix search, only the one whose name
                // Util.StringCompare matches with the level's theme stays active; all others are
                // deactivated.
                GameObject[] arrthemes = Util.FindObjectsWithSubString(goBase, GetThemePrefix());
                foreach (GameObject t in arrthemes)
                {
                    if (t == null)
                        continue;
                        
                    if (Util.StringCompare(t.name, themeName, false) == 0)
                    {
                        t.SetActive(true);
                    }
                    else
                    {
                        t.SetActive(false);
                    }
                }
            }
            else
            {
                Debug.LogWarning(GetBaseObjectName() + " object cannot be found!!!");
            }   
                     
            // Runs after the runner and generator lists are filled, since those are what gets
            // recorded.
            InitResetObjects();
            
            GetNotifyMgr().PostNotify(NotifyType.RunEnter, this);

            // Cleared only after InitFSM ran, so the next Enter restarts the existing FSM at Init
            // instead of adding the states again.
            firstRun = false;
            
            // Reports the current timeInRun before it is zeroed below.
            if (GetUserDataMgr() != null)
            {
                // update the # of runs played
                GetUserDataMgr().UpdateRunPlayCount(timeInRun);
            }
                        
            timeInRun = 0f;
        }

        /// <summary>
        /// Ticks the FSM, then adds scaled frame time; with timeScale at 0 the run timer and the
        /// high-score counter stay put.
        /// </summary>
        public override void Update()
        {
            base.Update();
            
            fsm.Update();
            
            timeInRun += Time.deltaTime;
        }
        
        /// <summary>
        /// Undoes Enter: hides the run UI, removes every listener, forgets the cached objects,
        /// destroys the base object and all pools, then saves user data before posting RunExit and
        /// calling base Exit last.
        /// </summary>
        public override void Exit()
        {
            GetUIMgr().HideUI("UIPause");
            GetUIMgr().HideUI("UIHUD");
            GetUIMgr().HideUI("UIRevive");
            // A tutorial left unfinished ends here, with its screen.
            GetTutorialMgr().Stop();

            RemoveListeners();

            resetSet.Clear();
            genSet.Clear();
            playerSet.Clear();
            
            // The base object is destroyed here, not just hidden as in QuitEnter.
            UnityEngine.Object.Destroy(goBase);
        
        	GOPoolMgr poolmgr = GameMgr.Instance.GetPoolMgr();
        	if (poolmgr != null)
        	{
            	poolmgr.DestroyAllPools();
            }
            
            GameMgr.GetUDM().Save();
            
            GetNotifyMgr().PostNotify(NotifyType.RunExit, this);
            
            base.Exit();
        }   

        public override GameObject GetPlayerGO()
        {
            return goPlayer;
        }
        
        /// <summary>
        /// SetRunnerPlane uses this to decide whether the new runner starts running at once and how
        /// the camera tweens.
        /// </summary>
        public override bool IsPlaying()
        {
            return (fsm.GetCurrentState() == "Run");
        }

        public void InitEnter()
        {
        }

        /// <summary>
        /// Init lasts a single update: it resets the attempt and moves straight to Generate, so the
        /// first run and a retry go through the same reset.
        /// </summary>
        public void InitUpdate()
        {
            ResetState();
            fsm.SetState("Generate", false);
            
            if (GetNotifyMgr() != null)
            {
                GetNotifyMgr().PostNotify(NotifyType.RunInitState, this);
            }
        }

        public void InitExit()
        {
        }

        /// <summary>
        /// Hides the player while every generator gets the current level's data, then forces the
        /// ground plane. Forcing is needed because SetRunnerPlane returns early when currPlane
        /// already equals Ground, which would skip selecting the runner and starting the
        /// generators.
        /// </summary>
        public void GenerateEnter()
        {
            GetUserDataMgr().ResetCoinsForGameState();

            if (goPlayer != null)
            {
                goPlayer.SetActive(false);
            }
        
            GameObject goData = GetRunDataObject(dataIndex);
                        
            foreach (GenerateSectionNew gen in genSet)
            {
            	if (gen == null)
            		continue;
                if (gen.gameObject == null)
                    continue;
                gen.SetDataObject(goData);
            }
            
            SetRunnerPlane(RunnerPlane.Ground, true);

			// The start event is sent only once the run tutorial is marked done.
			if (GameMgr.GetUDM().GetInt("TutorialRunDone", 0) != 0)
			{
				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("run.start." + locName);
				GA.Analytics.EventDataEnd();
			}
        }

        /// <summary>
        /// Stays in Generate until no comics are active and the world map UI is closed.
        /// </summary>
        public void GenerateUpdate()
        {
            if (comicsActive == false && GetUIMgr().IsUIActive("UIWorldMap") == false)
            {
                fsm.SetState("PreRun", false);
            }
        }

        /// <summary>
        /// Shows the player again, which GenerateEnter had hidden.
        /// </summary>
        public void GenerateExit()
        {
        	if (goPlayer != null)
        	{
            	goPlayer.SetActive(true);
            }
        }        
        
        /// <summary>
        /// Listens for the notification that ends PreRun: RunLoadoutDone when the loadout is shown,
        /// UITapToStart otherwise; both paths end in OnPreRunDone.
        /// </summary>
        public void PreRunEnter()
        {
            GetUIMgr().HideUI("UIRunLoadoutTEMP");
            GetUIMgr().ShowUI("UIHUD");
            TorrobexPlatformMgr.Instance.UISummaryBeingShown = false;

            // Until the run tutorial is done, the loadout is never offered.
            if (GameMgr.GetUDM().GetInt("TutorialRunDone", 0) == 0)
            {
                Util.Log("Run tutorial not done, Hiding Run Loadout");
                showLoadout = false;
            }

            if (showLoadout == true)
            {
                GetNotifyMgr().AddListener(NotifyType.RunLoadoutDone, OnRunLoadoutDone);
                GetUIMgr().ShowUI("UIRunLoadout");
            }
            else
            {
                GetNotifyMgr().AddListener(NotifyType.UITapToStart, OnPreRunDone);
                GetUIMgr().ShowUI("UITapToStart");
            }

            // Example: with the flag set to "true", PlayerLevel 4 or more, no death yet in this
            // run and no respawn used, the registration check runs; after any death
            // ReviveCountThisRun is at least 1, so the PreRun after a revive skips it.
            if (PlayerPrefs.GetString("LanteviaCallsEnabled") == "true" && GameMgr.GetUDM().GetInt("PlayerLevel", 0) >= 4 &&
                GameMgr.GetUDM().GetInt("ReviveCountThisRun", 0) == 0 && TorrobexPlatformMgr.Instance.hasUsedRespawn == false)
            {
                TorrobexPlatformMgr.Instance.checkRegistrationBeforeRun();
            }
        }

        public void PreRunUpdate()
        {
        }

        /// <summary>
        /// Clearing showLoadout here means a later PreRun in the same attempt, as after a revive,
        /// shows tap-to-start; ResetState turns it back on for the next attempt.
        /// </summary>
        public void PreRunExit()
        {
            showLoadout = false;
            GetUIMgr().HideUI("UIRunLoadout");
            GetUIMgr().HideUI("UITapToStart");
        }
        
        /// <summary>
        /// Posts RunPlayerStartRun with the player's object name and, when present, its controller
        /// and plane; with no player the table is sent empty.
        /// </summary>
        public void RunEnter()
        {
            Hashtable ht = new Hashtable();
            if (goPlayer != null && ht != null)
            {
                ht.Add("name", goPlayer.name);
                RunnerController rc = goPlayer.GetComponent<RunnerController>();
                if (rc != null)
                {
                    Util.Log("Add RunnerController");
                    ht.Add("controller", rc);
                    ht.Add("runnerplane", rc.GetRunnerPlane());
                }
            }
            GetNotifyMgr().PostNotify(NotifyType.RunPlayerStartRun, this, ht);
        }
        
        /// <summary>
        /// V, R and Q are checked in that order with else, so at most one acts per frame; Q posts
        /// the same retry notification the pause screen uses, handled by OnUIPauseRetry.
        /// </summary>
        public void RunUpdate()
        {
            if (Input.GetKeyDown(KeyCode.V) == true)
            {
                SetRunnerPlane(RunnerPlane.Sky);
            }            
            else if (Input.GetKeyDown(KeyCode.R) == true)
            {
                SetRunnerPlane(RunnerPlane.Ground);
            }
            else if (Input.GetKeyDown(KeyCode.Q) == true)
            {
                Hashtable ht = new Hashtable();
                ht.Add("reviveexpired", false);
                GetNotifyMgr().PostNotify(NotifyType.UIPauseRetry, this, ht);
            }
            
            // The high score is pushed to user data whenever the counter reports ready.
            hsInterval.Update(Time.deltaTime);
            if (hsInterval.IsReady() == true)
            {
                if (GetUserDataMgr() != null)
                {
                    GetUserDataMgr().UpdateHighScore();
                }
            }
        }
        
        /// <summary>
        /// One last high score update, so the value at the moment Run ends does not wait for the
        /// interval.
        /// </summary>
        public void RunExit()
        {
            if (GetUserDataMgr() != null)
            {
                GetUserDataMgr().UpdateHighScore();
            }
        }

        public void PausedEnter()
        {
        }

        public void PausedUpdate()
        {
        }

        public void PausedExit()
        {
        }

        public void ReviveEnter()
        {
        }

        public void ReviveUpdate()
        {
        }

        public void ReviveExit()
        {
        }

        public void FinishEnter()
        {
        }

        public void FinishUpdate()
        {
        }

        public void FinishExit()
        {
        }

        /// <summary>
        /// Resets the attempt, sets the level index back to 0 and hides the base object and run UI;
        /// QuitUpdate then asks the game state manager for the main menu.
        /// </summary>
        public void QuitEnter()
        {
            ResetState();
            dataIndex = 0;
            goBase.SetActive(false);
            GetUIMgr().HideUI("UIPause");
            GetUIMgr().HideUI("UIHUD");
            GetUIMgr().HideUI("UIRevive");
        }

        public void QuitUpdate()
        {
            GetGameStateMgr().SetState("mainmenu");
        }

        public void QuitExit()
        {
        }

        /// <summary>
        /// Removes its own listener, so it acts once per registration.
        /// </summary>
        public void OnUIComicsClicked(Notify n)
        {
            fsm.SetState("PreRun", false);
            GetNotifyMgr().RemoveListener(NotifyType.UIComicsClicked, OnUIComicsClicked);
            comicsActive = false;
        }
        
        /// <summary>
        /// Gives each boost from the loadout to the runners on its plane, and a plane of
        /// RunnerPlane.Count applies to every runner. Example: a Sky boost goes only to controllers
        /// whose plane is Sky, while a Count boost goes to both the ground and the sky runner.
        /// Without an infoset the notification is ignored and the listener stays registered.
        /// </summary>
        public void OnRunLoadoutDone(Notify n)
        {
            if (n == null || n.data == null)
            {
                return;
            }
            
            if (n.data.ContainsKey("infoset") == false)
            {
                return;
            }

            Util.Log("OnRunLoadoutDone");

            // A value of any other type under this key throws InvalidCastException here.
            List<DataRunBoosts.Info> infoset = (List<DataRunBoosts.Info>) n.data["infoset"];

            if (infoset != null)
            {
                foreach (DataRunBoosts.Info info in infoset)
                {
                    if (info == null)
                        continue;
                        
                    //info can be assigned to all the run controllers
                    foreach (RunnerController controller in playerSet)
                    {
                        if (controller == null)
                            continue;
                        
                        if (controller.GetRunnerPlane() == info.plane || info.plane == RunnerPlane.Count)
                        {
                            controller.AddBoost(info);
                        }
                    }
                }
            }
            
            GetNotifyMgr().RemoveListener(NotifyType.RunLoadoutDone, OnRunLoadoutDone);
            
            // auto-transition to Run
            OnPreRunDone(null);
        }

        /// <summary>
        /// Acts only while in PreRun, so a late or repeated tap or loadout notification cannot
        /// restart Run.
        /// </summary>
        public void OnPreRunDone(Notify n)
        {
            if (fsm.GetCurrentState() != "PreRun")
                return;
                
             if (PlayerPrefs.GetString("LanteviaCallsEnabled") == "true")
             {
                 TorrobexPlatformMgr.Instance.hasMysteryBox = false;
                 TorrobexPlatformMgr.Instance.startHeartbeat(true);
             }
               
            fsm.SetState("Run", false);
            GetNotifyMgr().RemoveListener(NotifyType.UITapToStart, OnPreRunDone);
        }

        public void OnPauseGame(Notify n)
        {
            // Pausing works by stopping scaled time; the FSM state is not changed.
            Time.timeScale = 0f;
        }

        public void OnUnpauseGame(Notify n)
        {
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Counts the interrupted run with its elapsed time, restores normal time in case the game
        /// was paused, and sends the FSM back to Init, which restores positions and regenerates.
        /// </summary>
        public void OnUIPauseRetry(Notify n)
        {
            GetUIMgr().HideUI("UIRevive");
            GetUIMgr().HideUI("UIPause");
            if (GetUserDataMgr() != null)
            {
                // update the # of runs played
                GetUserDataMgr().UpdateRunPlayCount(timeInRun);
            }
            Time.timeScale = 1f;
            fsm.SetState("Init", false);
        }

        public void OnUIPauseQuit(Notify n)
        {
            // Restores normal time, since quitting from the pause screen would otherwise leave
            // timeScale at 0.
            Time.timeScale = 1f;
            fsm.SetState("Quit", false);
        }

        /// <summary>
        /// The FSM stays in Run; a death only updates the counters and shows the revive screen,
        /// whose outcome arrives as PlayerRevive or UIReviveExpired.
        /// </summary>
        public void OnRunPlayerDead(Notify n)
        {
			UserDataMgr.AddToPrefsInt("RunDeathCount", 1);
			Analytics.AddUserProperty("RunDeathCount", GameMgr.GetUDM().GetInt("RunDeathCount", 0).ToString());
			Analytics.UpdateUserProperties();
									
			// This per-run count is what PreRunEnter checks; ResetState sets it back to 0.
			GameMgr.GetUDM().AddInt("ReviveCountThisRun", 1, false);
        
            GetUIMgr().ShowUI("UIRevive");
            if (PlayerPrefs.GetString("LanteviaCallsEnabled") == "true")
                TorrobexPlatformMgr.Instance.startHeartbeat(false);
        }

        public void OnVehiclePlayerDead(Notify n)
        {
            // Losing the vehicle returns the player to the ground plane.
            SetRunnerPlane(RunnerPlane.Ground);
        }

        public void OnRunPlayerRevive(Notify n)
        {
			UserDataMgr.AddToPrefsInt("TotalRevives", 1);
			Analytics.AddUserProperty("TotalRevives", GameMgr.GetUDM().GetInt("TotalRevives", 0).ToString());
			Analytics.UpdateUserProperties();
        
        	// A revive goes back through PreRun, so the player starts again from tap-to-start.
        	fsm.SetState("PreRun", false);
        }
        
        /// <summary>
        /// Picks the end-of-run screen in priority order: mystery box first, then level up, then
        /// daily reward, then the run summary. Returns at once if the summary is already showing,
        /// so a second expiry does not open the screens again.
        /// </summary>
        public void OnUIReviveExpired(Notify n)
        {
            if (TorrobexPlatformMgr.Instance.UISummaryBeingShown == true)
            {
                return;
            }
            
            pendingApiUpdate = true;
            GetUIMgr().HideUI("UIRevive");
            // RunGotMysteryBox is set by OnCollectItem during this attempt and cleared in
            // ResetState.
            if (GameMgr.GetUDM().GetBool("RunGotMysteryBox", false) == true)
            {
                if (PlayerPrefs.GetString("LanteviaCallsEnabled") == "true")
                {
                    GetUIMgr().HideUI("UIRevive");
                    TorrobexPlatformMgr.Instance.apiCheckSubscriptionBeforeBox(GameMgr.GetUDM().GetString("UserMIN", string.Empty));
                }
                else
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("iswin", true);
                    GetUIMgr().ShowUI(GetUIMysteryBoxName(), ht);
                }
            }
            else if (GameMgr.Instance != null)
            {
                DailyReward dailyReward = GameMgr.Instance.GetDailyReward();
                UnityEngine.Debug.LogError("is level comp:" + GetAchievementMgr().IsLevelComplete(-1));
                if (GetAchievementMgr().IsLevelComplete(-1) == true)
                {
                    GetUIMgr().ShowUI("UILevelUp");
                }
                else if (dailyReward.Exists() == true)
                {
                    dailyReward.Show();
                }
                else
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("iswin", false);                    
                    TorrobexPlatformMgr.Instance.RunSummaryWindow.transform.localPosition  = new Vector3(-5000f, -500f, 0);
                    GetUIMgr().ShowUI(GetUISummaryName(), ht);
                    GetUIMgr().HideUI("UIRevive");
					TorrobexPlatformMgr.Instance.checkDataSavedBeforeRunSummary();
                }
            }

            //if a new record was made, track it in our backend
            if (newDistanceRecord == true || newCoinRecord == true)
            {
                // These events are sent whichever screen was chosen above, including after the
                // mystery box branch.
                if (newDistanceRecord == true)
                {
                    GA.Analytics.EventDataBegin();
                    GA.Analytics.EventSetName("run.newhigh.distance");
                    GA.Analytics.EventDataEnd();
                }

                if (newCoinRecord == true)
                {
                    GA.Analytics.EventDataBegin();
                    GA.Analytics.EventSetName("run.newhigh.coins");
                    GA.Analytics.EventDataEnd();
                }
            }
        }

        public void OnUISummaryContinue(Notify n)
        {
            fsm.SetState("Quit", false);
        }
        
        public void OnTogglePlane(Notify n)
        {
            // Only Ground and Sky toggle; any other plane value leaves things as they are.
            if (currPlane == RunnerPlane.Ground)
            {
                SetRunnerPlane(RunnerPlane.Sky);
            }
            else if (currPlane == RunnerPlane.Sky)
            {
                SetRunnerPlane(RunnerPlane.Ground);
            }
        }

        private void OnNewDistanceRecord(Notify n)
        {
            newDistanceRecord = true;
        }
        
        private void OnRunGroundTutorialDone(Notify n)
        {
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("run.tutorial.ground");
			// The elapsed time is the seconds since the current attempt started.
			GA.Analytics.EventAddData("timeelapsed", timeInRun.ToString());
			GA.Analytics.EventDataEnd();
		}
		
		private void OnRunVehicleTutorialDone(Notify n)
		{
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("run.tutorial.vehicle");
			GA.Analytics.EventAddData("timeelapsed", timeInRun.ToString());
			GA.Analytics.EventDataEnd();
		}

		private void OnNewCoinRecord(Notify n)
        {
            newCoinRecord = true;
        }

        /// <summary>
        /// Only the item name matters: a vehicle pickup moves the player to the sky plane, and
        /// either mystery box name marks the run for the mystery box screen in OnUIReviveExpired.
        /// </summary>
        private void OnCollectItem(Notify n)
        {
			if (n == null || n.data == null)
				return;
				
			if (n.data.ContainsKey("name") == false)
				return;
			
			string itemName = (string) n.data["name"];
			
			if (Util.StringCompare(itemName, "ItemVehicle", false) == 0)
			{
    			SetRunnerPlane(RunnerPlane.Sky);
    		}
    		else if ((Util.StringCompare(itemName, "ItemMysteryBox", false) == 0) || (Util.StringCompare(itemName, "ItemVMMysteryBox", false) == 0) )
		    {
				GameMgr.GetUDM().SetBool("RunGotMysteryBox", true);
				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("run.mysterybox.collected");
				GA.Analytics.EventDataEnd();
			}
        }

        /// <summary>
        /// Generators are disabled for the head start and restarted in OnRunHeadStartEnd.
        /// </summary>
        private void OnRunHeadStartBegin(Notify n)
        {
            foreach (GenerateSectionNew gen in genSet)
            {
                gen.enabled = false;
            }
        }

        /// <summary>
        /// Every generator is re-enabled, but only those in an active hierarchy, the current
        /// plane's group, are restarted.
        /// </summary>
        private void OnRunHeadStartEnd(Notify n)
        {
            foreach (GenerateSectionNew gen in genSet)
            {
            	if (gen == null)
            		continue;
                gen.enabled = true;
                if (gen.gameObject == null)
                    continue;
                if (gen.gameObject.activeInHierarchy == false)
                    continue;
                gen.StartGenerate();
            }
        }

        /// <summary>
        /// Only Init is registered with the last argument true; on later entries the existing FSM
        /// is sent to Init instead of registering the states again.
        /// </summary>
        private void InitFSM()
        {
            if (firstRun == true)
            {
	            fsm.AddState("Init",        InitEnter,      InitUpdate,     InitExit,       true    );
	            fsm.AddState("Generate",    GenerateEnter,  GenerateUpdate, GenerateExit,   false   ); //initial
	            fsm.AddState("PreRun",      PreRunEnter,    PreRunUpdate,   PreRunExit,     false   ); //tutorial, video, intro
	            fsm.AddState("Run",         RunEnter,       RunUpdate,      RunExit,        false   );
	            fsm.AddState("Paused",      PausedEnter,    PausedUpdate,   PausedExit,     false   );
	            fsm.AddState("Revive",      ReviveEnter,    ReviveUpdate,   ReviveExit,     false   );
	            fsm.AddState("Quit",        QuitEnter,      QuitUpdate,     QuitExit,       false   );
	        }
	        else
	        {
	        	fsm.SetState("Init", true);
	        }
        }

        /// <summary>
        /// Records the camera, every runner, every section generator and every random-object
        /// generator under the base object, each with its current world position.
        /// </summary>
        private void InitResetObjects()
        {
            // only found when the level is loaded, offsets cached and updated
            // only the base objects needs to be stored
            if (resetSet.Count > 0)
                return;
                
            if (goBase == null)
                return;
                  
            AddToReset(goCamera);

            foreach (RunnerController rc in playerSet)
            {
            	if (rc == null)
            		continue;
                AddToReset(rc.gameObject);
            }
            
            foreach (GenerateSectionNew gen in genSet)
            {
				if (gen == null)
            		continue;
                AddToReset(gen.gameObject);
            }
            
            // Inactive children are included, matching how Enter collects runners and generators.
            GenerateRandomObjects[] grandomarr = goBase.GetComponentsInChildren<GenerateRandomObjects>(true);
            foreach (GenerateRandomObjects grandobj in grandomarr)
            {
                if (grandobj.gameObject == null)
                    continue;
                AddToReset(grandobj.gameObject);
            }
        }
        
        /// <summary>
        /// Each registration here has a matching removal in RemoveListeners, so a new handler must
        /// be added to both lists.
        /// </summary>
        private void AddListeners()
        {
            GetNotifyMgr().AddListener(NotifyType.PauseGame, OnPauseGame);
            GetNotifyMgr().AddListener(NotifyType.UnpauseGame, OnUnpauseGame);
            GetNotifyMgr().AddListener(NotifyType.UISummaryContinue, OnUISummaryContinue);
            GetNotifyMgr().AddListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
            GetNotifyMgr().AddListener(NotifyType.UIPauseQuit, OnUIPauseQuit);
            GetNotifyMgr().AddListener(NotifyType.RunPlayerDead, OnRunPlayerDead);
            GetNotifyMgr().AddListener(NotifyType.VehiclePlayerDead, OnVehiclePlayerDead);
            GetNotifyMgr().AddListener(NotifyType.PlayerRevive, OnRunPlayerRevive);
            GetNotifyMgr().AddListener(NotifyType.UIReviveExpired, OnUIReviveExpired);
            GetNotifyMgr().AddListener(NotifyType.RunCollectItem, OnCollectItem);
            GetNotifyMgr().AddListener(NotifyType.RunTogglePlane, OnTogglePlane);
            GetNotifyMgr().AddListener(NotifyType.RunNewDistanceRecord, OnNewDistanceRecord);
            GetNotifyMgr().AddListener(NotifyType.RunNewCoinRecord, OnNewCoinRecord);
            GetNotifyMgr().AddListener(NotifyType.RunGroundTutorialDone, OnRunGroundTutorialDone);
            GetNotifyMgr().AddListener(NotifyType.RunVehicleTutorialDone, OnRunVehicleTutorialDone);
            GetNotifyMgr().AddListener(NotifyType.RunHeadStartBegin, OnRunHeadStartBegin);
            GetNotifyMgr().AddListener(NotifyType.RunHeadStartEnd, OnRunHeadStartEnd);
        }
        
        private void RemoveListeners()
        {
            GetNotifyMgr().RemoveListener(NotifyType.PauseGame, OnPauseGame);
            GetNotifyMgr().RemoveListener(NotifyType.UnpauseGame, OnUnpauseGame);
            GetNotifyMgr().RemoveListener(NotifyType.UISummaryContinue, OnUISummaryContinue);
            GetNotifyMgr().RemoveListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
            GetNotifyMgr().RemoveListener(NotifyType.UIPauseQuit, OnUIPauseQuit);
            GetNotifyMgr().RemoveListener(NotifyType.RunPlayerDead, OnRunPlayerDead);
            GetNotifyMgr().RemoveListener(NotifyType.VehiclePlayerDead, OnVehiclePlayerDead);
            GetNotifyMgr().RemoveListener(NotifyType.PlayerRevive, OnRunPlayerRevive);
            GetNotifyMgr().RemoveListener(NotifyType.UIReviveExpired, OnUIReviveExpired);
            GetNotifyMgr().RemoveListener(NotifyType.RunCollectItem, OnCollectItem);
            GetNotifyMgr().RemoveListener(NotifyType.RunTogglePlane, OnTogglePlane);
            GetNotifyMgr().RemoveListener(NotifyType.RunNewDistanceRecord, OnNewDistanceRecord);
            GetNotifyMgr().RemoveListener(NotifyType.RunNewCoinRecord, OnNewCoinRecord);
            GetNotifyMgr().RemoveListener(NotifyType.RunGroundTutorialDone, OnRunGroundTutorialDone);
            GetNotifyMgr().RemoveListener(NotifyType.RunVehicleTutorialDone, OnRunVehicleTutorialDone);
            GetNotifyMgr().RemoveListener(NotifyType.RunHeadStartBegin, OnRunHeadStartBegin);
            GetNotifyMgr().RemoveListener(NotifyType.RunHeadStartEnd, OnRunHeadStartEnd);
        }

        /// <summary>
        /// Stores the transform with its world position at this moment; null objects are skipped.
        /// </summary>
        private void AddToReset(GameObject go)
        {
            if (go == null)
                return;
            resetSet.Add(new ResetInfo(go.transform, go.transform.position));
        }

        /// <summary>
        /// All positions are restored before any object gets Init, so every Init sees the whole
        /// scene back at its start. Each object is briefly made active to receive the Init message
        /// and then returned to its own active flag.
        /// </summary>
        private void ResetState()
        {
            Util.Log(this.GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);

            jumps = 0;
            doubleJumps = 0;
            coinsFromSky = 0;
            timeInRun = 0f;

            newDistanceRecord = false;
            newCoinRecord = false;
            showLoadout = true;
            
            foreach (ResetInfo info in resetSet)
            {
                if (info.t == null)
                    continue;
                    
                info.t.position = info.position;
            }

            foreach (ResetInfo info in resetSet)
            {
                if (info.t == null)
                    continue;
                
                if (info.t.gameObject == null)
                    continue;
                    
                GameObject go = info.t.gameObject;

                bool tmp = go.activeSelf;
                go.SetActive(true);
                go.SendMessage("Init", null, SendMessageOptions.DontRequireReceiver);
                go.SetActive(tmp);
            }

            if (goCamera != null)
            {
            	// Stops any camera tween still running, such as one started by a plane switch,
            	// before the tracking is set up again.
            	iTween.Stop(goCamera);
                CameraTracking ct = goCamera.GetComponent<CameraTracking>();
				if (ct != null)
                {
				    ct.Init();
				}
            }

            foreach (GenerateSectionNew gen in genSet)
            {
                gen.Init();
            }
			
			// These per-run keys feed the registration check in PreRunEnter and the screen choice
			// in OnUIReviveExpired.
			GameMgr.GetUDM().SetInt("ReviveCountThisRun", 0);
 			GameMgr.GetUDM().SetBool("RunGotMysteryBox", false);
       }

        /// <summary>
        /// Shows the group for plane p, tweens the main camera to that group's Camera child, swaps
        /// goPlayer to the runner for that plane at the same x position, restarts the active
        /// generators and posts RunPlayerChanged. Without force, asking for the current plane does
        /// nothing, and with no player nothing happens at all.
        /// </summary>
        protected void SetRunnerPlane(RunnerPlane p, bool force = false)
        {
            if (currPlane == p && force == false)
                return;
                
            if (goPlayer == null)
                return;
            Util.Log(this.GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);

            if (GetTutorialMgr() != null)
            {
                // A running tutorial is stopped on every switch.
                GetTutorialMgr().Stop();
            }
            
            currPlane = p;
            
            string runnerName = string.Empty;
            
            GameObject[] arr = new GameObject[2];
            GameObject goActive = null;
            
            arr[0] = Util.Find(goBase, "GroupGround");
            arr[1] = Util.Find(goBase, "GroupSky");
            
            // The array index is compared with the plane's integer value: GroupGround is kept for
            // value 0 and GroupSky for 1, and the other group is hidden.
            for (int i=0; i<arr.Length; i++)
            {
                GameObject go = arr[i];
                if (go == null)
                    continue;
                if (i == (int) p)
                {
                    go.SetActive(true);
                    goActive = go;
                }
                else
                {
                    go.SetActive(false);
                }
            }
            
            if (goActive != null)
            {
                GameObject goCam = Util.Find(goActive, "Camera");
                if (goCam != null && Camera.main != null)
                {
                    CameraTracking ct = Camera.main.GetComponent<CameraTracking>();
                    if (ct != null)
                    {
                        // The second argument is true whenever the FSM is outside Run, as during
                        // GenerateEnter.
                        ct.TweenToCamera(goCam, !IsPlaying());
                    }
                }
            }

            // The runner is picked by character name: RedStar for Ground and Jet for Sky.
            if (p == RunnerPlane.Ground)
            {
                runnerName = "RedStar";
            }
            else if (p == RunnerPlane.Sky)
            {
                runnerName = "Jet";
            }

            // The outgoing runner gets PreSwitchMode before any object is toggled.
            RunnerController rcSwitch = GetCurrentRunner();
            if (rcSwitch != null)
            {
                rcSwitch.PreSwitchMode();
            }

            // rcNew keeps the outgoing controller when no runner matches runnerName.
            RunnerController rcNew = GetCurrentRunner();
            // Saved before the loop, since goPlayer is replaced inside it.
            Vector3 vprev = goPlayer.transform.position;

            foreach (RunnerController rc in playerSet)
            {
            	if (rc == null || rc.gameObject == null)
            		continue;
                string rname = rc.GetCharName();
            
                if (string.Compare(rname, runnerName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    goPlayer = rc.gameObject;
                    goPlayer.SetActive(true);
                    
                    // Only x is copied, so the new runner keeps its own height and depth. Example:
                    // leaving the ground at x 120 puts the sky runner at x 120 with its own y and
                    // z.
                    Vector3 vcurr = goPlayer.transform.position;
                    vcurr.x = vprev.x;
                    goPlayer.transform.position = vcurr;

                    // Outside Run, as during GenerateEnter, the runner is only shown and not
                    // started.
                    if (IsPlaying() == true)
                    {
                        rc.StartRun();
                    }

                    rcNew = rc;
                }
                else
                {
                    rc.gameObject.SetActive(false);
                }
            }

            // Only generators under the now-active group pass the hierarchy check and restart.
            foreach (GenerateSectionNew gen in genSet)
            {
            	if (gen == null)
            		continue;
                if (gen.gameObject == null)
                    continue;
                if (gen.gameObject.activeInHierarchy == false)
                    continue;
            	gen.StartGenerate();
            }

            NotifyMgr notify = GetNotifyMgr();
            if (notify != null)
            {
                Hashtable ht = new Hashtable();
                ht.Add("name", runnerName);
                ht.Add("controller", rcNew);
                ht.Add("runnerplane", p);
                notify.PostNotify(NotifyType.RunPlayerChanged, this, ht);
            }
        }
        
        public void AddCoinsFromSky(int c)
        {
            // Zero is ignored; negative values lower the total.
            if (c == 0)
                return;
            coinsFromSky += c;
        }

        public RunnerController GetCurrentRunner()
        {
            // Null when there is no player; also null when the player has no RunnerController.
            if (goPlayer == null)
                return null;
            return goPlayer.GetComponent<RunnerController>();
        }

        public void IncrementJump()
        {
            jumps += 1;
        }
        
        public void IncrementDoubleJump()
        {
            doubleJumps += 1;
        }

        public int GetCoinsFromSky()
        {
            return coinsFromSky;
        }

        public int GetJumps()
        {
            return jumps;
        }
        
        public int GetDoubleJumps()
        {
            return doubleJumps;
        }

        public float GetTimeInRun()
        {
            return timeInRun;
        }
        
        public string GetLocation()
        {
            return locName;
        }
        
        protected RunnerPlane GetRunnerPlane()
        {
            return currPlane;
        }

        public static int GetRunDataCount()
        {
            // Counts the children of the _DataRuns object, or returns 0 when it is absent.
            GameObject go = GameObject.Find(DATA_RUNS);
            if (go != null)
            {
                return go.transform.childCount;
            }
            return 0;
        }
        
        public static GameObject GetRunDataObject(int index)
        {
            // The format pads the index to at least two digits with no extra width: 3 gives
            // _DataCity03, 12 gives _DataCity12 and 123 gives _DataCity123.
            return GameObject.Find(string.Format("{0}{1,0:D2}", DATA_CITY_NAME, index));
        }

        /// <summary>
        /// Enter looks up this name under the game manager object; subclasses can override this and
        /// the other names below.
        /// </summary>
        public virtual string GetBaseObjectName()
        {
            return "RunMode";
        }
        
        public virtual string GetPlayerName()
        {
            return "Player";
        }
        
        public virtual string GetGeneratorName()
        {
            return "Generator";
        }
        
        public virtual string GetThemePrefix()
        {
            return "Theme";
        }
        
        public virtual string GetCameraName()
        {
            return "MainCamera";
        }
        
        public virtual string GetUISummaryName()
        {
            return "UIRunSummary";
        }
        
        public virtual string GetUIMysteryBoxName()
        {
            return "UIMysteryBox";
        }
        
        public virtual string GetThemeName()
        {
            return themeName;
        }
    }
}
