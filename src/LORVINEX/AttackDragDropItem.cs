using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// An owned attack card in the loadout list. A tap posts RobotLoadoutClick; dragged onto an
	/// AttackDragDropContainer (NGUI OnDrop) it is equipped there.
	/// </summary>
	public class AttackDragDropItem : ALTBehaviour
	{
		public InfoRobotAttack info;

		// Named after its attack, so that the cards of the list can be told apart.
		void Start()
		{
			if(info != null)
			{
				gameObject.name = info.name;
			}
		}

		/// <summary>
		/// false greys the card out (its UIButton disabled) while it is equipped in a slot.
		/// </summary>
		public void Toggle(bool on)
		{
			UIButton button = GetComponent<UIButton>();
			if(button != null)
			{
				button.isEnabled = on;
			}
		}

		void OnClick()
		{
			NotifyMgr nm = GetNotifyMgr();
			if(nm == null || info == null) {return;}

			Hashtable data = new Hashtable();
			data.Add("attackinfo", info);
			data.Add("gameobject", gameObject);
			nm.PostNotify(NotifyType.RobotLoadoutClick, this, data);
		}
	}
}
