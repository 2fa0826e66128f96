// Stand-in for NGUI's UIWidget (base of labels, sprites and textures).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected float mAlpha = 1f;

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value; }
	}
}
