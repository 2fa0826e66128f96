using UnityEngine;
using System.Collections;

namespace LORVINEX
{
    /// <summary>
    /// One tutorial step. It does nothing until Enter() sets running. Update then sets isDone on
    /// any of the configured waits, and Exit() hides the UI and undoes a pause this step made.
    /// </summary>
    public class TutorialStep : ALTBehaviour
    {
		public InfoTutorialStep info;
		public TutorialStep next;

		private bool running = false;
		private bool isDone = false;
		private bool wePausedGame = false;
		private Counter waitCounter = new Counter(1f);
		private UIButton buttonToWait;

		void Start()
		{
		}
		
		void Update()
		{
			if (running == false)
				return;

			if (info == null)
				return;

			// Don't disable it to "end" the step, since that will dissapear the UI. Let the TutorialMgr take care of deactivating the GO.

			if (info.waitForSeconds > 0)
			{
				// Unscaled time keeps the countdown moving while this step holds timeScale at 0.
				waitCounter.Update(Time.unscaledDeltaTime);
				if (waitCounter.IsReady())
					isDone = true;
			}

			if (info.waitForTap)
			{
				// Touch input is checked first. With no touches, Input.anyKey, which also covers
				// mouse buttons, counts as the tap.
				if (Input.touchCount > 0) 
				{
					Touch touch0 = Input.GetTouch(0);
					if (touch0.phase == TouchPhase.Began)
					{
						isDone = true;
					}
				}
				else
				{
					if (Input.anyKey)
					{
						isDone = true;
					}
				}
			}

			// The step ends when the button becomes enabled, not when it is clicked.
			if (buttonToWait != null && buttonToWait.isEnabled)
			{
				isDone = true;
			}

			// Pause the game
			if (info.pauseGame && Time.timeScale >= 1)
			{
				// This repeats each frame, so the game is paused again if timeScale gets back to 1
				// or above. wePausedGame lets Exit resume only a pause this step made.
				wePausedGame = true;
				Time.timeScale = 0;
			}

			// Once done, this posts every frame until Exit clears running, so listeners can
			// receive it more than once.
			if (isDone && GetNotifyMgr() != null)
				GetNotifyMgr().PostNotify(info.sendNotifTypeOnDone, this);
		}

		void OnEnable()
		{
		}

		void OnDisable()
		{
			if (GetNotifyMgr() != null)
			{
				GetNotifyMgr().RemoveListener(NotifyType.UIShowFinished, new NotifyMgr.NotifyDelegate(OnShowFinished));
			}
		}

		public void Enter()
		{
			Util.Log("TutorialStep::Enter " + gameObject.name);

			// This should happen if the derived class didn't set this in their Awake()
			if (info == null)
			{
				// Without info the step counts as done at once, and Exit does nothing.
				isDone = true;
				return;
			}

			// Check playerprefs, if we shouldn't show the tutorial (player has seen it before), then 
			// something has gone wrong, but just end the tutorial regardless.
			if (string.IsNullOrEmpty(info.prefsDoneFlag) == false && GameMgr.GetUDM().GetInt(info.prefsDoneFlag) != 0)
			{
				Util.Log("exiting tutorial because of " + info.prefsDoneFlag);
				// A nonzero saved flag skips the step. running stays false, so Update never acts
				// on it.
				isDone = true;
				return;
			}

			// A second Enter would add listeners again and show the UI again.
			if (running)
				return;
			running = true;
			// A step entered again (the tutorial started once more) waits anew.
			isDone = false;
			
			if (info.waitForSeconds > 0)
			{
				waitCounter.SetLimit(info.waitForSeconds);
				waitCounter.Reset();
			}

			// Bring up any relevant UI
			EnterInitUI();

			// Check if we need to listen for any notifications
			if (GetNotifyMgr() != null) 
			{
				GetNotifyMgr().AddListener(NotifyType.UIShowFinished, new NotifyMgr.NotifyDelegate(OnShowFinished));

				if (info.waitForNotify != NotifyType.Null)
				{
					GetNotifyMgr().AddListener(info.waitForNotify, new NotifyMgr.NotifyDelegate(OnNotify));
				}
			}

			if (string.IsNullOrEmpty(info.waitForButtonActive) == false)
			{
				// GameObject.Find only returns active objects by name. If there is no match or no
				// UIButton, no button wait is set up.
				GameObject go = GameObject.Find(info.waitForButtonActive);
				if (go != null)
				{
					UIButton b = go.GetComponent<UIButton>();
					if (b != null)
						buttonToWait = b;
				}
			}

			if (GetAudioMgr() != null)
				GetAudioMgr().PlaySFX(info.sfxEnter);

			// Only normal or faster play is paused. A game that is already paused is left to
			// whoever paused it.
			if (info.pauseGame && Time.timeScale >= 1)
			{
				Util.Log("Tutorial paused game " + gameObject.name);
				wePausedGame = true;
				Time.timeScale = 0;
			}
		}

		public void Exit()
		{
			if (info == null)
				return;

			running = false;
			
			// Clean up any relevant UI
			ExitHideUI();

			if (GetNotifyMgr() != null && info.waitForNotify != NotifyType.Null)
			{
				GetNotifyMgr().RemoveListener(info.waitForNotify, new NotifyMgr.NotifyDelegate(OnNotify));
			}

			if (GetAudioMgr() != null)
				GetAudioMgr().PlaySFX(info.sfxEnd);
			
			if (info.pauseGame && wePausedGame)
			{
				Util.Log("Tutorial unpaused game " + gameObject.name);
				// This restores exactly 1, not the scale that was in effect before the pause.
				Time.timeScale = 1;
				wePausedGame = false;
			}
		}

		public bool IsDone()
		{
			return isDone;
		}

		void EnterInitUI()
		{
			if (string.IsNullOrEmpty(info.uiName))
				return;
			if (GetUIMgr() == null)
				return;

			Util.Log("TutorialStep::EnterInitUI " + gameObject.name);

			Hashtable h = new Hashtable();
			// Send our info in the params
			h.Add("tutorial", info);

			// fire off the UI!
			GetUIMgr().ShowUI(info.uiName, h);
		}

		void ExitHideUI()
		{
			if (GetUIMgr() != null && info != null) 
				GetUIMgr().HideUI(info.uiName);
		}

		void OnShowFinished(Notify n)
		{
			if (GetNotifyMgr() != null) 
			{
				GetNotifyMgr().RemoveListener(NotifyType.UIShowFinished, new NotifyMgr.NotifyDelegate(OnShowFinished));
			}
		}

		void OnNotify(Notify n)
		{
			// Any notify of the awaited type ends the step, whatever its payload.
			isDone = true;
		}
    }
}
