using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Base of every UI panel (a direct child of "UI Root"). Show activates the panel and plays its
	/// own tweens forward, Hide plays them back and deactivates it. Both post UI notifications
	/// with data "gameobject" and "name".
	/// </summary>
	public class UIBase : ALTBehaviour
	{
		protected bool isShowing;
		protected bool isHiding;
		private bool hasFocus;
		private int transition;

		public virtual void Start()
		{
		}

		public void Show()
		{
			Show(null);
		}

		public virtual void Show(Hashtable param)
		{
			gameObject.SetActive(true);
			isHiding = false;
			isShowing = true;
			PostUINotify(NotifyType.UIShowStart);
			PlayTweens(true);
		}

		public virtual void Hide()
		{
			if (!gameObject.activeSelf || isHiding)
				return;

			isShowing = false;
			isHiding = true;
			PostUINotify(NotifyType.UIHideStart);
			PlayTweens(false);
		}

		public virtual void Toggle()
		{
			if (gameObject.activeSelf && !isHiding)
			{
				Hide();
			}
			else
			{
				Show(null);
			}
		}

		public bool IsHiding()
		{
			return isHiding;
		}

		public void SetFocus(bool focus)
		{
			bool gained = focus && !hasFocus;
			hasFocus = focus;
			if (gained)
			{
				OnGainFocus();
			}
		}

		protected bool CanClickButtons()
		{
			return !isShowing && !isHiding;
		}

		public virtual void OnFinishedShow()
		{
		}

		public virtual void OnFinishedHide()
		{
		}

		protected virtual void OnGainFocus()
		{
		}

		public virtual void OnCancel()
		{
			Hide();
		}

		public virtual void OnCoinsStore()
		{
			if (CanClickButtons() && GetUIMgr() != null)
			{
				GetUIMgr().ShowUI(StringConstants.StringUIStoreCoins);
			}
		}

		public virtual void OnTorrobexBar()
		{
			if (CanClickButtons() && GetUIMgr() != null)
			{
				GetUIMgr().ShowUI("UIStoreChar");
			}
		}

		/// <summary>
		/// Plays the panel's own tweens; the transition ends once the longest one is over (on the
		/// next frame when there is none). A newer transition cancels the pending one.
		/// </summary>
		private void PlayTweens(bool forward)
		{
			transition++;
			float time = 0f;
			UITweener[] tweens = GetComponents<UITweener>();
			foreach (UITweener t in tweens)
			{
				t.Play(forward);
				if (time < t.delay + t.duration)
				{
					time = t.delay + t.duration;
				}
			}
			StartCoroutine(FinishTransitionCR(transition, time));
		}

		// Unscaled time, like the tweens: panels also come and go while the game is paused.
		private IEnumerator FinishTransitionCR(int id, float time)
		{
			do
			{
				yield return null;
				time -= Time.unscaledDeltaTime;
			}
			while (time > 0f);

			if (id == transition)
			{
				FinishTransition();
			}
		}

		private void FinishTransition()
		{
			if (isShowing)
			{
				isShowing = false;
				PostUINotify(NotifyType.UIShowFinished);
				OnFinishedShow();
			}
			else if (isHiding)
			{
				isHiding = false;
				hasFocus = false;
				gameObject.SetActive(false);
				PostUINotify(NotifyType.UIHideFinished);
				OnFinishedHide();
			}
		}

		private void PostUINotify(NotifyType type)
		{
			NotifyMgr nm = GetNotifyMgr();
			if (nm == null)
				return;

			Hashtable data = new Hashtable();
			data.Add("gameobject", gameObject);
			data.Add("name", gameObject.name);
			nm.PostNotify(type, this, data);
		}
	}
}
