/*
 * Game state that shows the splash screen and moves to the "loading" state when the SplashFinished
 * notification arrives. Enter subscribes to the notification, looks up the splash and loading
 * objects under "UI Root", hides loading and shows the splash. Exit unsubscribes and destroys the
 * splash object.
 */
using UnityEngine;
using System;

namespace LORVINEX
{
	public class GSSplash : GameState
	{
		GameObject goSplash;
		GameObject goLoading;

		public GSSplash() : base()
		{
		}

		public override void Enter()
		{
			NotifyMgr nm = GameMgr.Instance.GetNotifyMgr();
			if (nm != null)
			{
				nm.AddListener(NotifyType.SplashFinished, OnSplashFinished);
			}

			GameObject uiroot = GameObject.Find("UI Root");
			if (uiroot != null)
			{
				goSplash = Util.Find(uiroot, "UISplash");
				goLoading = Util.Find(uiroot, "UILoading");
				// Loading stays hidden until the splash ends, when OnSplashFinished swaps the two.
				NGUITools.SetActive(goLoading, false);
			}

			bool showSplash = true;
			if (showSplash)
			{
				NGUITools.SetActive(goSplash, true);
			}
			else
			{
				OnSplashFinished(null);
			}
		}

		public override void Exit()
		{
			NotifyMgr nm = GameMgr.Instance.GetNotifyMgr();
			if (nm != null)
			{
				nm.RemoveListener(NotifyType.SplashFinished, OnSplashFinished);
			}

			if (goSplash != null)
			{
				// Destroyed only after the listener is removed, so a later notification cannot
				// reach a destroyed object.
				UnityEngine.Object.Destroy(goSplash);
			}
		}

		public void OnSplashFinished(Notify n)
		{
			NGUITools.SetActive(goLoading, true);
			NGUITools.SetActive(goSplash, false);
			SwitchToGameState("loading");
		}
	}

} // namespace LORVINEX
