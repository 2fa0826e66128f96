/*
 * Shows the win or lose result. It reads the bool "iswin" from the parameters and activates
 * WinGroup or LoseGroup. It then sets the matching clip as background music.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
public class UIWinLose : UIBase
{
	public AudioClip		clipWin;
	public AudioClip		clipLose;
	
	/// <summary>
	/// Kept after Show so subclasses can read the result.
	/// </summary>
	protected bool isWin;
	protected bool hasLevelledUp;

	public UIWinLose() { }

	public override void Show (Hashtable param)
	{
		// Without "iswin", and later without a game state manager, base.Show is never called, so
		// the base show behaviour does not run.
		if (param == null || !param.ContainsKey("iswin")) {
			return;
		}
		isWin = (bool)param["iswin"];
		GameObject winGroup = Util.Find(gameObject, "WinGroup");
		GameObject loseGroup = Util.Find(gameObject, "LoseGroup");
		// Both groups must be found; if either is missing, neither group is toggled.
		if (winGroup != null && loseGroup != null) {
			NGUITools.SetActive(winGroup, isWin);
			NGUITools.SetActive(loseGroup, !isWin);
		}
		AudioMgr aud = GetAudioMgr();
		if (aud != null) {
			aud.SetBGMusic(isWin ? clipWin : clipLose, false);
		}
		GameStateMgr gsm = GameMgr.Instance.GetGameStateMgr();
		if (gsm == null) {
			return;
		}

		base.Show(param);			//put last so base can do its behaviour
	}
}
}
