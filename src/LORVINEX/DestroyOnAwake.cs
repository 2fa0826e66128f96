using UnityEngine;

namespace LORVINEX
{
    /// <summary>
    /// Removes its object on the first frame.
    /// </summary>
    public class DestroyOnAwake : ALTBehaviour
    {
		// Use this for initialization
		void Start ()
		{
			Destroy(this.gameObject);
		}
		
    }
}
