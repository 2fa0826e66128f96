/*
 * Shows a daily-reward panel: a row of day widgets marked complete up to the current day, with
 * today's prize in a label, and each widget's tweens played one after another. Once the panel is
 * fully shown, any touch or key does one of two things. In the robot state it posts that the
 * summary was clicked; otherwise it brings up UIRunSummary. Either way this panel then hides. When
 * the hide finishes, today's prize is granted, an analytics event records its coins or gems, and
 * the DailyReward object is told it was given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX {
	public class UIDailyReward : UIBase {
		const string SWRVE_DAILY_REWARD_RES = "DailyReward_v2";

		public UIWidget[] days;
		public UILabel reward;

		PrizeData[] prizes;
		int currDay;
		PrizeData prizeToday;

		/// <summary>
		/// Reloads prizes on every Show; when no DataConstants is found, the earlier array is kept.
		/// </summary>
		void Init () {
			// security to define prizes
			DataConstants dataConstants = GameMgr.Instance.GetDataConstants();
			if (dataConstants != null) {
				prizes = dataConstants.prizes;
			}
		}

		public void Update () {
			// No input is taken while a show or hide transition is running.
			if (isShowing || isHiding) return;
			
			if(Input.touchCount > 0 || Input.anyKey) {
				// iswin, true = win, false = lose
				Hashtable val = new Hashtable();
				val.Add("iswin", false);

				if(GameMgr.Instance.GetGameStateMgr().GetCurrentStateName().Equals("robot"))
				{
					Debug.Log("finished robot");
					GetNotifyMgr().PostNotify(NotifyType.UIRobotSummaryClicked, this);
				}
				else{

					// to make sure UIRun won't active when uirunsummary is on, move old UIRunSummary away from screen
					TorrobexPlatformMgr.Instance.RunSummaryWindow.transform.localPosition = new Vector3(-5000, -500, 0);
					GetUIMgr().ShowUI("UIRunSummary", val);

					TorrobexPlatformMgr.Instance.checkDataSavedBeforeRunSummary();
				}

				// The prize is not granted here but in OnFinishedHide, once the hide completes.
				Hide();

			}
		}

		public override void Show (Hashtable param) {
			base.Show(param);

			Init();

			// get current day to show
			if (param != null) {
				if (param.ContainsKey("days")) {
					// currDay is zero-based and keeps its previous value when param has no "days"
					// entry.
					currDay = (int)param["days"];
				}
			}
			// Clamps to the last prize: with 7 prizes and days=9, currDay becomes 6. The Length
			// check keeps an empty array from producing -1.
			if (prizes.Length > 0 && currDay >= prizes.Length) {
				currDay = prizes.Length - 1;
			}

			// lets show prizes
			int day = 1;
			prizeToday = null;
			// prizeToday stays null when there is no prize for currDay, and OnFinishedHide then
			// grants nothing.
			if (prizes.Length > currDay) {
				prizeToday = prizes[currDay];
				if (reward != null) {
					reward.text = prizeToday.ToString();
				}
			}
			foreach (UIWidget widget in days) {
				// reset all tweens
				UITweener[] tweens = widget.GetComponents<UITweener>();
				foreach ( UITweener tween in tweens ) {
					// Rewound here so ShowDays can replay them from the start.
					tween.ResetToBeginning();
				}

				// get label objects
				GameObject goIncompleteCoins = Util.Find(widget.gameObject, "CoinsIncomplete");
				GameObject goIncompleteDayText = Util.Find(widget.gameObject, "DayIncomplete");
				GameObject goCompleteText = Util.Find(widget.gameObject, "DayComplete");

				//update day's day text
				if(goIncompleteDayText != null)
				{
					UILabel label = goIncompleteDayText.GetComponent<UILabel>();
					if(label != null)
					{
						label.text = "Day " + day;
					}
				}

				// update complete or incomplete state
				bool isComplete = day <= currDay + 1;
				NGUITools.SetActive(Util.Find(widget.gameObject, "Complete"), isComplete);
				NGUITools.SetActive(Util.Find(widget.gameObject, "Incomplete"), !isComplete);

				// complete status
				if(goCompleteText != null)
				{
					UILabel label = goCompleteText.GetComponent<UILabel>();
					if(label != null)
					{
						label.text = "Day " + day;
					}
				}

				// incomplete status
				if(goIncompleteCoins != null && day - 1 < prizes.Length)
				{
					PrizeData prize = prizes[day - 1];
					UILabel label = goIncompleteCoins.GetComponent<UILabel>();
					if(label != null)
					{
						label.text = prize.ToString();
					}
				}
				day ++;
			}

			// show days appear effects
			StartCoroutine(ShowDays());
		}

		public override void OnFinishedHide ()
		{
			base.OnFinishedHide ();

			// The grant happens once per hide, for the prize chosen in Show.
			if (GetUserDataMgr() != null && prizeToday != null) {
				GetUserDataMgr().EarnedPrize(prizeToday);

				GA.Analytics.EventDataBegin();
				GA.Analytics.EventSetName("run.dailyreward");
				if (prizeToday.type == PrizeType.Coins) {
					GA.Analytics.EventAddData("coins",prizeToday.amount.ToString());
				}
				else if (prizeToday.type == PrizeType.Gems) {
					GA.Analytics.EventAddData("gems",prizeToday.amount.ToString());
				}
				GA.Analytics.EventDataEnd();
			}

			// notify daily reward that: uidailyreward is hided
			if (GameMgr.Instance != null) {
				DailyReward dailyReward = GameMgr.Instance.GetDailyReward();
				if (dailyReward != null){
					dailyReward.Given();
				}
			}
		}

		/// <summary>
		/// Waits 0.1s, then plays each tween of each day widget in order, 0.1s apart. With 7
		/// widgets of one tween each, the last tween starts about 0.7s after Show.
		/// </summary>
		IEnumerator ShowDays()
		{
			// dirty but it works
			yield return new WaitForSeconds(0.1f);

			foreach (UIWidget widget in days) {
				UITweener[] tweens = widget.GetComponents<UITweener>();
				foreach ( UITweener tween in tweens ) {
					tween.Play(true);
					yield return new WaitForSeconds(0.1f);
				}
			}
		}
	}
}
