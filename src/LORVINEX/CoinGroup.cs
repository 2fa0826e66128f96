/*
 * Tracks the coins beneath this object that report in, and awards a completion bonus when the last
 * registered one is collected. Coins arrive through RegisterCoin and leave through CollectCoin,
 * both sent upwards by CoinCollect. Only objects whose name contains Coin are counted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace LORVINEX
{
    public class CoinGroup : ALTBehaviour
    {
        public AudioClip clipGotAll;
        private List<GameObject> coins = new List<GameObject>();
        /// <summary>
        /// Stays false until a coin registers, so a collect message that arrives before any
        /// registration cannot trigger the bonus on an empty list.
        /// </summary>
        private bool haveCoins = false;
    
        void Start()
        {
            if (audio == null)
            {
                gameObject.AddComponent<AudioSource>();
            }
        }
    
        void Update()
        {
    
        }
    
        void RegisterCoin(GameObject coin)
        {
            if (!coin)
                return;
    
            if (coin.name.IndexOf("Coin") == -1)
                return;
    
            coins.Add(coin);
    
            haveCoins = true;
        }
    
        void CollectCoin(GameObject coin)
        {
            if (!haveCoins)
                return;
    
            if (!coin)
                return;
    
            if (coin.name.IndexOf("Coin") == -1)
                return;
    
            coins.Remove(coin);
    
    
            // With three registered coins, the third collection leaves the count at zero and pays
            // dc.coinGroupCompleteBonus; the perfect-group counter is only incremented when a
            // NotifyMgr exists.
            if (coins.Count <= 0)
            {
                DataConstants dc = GameMgr.Instance.GetDataConstants();
                if (!dc)
                    return;
    
                int completeBonus = dc.coinGroupCompleteBonus;
    
                if (GetNotifyMgr() != null)
                {
                    Hashtable data = new Hashtable();
                    data.Add("message", Util.GetLoc("UIRun/Perfect"));
                    GetNotifyMgr().PostNotify(NotifyType.HUDTextMsg,this,data);
                    UserDataMgr.AddToPrefsInt("CurrentPerfectGroup",1);
                }
                
                UserDataMgr udm = GameMgr.GetUDM();
                if (udm != null)
                {
                    udm.AddCoins(completeBonus);
                }
    
                if (GetAudioMgr() != null)
                {
                    GetAudioMgr().PlaySFX(clipGotAll);
                }
            }
        }
    }
}
