/*
 * Makes a pickup coin. On its first frame it announces itself to an ancestor through RegisterCoin.
 * When a Player-tagged trigger touches it, it plays sound and animation, credits its score and
 * notifies listeners. It then tells the ancestor through CollectCoin and returns itself to the
 * pool a second later.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
    public class CoinCollect : ALTBehaviour
    {
        public bool isCollected;
        public bool isRegistered;
        public int score = 10;

        void Start()
        {
            Init();
        }
    
        void Init()
        {
            isCollected = false;
            isRegistered = false;
        }
    
        void Update()
        {
            // Sent on the first Update and only once; the flag stops it repeating every frame, and
            // with no receiving ancestor the message is ignored.
            if (!isRegistered)
            {
                isRegistered = true;
                gameObject.SendMessageUpwards("RegisterCoin", gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    
        void Collect()
        {
            // Guards against scoring twice when several Player colliders touch the coin in the
            // same or later frames.
            if (isCollected)
                return;
    
            if (GetAudioMgr() != null)
            {
                GetAudioMgr().PlayCoinCollect();
            }
    
            Util.SetAnimation(gameObject,"Coin_Get");
    
            UserDataMgr udm = GameMgr.GetUDM();
            if (udm != null)
            {
                udm.AddCoins(score);
            }
            else
            {
                Util.Log("UserDataMgr == null");
            }

            if (GetNotifyMgr() != null)
            {
                GetNotifyMgr().PostNotify(NotifyType.RunCollectCoin,this);
            }
    
            isCollected = true;
    
            gameObject.SendMessageUpwards("CollectCoin", gameObject, SendMessageOptions.DontRequireReceiver);
    
            // The one-second wait leaves time for the Coin_Get animation before the pool or
            // Destroy removes the object.
            StartCoroutine(DestroyFromPoolWait(1));
        }
    
        IEnumerator DestroyFromPoolWait(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (GetPoolMgr() != null)
            {
                GetPoolMgr().Destroy(this.gameObject);
            }
            else
            {
                Destroy(gameObject,0.001f);
            }
        }
    
        void OnTriggerEnter2D (Collider2D col)
        {
            if (col && col.gameObject && col.gameObject.tag == "Player")
            {
                Collect ();
            }
        }
    }
}
