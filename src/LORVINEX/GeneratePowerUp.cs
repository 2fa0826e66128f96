/*
 * Spawner component that on Start picks one power-up matching its mode, weighted by frequency. It
 * places the pick at its own local position under its parent and adds a DeleteObject component.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	public class GeneratePowerUp : ALTBehaviour
	{
		public Mode mode = Mode.Run;

		private void Start()
		{
			List<InfoPowerUp> spawnables = new List<InfoPowerUp>();
			DataPowerUp data = GameMgr.Instance.GetDataPowerUp();
			if (!data)
				return;

			int totalFreq = 0;
			foreach (InfoPowerUp ipu in data.infos)
			{
				if (!ipu.use)
					continue;

				if (ipu.obj == null)
					continue;

				if (ipu.mode != mode)
					continue;

				spawnables.Add(ipu);

				totalFreq += ipu.frequency;
			}

			if (spawnables.Count > 0)
			{
				// Walks the cumulative weights: with frequencies 2 and 3 the roll falls in 0–4,
				// where 0–1 picks the first and 2–4 picks the second.
				int randIndex = UnityEngine.Random.Range(0, totalFreq);
				int lastKnownFreq = 0;

				foreach (InfoPowerUp ipu in spawnables)
				{
					if (randIndex >= (lastKnownFreq + ipu.frequency))
					{
						lastKnownFreq += ipu.frequency;
						continue;
					}

					GameObject goToSpawn = ipu.obj;

					GameObject spawn = (GameObject)Instantiate(goToSpawn);
					spawn.transform.parent = transform.parent;
					spawn.transform.localPosition = transform.localPosition;
					spawn.SetActive(true);
					spawn.AddComponent<DeleteObject>();
					break;
				}
			}
		}

		private void Update()
		{
		}
	}
}
