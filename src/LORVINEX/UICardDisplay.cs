using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The big card of the selected attack in the loadout: name, icon, cooldown, damage and heal
	/// (sums of its steps) and the counter text for interrupting attacks. Unset widgets are skipped.
	/// </summary>
	[System.Serializable]
	public class UICardDisplay
	{
		public UILabel labelName;
		public UISprite spriteIcon;
		public UILabel labelCooldown;
		public UILabel labelDamage;
		public UILabel labelHeal;
		public UILabel labelInterrupt;

		public void Fill(InfoRobotAttack attack)
		{
			if(attack == null) {return;}

			int damage = 0;
			int heal = 0;
			if(attack.attackSteps != null)
			{
				foreach(AttackStep step in attack.attackSteps)
				{
					damage += step.damage;
					heal += step.heal;
				}
			}

			SetText(labelName, Util.GetLoc(attack.nameLocalized));
			if(spriteIcon != null)
			{
				spriteIcon.spriteName = attack.icon;
			}
			SetText(labelCooldown, Util.GetLocReplace(StringConstants.LocRobotCooldown, attack.cooldown.ToString()));
			SetText(labelDamage, damage > 0 ? Util.GetLocReplace(StringConstants.LocRobotDamage, damage.ToString()) : string.Empty);
			SetText(labelHeal, heal > 0 ? Util.GetLocReplace(StringConstants.LocRobotHeal, heal.ToString()) : string.Empty);
			SetText(labelInterrupt, attack.interrupt ? Util.GetLoc(StringConstants.LocRobotInterrupt) : string.Empty);
		}

		void SetText(UILabel label, string text)
		{
			if(label != null)
			{
				label.text = text;
			}
		}
	}
}
