// Stand-in for NGUI's UIScrollView.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	Vector3 mStartPos;
	bool mStarted = false;

	void Start()
	{
		mStartPos = transform.localPosition;
		mStarted = true;
	}

	// Puts the scrolled content back where it started.
	public void ResetPosition()
	{
		if (mStarted)
		{
			transform.localPosition = mStartPos;
		}
	}
}
