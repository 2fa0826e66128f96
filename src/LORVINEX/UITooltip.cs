/*
 * Shows a tooltip with an optional label text. Input hides it only after minDelay seconds have
 * passed since Show.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
public class UITooltip : UIBase
{
	public UILabel		label;
	public float 		minDelay = 0.5f;

	Counter				delay = new Counter(0.5f);

	public UITooltip() { }

	public override void Show (Hashtable param)
	{
		base.Show(param);
		// The limit is reapplied on each Show, so a changed minDelay takes effect on the next
		// Show.
		delay.SetLimit(minDelay);
		delay.Reset();
		if (label != null && param != null && param.ContainsKey("label")) {
			label.text = (string)param["label"];
		}
	}

	void Update()
	{
		delay.Update(Time.deltaTime);
		if (!delay.IsReady()) {
			return;
		}
		// ready, now hide
		if (Input.touchCount > 0 || Input.anyKey) {
			Hide();
		}
	}
}
}
