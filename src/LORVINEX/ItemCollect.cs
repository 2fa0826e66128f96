using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// A run item (ItemVehicle, ItemMysteryBox, ItemVMMysteryBox): taken by the player, it posts
	/// RunCollectItem with its name, which GSRun acts on, and is removed.
	/// </summary>
	public class ItemCollect : ALTBehaviour
	{
		private bool isCollected;

		void OnTriggerEnter2D(Collider2D col)
		{
			if (isCollected || !col || col.gameObject.tag != "Player")
				return;

			isCollected = true;
			Hashtable data = new Hashtable();
			data.Add("name", name.Replace("(Clone)", string.Empty));
			GetNotifyMgr().PostNotify(NotifyType.RunCollectItem, this, data);
			Destroy(gameObject);
		}
	}
}
