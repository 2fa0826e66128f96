using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// A tutorial's holder (its TutorialStep children): registers itself with the TutorialMgr when
	/// it comes into the scene, so StartTutorial finds it by name.
	/// </summary>
	public class TutorialHolder : ALTBehaviour
	{
		void Awake()
		{
			if (GetTutorialMgr() != null)
			{
				GetTutorialMgr().RegisterTutorialHolder(gameObject);
			}
		}
	}
}
