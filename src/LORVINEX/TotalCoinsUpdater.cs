/*
 * Writes the saved TotalCoins count plus "(c)" into this object's UILabel, rereading it every half
 * second; without a label it does nothing.
 */
using UnityEngine;

namespace LORVINEX {
	public class TotalCoinsUpdater : ALTBehaviour {
		UILabel label;
		float interval;

		void Start () {
			label = gameObject.GetComponent<UILabel>();
		}

		void Update () {
			if (!label) return;

			interval -= Time.deltaTime;
			if (interval > 0) return;
			interval += 0.5f;

			int totalCoins = GameMgr.GetUDM().GetInt("TotalCoins",0);
			label.text = totalCoins + "(c)";
		}
	}
}
