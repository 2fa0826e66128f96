/*
 * While enabled, listens for current-section changes and, when the new section is this GameObject,
 * posts a RunTutorialText notification carrying this component's text under the "name" key.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	
	public class SectionTutorialText : ALTBehaviour
	{
		public string	text;

		void OnEnable() {
			NotifyMgr nm = GetNotifyMgr();
			if ( nm != null )
			{
				nm.AddListener( NotifyType.CurrentSectionChanged, OnSectionChanged );	
			}
		}

		
		void OnDisable() {
			
			NotifyMgr nm = GetNotifyMgr();
			if ( nm != null )
			{
				nm.RemoveListener( NotifyType.CurrentSectionChanged, OnSectionChanged );	
			}
		}

		public void OnSectionChanged(Notify n)
		{
			if ( n == null )
				return;
			
			if ( n.data == null )
				return;
			
			// Notifications without a "gameobject" entry are ignored; the entry is cast directly
			// to GameObject, so any other value type there throws.
			if ( n.data.Contains ( "gameobject" ) == false )
				return;
				
			GameObject		go;
				
			go			=	(GameObject)n.data[ "gameobject" ];
				
			if ( go == gameObject )
			{
				Hashtable	ht;
				
				ht			=	new Hashtable();
				ht.Add( "name" , text );
				GetNotifyMgr().PostNotify( NotifyType.RunTutorialText, this ,ht );
			}
		}
	}
}
