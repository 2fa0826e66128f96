/*
 * Relays the three 2D collision callbacks from this object's colliders to the assigned parent
 * object by method name, so handlers there, such as those in Enemy, also receive contacts on child
 * colliders.
 */
using UnityEngine;

namespace LORVINEX
{
    public class ChildCollision2D : ALTBehaviour
    {
        /// <summary>
        /// Left null, every callback does nothing; a parent with no matching method is also
        /// ignored.
        /// </summary>
        public GameObject parent;

        void OnCollisionEnter2D(Collision2D col)
        {
            if (parent != null)
            {
                parent.SendMessage("OnCollisionEnter2D",col,SendMessageOptions.DontRequireReceiver);
            }
        }

        void OnCollisionStay2D(Collision2D col)
        {
            if (parent != null)
            {
                parent.SendMessage("OnCollisionStay2D",col,SendMessageOptions.DontRequireReceiver);
            }
        }
        void OnCollisionExit2D(Collision2D col)
        {
            if (parent != null)
            {
                parent.SendMessage("OnCollisionExit2D",col,SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
