using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	public class DataRobotMode : ALTBehaviour
	{
		Dictionary<string, InfoRobotAttack> attackSet = new Dictionary<string, InfoRobotAttack>();
		Dictionary<string, InfoEffectOverTime> eotSet = new Dictionary<string, InfoEffectOverTime>();

		/// <summary>
		/// Children without attack or effect data are skipped; the sets are cleared first so a new
		/// run starts empty.
		/// </summary>
		void Start()
		{
			Util.LogDebug("DataRobotMode:Start");

			//reset for new Run
			attackSet.Clear();
			eotSet.Clear();

			//grab attacks and store them for use later
			//if they dont get a info object or name then they wont be added
			foreach (Transform t in transform)
			{
				//get each child component for attack data
				DataRobotAttack data = t.GetComponent<DataRobotAttack>();

				//make sure each attack is unique
				if (data != null && data.info != null)
				{
					// A duplicate attack name keeps the later child's data and logs it rather than
					// failing.
					if (attackSet.ContainsKey(data.info.name))
					{
						attackSet[data.info.name] = data.info;
						Util.Log("attack set already has this key " + data.info.name);
					}
					else
					{
						attackSet.Add(data.info.name, data.info);
					}
				}

				//add effect over times to overall attacks list
				DataEffectOverTime data2 = t.GetComponent<DataEffectOverTime>();

				// Unlike attacks, a duplicate effect name throws here because Add rejects existing
				// keys.
				if (data2 != null && data2.info != null)
					eotSet.Add(data2.info.name, data2.info);
			}
		}

		#region Get Data
		public InfoRobotAttack GetAttack(string name)
		{
			if (attackSet.ContainsKey(name))
				return attackSet[name];

			return null;
		}

		/// <summary>
		/// Returns a new array on each call, ordered as the dictionary yields its values.
		/// </summary>
		public InfoRobotAttack[] GetAttackA()
		{
			if (attackSet != null)
			{
				InfoRobotAttack[] a = new InfoRobotAttack[attackSet.Count];

				attackSet.Values.CopyTo(a, 0);

				return a;
			}

			return null;
		}

		public InfoEffectOverTime GetEOT(string name)
		{
			if (eotSet.ContainsKey(name))
				return eotSet[name];

			return null;
		}
		#endregion
	}
}
