using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Added by GenerateSectionNew to each placed section: hands it back once the camera is a whole
	/// section width further than DeleteObject's distance past its middle, off screen.
	/// </summary>
	public class DeleteSection : DeleteObject
	{
		void Start()
		{
			BoxCollider2D b2d = GetComponent<BoxCollider2D>();
			if (b2d != null)
			{
				xDistFromCam += b2d.size.x;
			}
		}
	}
}
