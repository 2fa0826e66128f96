/*
 * Shows the level-up popup. Show applies the level-up through the user data manager, then picks
 * the key or no-key group and fills in its coin reward and any notification text for the new
 * level. Update closes the popup on any touch or key press. After hiding, control moves to a
 * pending daily reward, the robot summary notification or the run summary window, and in the robot
 * state, subscribed or promo users get their data synced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
    [Serializable]
    public class DataLevelNotification
    {
        public string text;
        public int level;
    }

    public class UILevelUp : UIBase
    {
        public GameObject groupKey;
        public GameObject groupNoKey;
        public UILabel lblNotif;
        public List<DataLevelNotification> levelNotifications = new List<DataLevelNotification>();
        /// <summary>
        /// Runs on unscaled time, so the popup can still be dismissed while the time scale is zero;
        /// Show resets it.
        /// </summary>
        private Counter delay = new Counter(2f);

        public UILevelUp() : base()
        {
        }

        void Update()
        {
            delay.Update(Time.unscaledDeltaTime);
            // Early input is blocked only during a transition: 1 s after Show, while isShowing, a
            // tap is ignored; after 2 s, any tap or key hides the popup.
            if (!delay.IsReady())
            {
                if (isShowing) return;
                if (isHiding) return;
            }

            if (Input.touchCount > 0 || Input.anyKey)
            {
                Hide();
            }
        }

        public override void Show(Hashtable param)
        {
            DataRobotFight[] fights = GSRobot.GetFights();
            delay.Reset();
            UserDataMgr userDataMgr = GetUserDataMgr();
            if (userDataMgr != null)
            {
                // A missing state manager or state returns before base.Show, so the popup is not
                // shown in that case.
                if (GetGameStateMgr() == null) { return; }
                GameState gameState = GetGameStateMgr().GetCurrentState();
                if (gameState == null) { return; }
                // The level is raised before PlayerLevel is read, so playerLevel below is already
                // the new level.
                userDataMgr.LevelUp(gameState.GetTimeSinceLevelUp());
                int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);

                bool haveKey = true;

                //If the level id matches a robotfight level we have a new key
                foreach (DataRobotFight drf in fights)
                {
                    // A fight at playerLevel 5 and a new level of 6 switch to the no-key group;
                    // any other level keeps the key group.
                    if (drf.playerLevel + 1 == playerLevel)
                    {
                        haveKey = false;
                        break;
                    }
                }

                NGUITools.SetActive(groupKey, false);
                NGUITools.SetActive(groupNoKey, false);

                GameObject goGroup = groupKey;
                if (!haveKey)
                {
                    goGroup = groupNoKey;
                }

                if (goGroup != null)
                {
                    NGUITools.SetActive(goGroup, true);

                    //Set the amount of coins here
                    GameObject goCoins = Util.Find(goGroup, "CoinsAmount");
                    if (goCoins != null)
                    {
                        UILabel lblCoins = goCoins.GetComponent<UILabel>();
                        if (lblCoins != null)
                        {
                            lblCoins.text = userDataMgr.GetLevelUpCoins(playerLevel).ToString() + "(c)";
                        }
                    }
                }

                if (lblNotif != null)
                {
                    // Empty when no notification entry matches the new level.
                    lblNotif.text = GetLevelNotification(playerLevel);
                }
            }

            //Finally call base show
            base.Show(param);
        }

        /// <summary>
        /// A pending daily reward takes precedence over the run summary. No summary is shown in the
        /// robot state: the fight goes on to the world map.
        /// </summary>
        public override void OnFinishedHide()
        {
            base.OnFinishedHide();
            //Tell the GameMgr to proceed forward
            if (GameMgr.Instance != null)
            {
                DailyReward dreward = GameMgr.Instance.GetDailyReward();
                if (dreward.Exists())
                {
                    dreward.Show();
                }
                else
                {
                    //Show our summary
                    Hashtable ht = new Hashtable();
                    ht.Add("iswin", false);
                    if (GameMgr.Instance.GetGameStateMgr().GetCurrentStateName().Equals("robot"))
                    {
                        Debug.Log("finished robot");
                        GetNotifyMgr().PostNotify(NotifyType.UIRobotSummaryClicked, this);
                    }
                    else
                    {
                        // The platform's run summary window is moved to a fixed local position
                        // before UIRunSummary is shown and the saved-data check runs.
                        TorrobexPlatformMgr.Instance.RunSummaryWindow.transform.localPosition = new Vector3(-5000f, -500f, 0);
                        GetUIMgr().ShowUI("UIRunSummary", ht);
                        TorrobexPlatformMgr.Instance.checkDataSavedBeforeRunSummary();
                    }
                }
            }
            // Checked independently of the branch above, so the sync also runs when a daily reward
            // was shown instead of a summary.
            if (GameMgr.Instance != null && GameMgr.Instance.GetGameStateMgr().GetCurrentStateName().Equals("robot"))
            {
                if (PlayerPrefs.GetString("LanteviaSubscribedState") == "subscribed" || TorrobexPlatformMgr.Instance.hasValidPromo())
                {
                    TorrobexPlatformMgr.Instance.SyncPlayerData();
                }
            }
        }

        public string GetLevelNotification(int level)
        {
            foreach (DataLevelNotification drn in levelNotifications)
            {
                // The first entry with a matching level wins; its text is passed through
                // localization.
                if (drn.level == level)
                {
                    return Util.GetLoc(drn.text);
                }
            }
            return string.Empty;
        }
    }
}
