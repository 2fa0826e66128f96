/*
 * Acts once when the player's object enters this 2D trigger: it advances the tutorial when
 * tutorialName is blank and otherwise starts the named tutorial. The flag is set only after
 * acting, so contacts by other objects leave the trigger armed.
 */
using UnityEngine;

namespace LORVINEX
{
    public class TutorialTrigger : ALTBehaviour
    {
		[Tooltip("Leave blank to just advance tutorial to next step")]
		public string tutorialName = string.Empty;

		private bool isTriggered = false;

		void Start()
		{
			Init();
		}

		void Init()
		{
			isTriggered = false;
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			if (isTriggered)
			{
				return;
			}

			GameObject player = GameMgr.Instance.GetPlayerGO();

			if (player == null)
			{
				return;
			}

			if (other.gameObject != player)
			{
				return;
			}

			if (GetTutorialMgr() == null)
				return;

			if (string.IsNullOrEmpty(tutorialName))
			{
				GetTutorialMgr().Advance();
			}
			else			
				GetTutorialMgr().StartTutorial(tutorialName);

			isTriggered = true;
		}
    }
}
