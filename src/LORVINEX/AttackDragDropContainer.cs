using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// A loadout slot that takes one attack of its color; its "CardSlotIcon" child shows it.
	/// </summary>
	public class AttackDragDropContainer : ALTBehaviour
	{
		public InfoRobotAttack info;
		public RobotAttackColor color;

		/// <summary>
		/// Posts RobotLoadoutAssign with assigned false for the attack it replaces and true for
		/// the new one, so the loadout greys out only the equipped cards.
		/// </summary>
		public void SetAttack(InfoRobotAttack attack)
		{
			InfoRobotAttack old = info;
			info = attack;

			GameObject goIcon = Util.Find(gameObject, "CardSlotIcon");
			UISprite sprite = (goIcon != null) ? goIcon.GetComponent<UISprite>() : null;
			if(sprite != null)
			{
				sprite.spriteName = (attack != null) ? attack.icon : string.Empty;
			}

			PostAssign(old, false);
			PostAssign(attack, true);
		}

		// NGUI: a card dragged onto this slot.
		void OnDrop(GameObject go)
		{
			if(go == null) {return;}
			AttackDragDropItem item = go.GetComponent<AttackDragDropItem>();
			if(item == null || item.info == null) {return;}
			if(item.info.color != color) {return;}

			SetAttack(item.info);
		}

		void PostAssign(InfoRobotAttack attack, bool assigned)
		{
			if(attack == null || GetNotifyMgr() == null) {return;}

			Hashtable data = new Hashtable();
			data.Add("attackinfo", attack);
			data.Add("assigned", assigned);
			GetNotifyMgr().PostNotify(NotifyType.RobotLoadoutAssign, this, data);
		}
	}
}
