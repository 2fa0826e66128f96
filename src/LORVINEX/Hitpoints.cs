using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// A fighter's hit points, kept within 0..hpMax. Starts full; Init refills it (GSRobot's
	/// "Init" broadcast reaches it on every fight start and retry).
	/// </summary>
	public class Hitpoints : ALTBehaviour
	{
		public int hpMax = 100;
		private int hp;

		void Awake()
		{
			Init();
		}

		public void Init()
		{
			hp = hpMax;
		}

		public int GetHP()
		{
			return hp;
		}

		/// <summary>
		/// Fraction of hpMax left, 0..1.
		/// </summary>
		public float GetHPPercent()
		{
			if(hpMax <= 0) {return 0.0f;}
			return (float)hp / hpMax;
		}

		public void AddHP(int amount)
		{
			AddHP(amount, false);
		}

		/// <summary>
		/// Negative amounts are damage. showText also posts the change as HUDTextMsg
		/// {gameobject, damage}.
		/// </summary>
		public void AddHP(int amount, bool showText)
		{
			hp += amount;
			if(hp < 0) {hp = 0;}
			if(hp > hpMax) {hp = hpMax;}

			if(showText && amount != 0 && GetNotifyMgr() != null)
			{
				Hashtable data = new Hashtable();
				data.Add("gameobject", gameObject);
				data.Add("damage", amount);
				GetNotifyMgr().PostNotify(NotifyType.HUDTextMsg, this, data);
			}
		}
	}
}
