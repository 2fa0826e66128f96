/*
 * Removes an object once the main camera has moved more than xDistFromCam past it to the right. It
 * checks about once per second instead of every frame.
 */
using System.Collections;
using UnityEngine;

namespace LORVINEX
{
    public class DeleteObject : ALTBehaviour
    {
        public float xDistFromCam = 10f;
        private float delay = 1f;
      
        public DeleteObject()
        {
        }
    
        void Update()
        {
            if (Camera.main == null)
                return;
    
            delay -= Time.deltaTime;
            if (delay > 0)
                return;
    
    
            Transform camTran = Camera.main.transform;
            // For example, with the object at x 5 and the default of 10, removal starts once the
            // camera passes x 15.
            if (camTran.position.x > transform.position.x + xDistFromCam)
            {
                StartCoroutine(DestroyFromPoolWait(0.1f));
            }
            
            delay = 1f; //update in 1sec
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
    }
}
