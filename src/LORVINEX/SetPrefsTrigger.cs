/*
 * Writes intValue under prefsName through GameMgr's UDM once, the first time the player's collider
 * enters this 2D trigger.
 */
using UnityEngine;

namespace LORVINEX
{
	public class SetPrefsTrigger : ALTBehaviour 
	{
        public string prefsName = string.Empty;
        public int intValue;
		
		bool	isTriggered;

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
			// some how this function was fired twice ? we only need once
			if ( isTriggered )
				return;
		
			GameObject  playerGo = GameMgr.Instance.GetPlayerGO();
			
			if ( playerGo == null )
				return;

			if ( other.gameObject != playerGo )
				return;
			
            
            GameMgr.GetUDM().SetInt(prefsName, intValue);
            // Set only after the write, so colliders other than the player's never use up the
            // single trigger.
            isTriggered = true;
		}
	}
}
