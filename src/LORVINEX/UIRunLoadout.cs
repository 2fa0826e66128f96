/*
 * Lets the player buy run boosts and hands the bought ones to the run. Show clears the previous
 * choices, then enables and labels each button that has a matching boosts.itemSet entry. OnBoost
 * maps the clicked button to that entry by its position, charges for it and disables the button.
 * OnPlay posts RunLoadoutDone with a copy of the chosen list. Show must run before each loadout;
 * otherwise boosts bought last time are still in the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Before a run: the player buys run boosts (each once, for its coins or else its gems), then
	/// plays; RunLoadoutDone carries the bought ones as "infoset".
	/// </summary>
	public class UIRunLoadout : UIBase
	{
		public DataRunBoosts boosts;
		public UIButton[] boostButtons;		// One for each boosts.itemSet entry, in order
		public string notEnoughTitle = "Warning";
		public string notEnoughText = "Not enough coins";
		public string notEnoughGemsText = "Not enough gems";

		private List<DataRunBoosts.Info> chosen = new List<DataRunBoosts.Info>();

		public override void Show(Hashtable param)
		{
			base.Show(param);
			chosen.Clear();
			// Only pairs that exist in both arrays are set up; extra buttons or extra entries are
			// left untouched.
			for (int i = 0; i < boostButtons.Length && i < boosts.itemSet.Count; i++)
			{
				DataRunBoosts.Info info = boosts.itemSet[i];
				boostButtons[i].isEnabled = true;
				UILabel label = boostButtons[i].GetComponentInChildren<UILabel>();
				if (label != null)
				{
					// A boost with costCoins 50 reads "Name 50(c)". Any boost with costCoins of 0
					// shows its gem price, even when that is also 0.
					label.text = info.GetLocName() + " " + (info.costCoins > 0 ? info.costCoins + "(c)" : info.costGems + "(g)");
				}
			}
		}

		public void OnBoost()
		{
			// UIButton.current is the button that sent the click. IndexOf returns -1 when the
			// sender is not in boostButtons, and the guard below rejects that.
			int i = System.Array.IndexOf(boostButtons, UIButton.current);
			if (!CanClickButtons() || i < 0 || i >= boosts.itemSet.Count)
			{
				return;
			}
			DataRunBoosts.Info info = boosts.itemSet[i];
			UserDataMgr udm = GetUserDataMgr();
			// A boost priced in coins is charged only in coins and never falls back to gems. The
			// Use calls deduct nothing when they return false.
			bool paid = info.costCoins > 0 ? udm.UseCoins(info.costCoins) : udm.UseGems(info.costGems);
			if (!paid)
			{
				GetUIMgr().ShowOKDialog(notEnoughTitle, info.costCoins > 0 ? notEnoughText : notEnoughGemsText, null);
				return;
			}
			Util.Log("UIRunLoadout bought " + info.GetLocName());
			chosen.Add(info);
			boostButtons[i].isEnabled = false;
		}

		public void OnPlay()
		{
			if (!CanClickButtons())
			{
				return;
			}
			Hashtable param = new Hashtable();
			// The receiver gets a new list, so clearing chosen on the next Show does not empty it.
			param.Add("infoset", new List<DataRunBoosts.Info>(chosen));
			GetNotifyMgr().PostNotify(NotifyType.RunLoadoutDone, this, param);
		}
	}
}
