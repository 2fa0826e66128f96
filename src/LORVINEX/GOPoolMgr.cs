using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Keeps objects handed back by Destroy inactive until DestroyAllPools removes them.
	/// </summary>
	public class GOPoolMgr
	{
		private List<GameObject> pool = new List<GameObject>();

		public void Destroy(GameObject go)
		{
			if (go == null)
				return;

			go.SetActive(false);
			if (!pool.Contains(go))
			{
				pool.Add(go);
			}
		}

		public void DestroyAllPools()
		{
			foreach (GameObject go in pool)
			{
				if (go != null)
				{
					Object.Destroy(go);
				}
			}
			pool.Clear();
		}
	}
}
