// Stand-in for NGUI's UIPanel.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] int mDepth = 0;
	[SerializeField] float mAlpha = 1f;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public float alpha
	{
		get { return mAlpha; }
		// NGUI clamps this to 0..1; this stub stores any value.
		set { mAlpha = value; }
	}
}
