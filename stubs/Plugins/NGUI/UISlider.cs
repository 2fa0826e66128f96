// Stand-in for NGUI's UISlider.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		// Unlike NGUI, no onChange callbacks fire.
		set { mValue = Mathf.Clamp(value, 0f, 1f); }
	}
}
