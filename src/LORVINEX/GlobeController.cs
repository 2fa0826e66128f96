using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Spins the background globe; settings stop it while they are open.
	/// </summary>
	public class GlobeController : ALTBehaviour
	{
		public Vector3 rotationSpeed = new Vector3(0f, 0f, -5f);	// Degrees per second.

		private bool rotating = true;

		public void EnableRotation(bool enable)
		{
			rotating = enable;
		}

		void Update()
		{
			if (rotating)
			{
				transform.Rotate(rotationSpeed * Time.deltaTime);
			}
		}
	}
}
