/*
 * Hides its object on Awake. If something reactivates it, it hides it again on the next Update
 * unless the EnableDebugDisplay user setting is true.
 */
using UnityEngine;

namespace LORVINEX
{
    public class DisableOnGold : ALTBehaviour
    {
        void Awake()
        {
            if (this.gameObject != null)
            { 
                this.gameObject.SetActive(false);
            }
        }

        void Update()
        {
            if (this.gameObject == null)
            {
                return;
            }
            
            if (!this.gameObject.activeSelf)
            {
                return;
            }

            // The default of false keeps the object hidden when the setting is unset.
            if (!GameMgr.GetUDM().GetBool("EnableDebugDisplay", false))
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
