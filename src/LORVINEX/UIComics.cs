using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX {
	/// <summary>
	/// Plays a comic as a sequence of panels, each revealed after its tweens finish and then a
	/// delay or a touch, and closes once the level generation has finished.
	/// </summary>
	public class UIComics : UIBase {
		const string COMICS_NAME = "Comics";

		[Tooltip ("Assign to the widget that will be displayed when all comics panels are shown")]
		public UIWidget widgetContinue;

		[Tooltip ("Delay before next panel will be displayed")]
		public float panelDelay = 1.0f;

		[Tooltip ("Use for testing new comics. Set index here. Show UIComics in cheat menu")]
		public int debugFirstIndex = -1;

		// fsm
		FSM fsm = new FSM();
		Counter delay = new Counter(1.0f);

		// panels
		List<GameObject> panels = new List<GameObject>();
		List<UITweener> tweens = new List<UITweener>();

		// comics variables
		bool isGenerateFinished;
		int comicsIndex;
		GameObject current;

		void Awake () {
			fsm.AddState("Init", InitEnter, InitUpdate, null, true);
			fsm.AddState("Wait", WaitEnter, WaitUpdate, null);
			fsm.AddState("Tween", TweenEnter, TweenUpdate, null);
			fsm.AddState("Done", DoneEnter, DoneUpdate, null);

			// The limit is copied here, so panelDelay changes after Awake are not used.
			delay.SetLimit(panelDelay);		
		}

		void Update () {
			fsm.Update();
		}

		public void OnEnable () {
			NotifyMgr notifyMgr = GetNotifyMgr();
			if (notifyMgr != null) {
				// Both run and robot generation end the wait; the listeners are removed in
				// OnDisable to match.
				notifyMgr.AddListener(NotifyType.RunGenerateFinished,    OnGenerateFinished);
				notifyMgr.AddListener(NotifyType.RobotGenerateFinished,  OnGenerateFinished);
			}
		}

		public void OnDisable () {
			NotifyMgr notifyMgr = GetNotifyMgr();
			if (notifyMgr != null) {
				notifyMgr.RemoveListener(NotifyType.RunGenerateFinished,     OnGenerateFinished);
				notifyMgr.RemoveListener(NotifyType.RobotGenerateFinished,   OnGenerateFinished);
			}
		}

		public override void Show (Hashtable param) {
			base.Show (param);

			// hide comic panels
			foreach (Transform tr in transform) {
				if (tr == null) continue;
				// Any direct child whose name contains "Comics" is treated as a comic and hidden.
				if (tr.name.IndexOf(COMICS_NAME) < 0) continue;
				NGUITools.SetActive(tr.gameObject, false);
			}

			// hide widget continue
			if (widgetContinue != null) {
				NGUITools.SetActive(widgetContinue.gameObject, false);
			}

			// set comics animation index
			comicsIndex = 0;
			if (param != null) {
				if (param.ContainsKey(COMICS_NAME)) {
					comicsIndex = (int)param[COMICS_NAME];
				}
				// Without the "WaitGenerate" key, isGenerateFinished keeps its value from the
				// previous show.
				if (param.ContainsKey("WaitGenerate")) {
					bool waitGenerate = (bool)param["WaitGenerate"];
					if (waitGenerate) {
						isGenerateFinished = false;
					}
					else {
						isGenerateFinished = true;
					}
				}
			}
			else if (debugFirstIndex >= 0) {
				comicsIndex = debugFirstIndex;
				debugFirstIndex = -1;
			}

			fsm.SetState("Init");
		}

		public void OnGenerateFinished (Notify n) {
			isGenerateFinished = true;
		}

		/// <summary>
		/// Drops the finished tweener from the pending list; TweenUpdate moves on when the list is
		/// empty.
		/// </summary>
		public void OnTweenEnd () {
			UITweener tweener = UITweener.current;
			if (tweener == null) return;
			int indexRemove = -1;
			int i = 0;
			foreach (UITweener tween in tweens) {
				if (tween == tweener) {
					indexRemove = i;
					break;
				}
				i ++;
			}
			if (indexRemove >= 0) {
				tweens.RemoveAt(indexRemove);
			}
		}		

		public void StartTweens (GameObject go) {
			tweens.Clear();

			NGUITools.SetActive(go, true);

			// start tweens in objects
			UITweener[] ts = go.GetComponents<UITweener>();
			foreach (UITweener t in ts) {
				t.ResetToBeginning();
				t.Play(true);
				// Added as one-shot so repeated shows do not stack handlers.
				EventDelegate.Add(t.onFinished, OnTweenEnd, true);
				tweens.Add(t);
			}

			// set new state
			fsm.SetState("Tween");
		}

		public void StartNextPanel () {
			bool anyPanel = false;
			foreach (GameObject panel in panels) {
				// Panels are revealed in child order; an inactive one is the next not yet shown.
				if (!panel.activeSelf) {
					StartTweens(panel);
					anyPanel = true;
					break;
				}
			}
			if (!anyPanel) {
				// set new state
				fsm.SetState("Done");
			}
		}

		public void StartComics (int index) {
			panels.Clear();
			tweens.Clear();

			// Pads the index to three digits, for example index 7 gives "Comics007".
			string comicsPath = string.Format("{0}{1,0:D3}", COMICS_NAME, index);
			current = Util.Find(gameObject, comicsPath);
			if (current == null) return;

			// Started before the panel children are collected, so the comic's own tweens run while
			// its panels start hidden.
			StartTweens(current);
			foreach (Transform tr in current.transform) {
				if (tr == null || tr.gameObject == null) continue;
				panels.Add(tr.gameObject);
				NGUITools.SetActive(tr.gameObject, false);
			}
		}

		// FSM

		public void InitEnter () {
		}

		/// <summary>
		/// Runs every frame while in Init; if the comic object is missing the state never changes.
		/// </summary>
		public void InitUpdate () {
			StartComics(comicsIndex);
		}

		public void WaitEnter () {
			delay.Reset();
		}

		public void WaitUpdate () {
			delay.Update(Time.deltaTime);

			// Any touch or key skips the remaining delay.
			if (Input.touchCount > 0 || Input.anyKey || delay.IsReady()) {
				StartNextPanel();
			}
		}

		public void TweenEnter () {
		}

		public void TweenUpdate () {
			if (tweens.Count == 0) {
				fsm.SetState("Wait");
			}
		}

		public void DoneEnter () {
			// show UI diplay widget that player can click to continue after all comics panels are shown
			// do not show on index 0 since it is show after ad
			if (widgetContinue != null && comicsIndex > 0) {
				NGUITools.SetActive(widgetContinue.gameObject, true);
			}
		}

		public void DoneUpdate () {
			// Input is ignored until generation finishes, even after all panels are shown, and
			// once the click is sent (a tap lasts several frames while the panel hides).
			if (!isGenerateFinished || IsHiding()) return;

			// if player click at the screen or press any button, send ui click notify 
			if (Input.touchCount > 0 || Input.anyKey || comicsIndex == 0) {
				// hide UIComics
				Hide();

				// notify other things like RunGenerator to comtinue
				GetNotifyMgr().PostNotify(NotifyType.UIComicsClicked, this);		
			}
		}
	}
}
