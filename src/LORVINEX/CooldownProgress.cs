/*
 * Drives one cooldown button in the HUD from RobotCooldownUpdate notifications. Update lazily
 * caches the fill sprite and the button. Each notification for the matching id and team sets the
 * fill and may swap the icon. It then decides whether the button is clickable and whether the wait
 * object shows, taking the tutorial and the pause screen into account. Tween group 0 pulses while
 * the button is enabled, and tween group 5 plays forward or back when the attacking flag changes.
 */
using UnityEngine;

namespace LORVINEX
{
	public class CooldownProgress : ALTBehaviour
	{
		public GameObject fillSprite;
		public GameObject waitObject;
		public UISprite uiIcon = null;
		/// <summary>
		/// id and team must both match the notification's index and team for the update to apply.
		/// </summary>
		public int id;
		public int team;
		private UISprite uiSprite = null;
		private UIButton uiButton = null;
		/// <summary>
		/// Previous attacking state, so group 5 tweens replay only when it changes.
		/// </summary>
		private bool isAttackingPrev;
		
		// Use this for initialization
		void Start ()
		{
		
		}

        /// <summary>
        /// Subscribed while enabled and removed in OnDisable, so a disabled button gets no updates.
        /// </summary>
        void OnEnable()
        {
            NotifyMgr mgr = GetNotifyMgr();
            if (mgr != null)
            {
                mgr.AddListener(NotifyType.RobotCooldownUpdate, OnCooldownUpdate);
            }
        }

        void OnDisable()
        {
            NotifyMgr mgr = GetNotifyMgr();
            if (mgr != null)
            {
                mgr.RemoveListener(NotifyType.RobotCooldownUpdate, OnCooldownUpdate);
            }
        }

        // Update is called once per frame
        void Update()
        {
        // Cached here rather than in Start; until the first Update runs, OnCooldownUpdate returns
        // early because uiSprite is still null.
        if (fillSprite != null && uiSprite == null)
        {
            uiSprite = fillSprite.GetComponent<UISprite>();
        }
        
        if (uiButton == null)
        {
            uiButton = this.gameObject.GetComponent<UIButton>();
        }
		}
		
        public void OnCooldownUpdate(Notify n)
        {
            if (uiSprite == null)
            {
                return;
            }
            
            if (n == null || n.data == null)
            {
                return;
            }
            
            // index, percent and team are required; when absent, canclick defaults to 1
            // (clickable) and isattacking to false. The casts expect int values, except percent,
            // which must be a float.
            if (!n.data.ContainsKey("index") ||
                !n.data.ContainsKey("percent") ||
                !n.data.ContainsKey("team")
                )
            {
                return;
            }
            
            int canClick = 1;
            bool isAttacking = false;
            int index = (int)n.data["index"];
            float val = (float)n.data["percent"];
            int nTeam = (int)n.data["team"];
            
            if (n.data.ContainsKey("canclick"))
            {
                canClick = (int)n.data["canclick"];
            }
            
            if (n.data.ContainsKey("isattacking"))
            {
                isAttacking = ((int)n.data["isattacking"] == 0)? false : true;
            }

            if (index != id || team != nTeam)
            {
                return;
            }

            if (uiIcon != null && n.data.ContainsKey("icon"))
            {
                string iconName = (string)n.data["icon"];
                if (iconName != uiIcon.spriteName)
                {
                    uiIcon.enabled = true;
                    uiIcon.spriteName = iconName;
                }
            }
            

            uiSprite.fillAmount = val;

            // If the tutorial limits input to a list of widget names separated by spaces, commas
            // or newlines, this button counts as blocked unless its own object name is in that
            // list.
            bool isTutorialActive = false;
            if (GetTutorialMgr() != null)
            {
                string uiName = GetTutorialMgr().GetOnlyActiveUIWidgets();
                if (!string.IsNullOrEmpty(uiName))
                {
                    isTutorialActive = true;
                    string[] delimiters = new string[]{" ",",","\n"};
                    string[] arr = uiName.Split(delimiters,System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in arr)
                    {
                        if (Util.StringCompare(s,name,false) == 0)
                        {
                            isTutorialActive = false;
                            break;
                        }
                    }
                }
            }
            
            bool isPauseActive = false;
            if (GetUIMgr() != null)
            {
                isPauseActive = GetUIMgr().IsUIActive("UIPause");
            }

            // A percent at or below zero means the cooldown has finished; a value of 0.4 leaves
            // the fill at 0.4 and the button disabled.
            bool isReady = (val <= 0);
            bool isLocked = (canClick == 0);
            
            // Priority order: a tutorial block disables the button and shows the wait object.
            // Ready, unlocked and not paused enables it. Ready but locked shows the wait object.
            // Anything else, such as still cooling or paused, disables the button and hides the
            // wait object.
            if (isTutorialActive)
            {
                ToggleButton(false);
                if (waitObject != null)
                {
                    waitObject.SetActive(true);
                }
            }
            else if (isReady && !isLocked && !isPauseActive)
            {
                ToggleButton(true);
                if (waitObject != null)
                {
                    waitObject.SetActive(false);
                }
            }
            else if (isReady && isLocked)
            {
                ToggleButton(false);
                if (waitObject != null)
                {
                    waitObject.SetActive(true);
                }
            }
            else
            {
                ToggleButton(false);
                if (waitObject != null)
                {
                    waitObject.SetActive(false);
                }
            }
            
            if (isAttackingPrev != isAttacking)
            {
                isAttackingPrev = isAttacking;
                UITweener[] tweeners = GetComponents<UITweener>();
                foreach (UITweener tw in tweeners)
                {
                    // Only tweens in group 5 belong to the attacking effect.
                    if (tw.tweenGroup != 5)
                    {
                        continue;
                    }

                    if (isAttacking)
                    {
                        tw.Play(true);
                    }
                    else
                    {
                        tw.Play(false);
                    }
                }
            }

        }

        /// <summary>
        /// Sets the button's enabled state and starts or stops the group 0 tweens to match; does
        /// nothing until Update has cached the button.
        /// </summary>
        public void ToggleButton(bool isActive)
        {
            if (uiButton == null)
                return;
            
            if (uiButton.isEnabled != isActive)
            {
                uiButton.isEnabled = isActive;
            }
            
            UITweener[] tweeners = GetComponents<UITweener>();
            
            foreach (UITweener tw in tweeners)
            {
                if (tw.tweenGroup != 0)
                {
                    continue;
                }
                
                // Tweens already in the requested state are left alone, so repeated calls do not
                // restart a running ping-pong.
                if ((isActive && tw.enabled) ||
                    (!isActive && !tw.enabled)
                    )
                {
                    continue;
                }
                
                if (isActive)
                { 
                    tw.style = UITweener.Style.PingPong;
                    tw.PlayForward();
                }
                else
                {
                    tw.enabled = false;
                }
            }
        }
		
    }
}
