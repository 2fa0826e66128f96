using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// The children of this object are the spots where attacks on its fighter land. GetTargets
	/// picks some of them at random, ShowTargets also shows only those (0 hides all).
	/// </summary>
	public class TargetCircleSet : ALTBehaviour
	{
		private List<GameObject> targets = new List<GameObject>();

		public void GetTargets(int count)
		{
			targets.Clear();
			List<GameObject> all = new List<GameObject>();
			foreach(Transform t in transform)
			{
				all.Add(t.gameObject);
			}
			for(int i = 0; i < count && all.Count > 0; ++i)
			{
				int pos = Random.Range(0, all.Count);
				targets.Add(all[pos]);
				all.RemoveAt(pos);
			}
		}

		public void ShowTargets(int count)
		{
			GetTargets(count);
			foreach(Transform t in transform)
			{
				t.gameObject.SetActive(targets.Contains(t.gameObject));
			}
		}

		/// <summary>
		/// One of the spots picked last, or null when none is picked.
		/// </summary>
		public GameObject GetRandomTarget()
		{
			if(targets.Count == 0) {return null;}
			return targets[Random.Range(0, targets.Count)];
		}
	}
}
