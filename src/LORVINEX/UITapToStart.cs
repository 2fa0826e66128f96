/*
 * Posts UITapToStart on every frame while any touch or key is held.
 */
using UnityEngine;

namespace LORVINEX
{
public class UITapToStart : UIBase
{
	public UITapToStart() { }

	void Update()
	{
		if (Input.touchCount > 0 || Input.anyKey) {
			if (GetNotifyMgr() != null) {
				GetNotifyMgr().PostNotify(NotifyType.UITapToStart, this);
			}
		}
	}
}
}
