// Stand-in for NGUI's UITweener (base of the tweens).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public static UITweener current;

	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	bool mForward = true;
	float mWait = 0f;
	float mFactor = 0f;

	// Waits out the delay, then moves the factor by delta / duration; a Once tween that reaches
	// its end disables itself and runs onFinished with current set.
	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mWait = delay;
		}
		if (mWait > 0f)
		{
			mWait -= delta;
			if (mWait > 0f)
			{
				return;
			}
			delta = -mWait;
		}

		float amount = (duration > 0f) ? delta / duration : 1000f * delta;
		mFactor += mForward ? amount : -amount;

		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= (float)Math.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - (float)Math.Floor(mFactor));
				mForward = !mForward;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= (float)Math.Floor(mFactor);
				mForward = !mForward;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp(mFactor, 0f, 1f);
			OnUpdate(mFactor, true);
			enabled = false;
			if (current == null)
			{
				current = this;
				List<EventDelegate> list = onFinished;
				onFinished = new List<EventDelegate>();
				EventDelegate.Execute(list);
				foreach (EventDelegate ed in list)
				{
					if (ed != null && !onFinished.Contains(ed))
					{
						onFinished.Add(ed);
					}
				}
				current = null;
			}
		}
		else
		{
			OnUpdate(mFactor, false);
		}
	}

	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
		Update();
	}

	public void PlayForward()
	{
		Play(true);
	}

	// Back to the start of the current direction; the delay is waited again.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mForward ? 0f : 1f;
		OnUpdate(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
