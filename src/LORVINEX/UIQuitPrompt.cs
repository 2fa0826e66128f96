/*
 * Quit confirmation whose yes button ends the application through Application.Quit.
 */
using UnityEngine;

namespace LORVINEX
{
	public class UIQuitPrompt : UIBase 
	{
		public void OnYesBtn()
		{
			Application.Quit();
		}
	}
}
