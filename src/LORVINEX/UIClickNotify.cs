/*
 * When clicked, posts a notification of the configured type with this object's name and the object
 * itself, then logs it.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX {
	public class UIClickNotify : ALTBehaviour {
		public NotifyType notifyType;

		public void OnClick() {
			Hashtable bundle = new Hashtable();
			bundle.Add("name", gameObject.name);
			bundle.Add("gameobject", gameObject);

			GetNotifyMgr().PostNotify(notifyType, this, bundle);
			Util.Log("posted notify "+bundle.ToString());
		}
	}
}
