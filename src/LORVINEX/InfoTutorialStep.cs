using UnityEngine;
using System;

namespace LORVINEX
{
	/// <summary>
	/// Definition of one tutorial step (TutorialStep.info); passed to UITutorial as param "tutorial".
	/// Strings start empty, as Unity serializes them.
	/// </summary>
	[Serializable]
	public class InfoTutorialStep
	{
		public string uiName = string.Empty;				// Panel shown during the step.
		public string uiGroup = string.Empty;				// Child group of UITutorial to activate.
		public string uiLabel1 = string.Empty;				// Localization terms of the labels.
		public string uiLabel2 = string.Empty;
		public string onlyActiveUIWidgets = string.Empty;	// The only widget that stays clickable.
		public bool pauseGame;
		public string prefsDoneFlag = string.Empty;		// Saved int; non-zero skips the step.
		public NotifyType sendNotifTypeOnDone = NotifyType.Null;
		public NotifyType waitForNotify = NotifyType.Null;
		public string waitForButtonActive = string.Empty;	// Name of a UIButton; enabled ends the step.
		public float waitForSeconds;
		public bool waitForTap;
		public AudioClip sfxEnter;
		public AudioClip sfxEnd;
	}
}
