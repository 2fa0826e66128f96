/*
 * Plays a sequence of splash screens, then posts SplashFinished. Start turns on every screen and
 * disables every tween, and then starts SplashCR. SplashCR walks the screens in order. For each
 * screen it plays the sound and the intro tweens (group 0) and waits for them to finish. It then
 * hides the previous screen and holds for `interval` seconds. Finally it plays the exit tweens
 * (group 1) and waits for those. When firstScreenNoWait is set, the first screen skips straight to
 * its exit tweens.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
public class UISplash : UIBase
{
	public bool				firstScreenNoWait;
	public UIWidget[]		screens;
	public float			interval = 1f;

	public UISplash() { }
	
	public override void Start() {
		base.Start();
		// Passing true includes tweens on inactive children, so no tween runs before PlayTweens
		// enables it.
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		foreach (UITweener t in tweens) {
			t.enabled = false;
		}

		foreach (UIWidget w in screens) {
			NGUITools.SetActive(w.gameObject, true);
		}

		StartCoroutine(SplashCR());
	}

	IEnumerator SplashCR()
	{
		UIWidget prev = null;
		int index = 0;
		foreach (UIWidget screen in screens) {
			float tweenTime = 0f;
			// Same as index > 0 || !firstScreenNoWait: every screen after the first always gets
			// its intro.
			if (index > 0 || (!firstScreenNoWait && index == 0)) {
				if (screen.audio != null && GetAudioMgr() != null && GetAudioMgr().IsSfxEnabled()) {
					screen.audio.Play();
				}
				// Play intro tweens
				tweenTime = PlayTweens(screen, true);
				yield return new WaitForSeconds(tweenTime);

				// The previous screen is hidden only after the new screen's intro has finished.
				if (prev != null) {
					NGUITools.SetActive(prev.gameObject, false);
				}
				yield return new WaitForSeconds(interval);
			}
			// Play exit tweens
			tweenTime = PlayTweens(screen, false);
			yield return new WaitForSeconds(tweenTime);

			prev = screen;
			index++;
		}
		// Done
		GetNotifyMgr().PostNotify(NotifyType.SplashFinished, this);
	}

	// Returns total time of tween's duration + delays
	float PlayTweens(UIWidget screen, bool intro) 
	{
		float totalTime = 0f;
		UITweener[] tweens = screen.GetComponentsInChildren<UITweener>(true);
		foreach (UITweener t in tweens) {
			if (intro && t.tweenGroup != 0) {
				continue;
			}
			if (!intro && t.tweenGroup != 1) {
				continue;
			}
			// The wait is the longest duration plus delay, not the sum. For example, tweens of
			// 1+0.5 and 0.8+1 give a wait of 1.8 seconds.
			float tt = t.duration + t.delay;
			if (totalTime < tt) {
				totalTime = tt;
			}
			t.enabled = true;
			t.PlayForward();
		}
		return totalTime;
	}
}
}
