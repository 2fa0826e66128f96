/*
 * Spawner component that, once on Start, picks one enemy at random from the enemy data and places
 * it at its own local position under its parent. A candidate must be enabled, have a prefab, be
 * unlocked at the stored player level, meet its minimum distance, suit the current run theme, and
 * be of a type, ground or air, that this spawner allows. Every remaining candidate has an equal
 * chance. The spawned object gets a DeleteObject component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	public class GenerateEnemy : ALTBehaviour
	{
		public bool spawnAir = false;
		public bool spawnLand = true;

		private void Start()
		{
			List<InfoEnemy> spawnables = new List<InfoEnemy>();

			DataEnemy data = GameMgr.Instance.GetDataEnemy();
			if (data == null)
				return;

			// Stays -1 when there is no player or RunnerController, which turns off the distance
			// check below.
			int travelledDistance = -1;

			int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);

			GameObject player = GameMgr.Instance.GetPlayerGO();
			if (player != null)
			{
				RunnerController rc = player.GetComponent<RunnerController>();
				if (rc != null)
				{
					travelledDistance = rc.GetTotalTravelDistance();
					int generateAtX = (int)transform.position.x;
					// The sum reduces to the spawner's own x: travelled 120 and x 150 give 120 +
					// (150 − 120) = 150.
					travelledDistance += generateAtX - travelledDistance;
				}
			}

			foreach (InfoEnemy ie in data.infos)
			{
				if (!ie.use)
					continue;

				if (ie.obj == null)
					continue;

				// Enemies unlocked at a later level than the stored player level are left out.
				if (ie.playerLevel > playerLevel)
				{
					Util.Log("Skipping enemy " + ie.obj.name + " because player has not reached this level yet");
					continue;
				}

				if (travelledDistance > -1)
				{
					if (ie.minDistance > travelledDistance)
					{
						Util.Log("Skipping enemy " + ie.obj.name + " because minDistance=" + ie.minDistance + " < travelledDistance=" + travelledDistance);
						continue;
					}
				}

				if (!DataSection.ValidWithTheme(GetThemeName(), ie.themes))
				{
					Util.Log("Enemy not valid with current theme " + ie.obj.name);
					continue;
				}

				if (ie.type == InfoEnemy.Type.Ground && spawnLand)
				{
					spawnables.Add(ie);
				}

				if (ie.type == InfoEnemy.Type.Air && spawnAir)
				{
					spawnables.Add(ie);
				}
			}

			if (spawnables.Count > 0)
			{
				// The upper bound is exclusive, so every index from 0 to Count − 1 is possible.
				int randIndex = UnityEngine.Random.Range(0, spawnables.Count);
				GameObject goToSpawn = spawnables[randIndex].obj;

				GameObject spawn = (GameObject)Instantiate(goToSpawn);
				spawn.transform.parent = transform.parent;
				spawn.transform.localPosition = transform.localPosition;
				spawn.SetActive(true);
				spawn.AddComponent<DeleteObject>();
				Util.Log("Instantiate " + goToSpawn.name);
			}
		}

		private void Update()
		{
		}

		/// <summary>
		/// Returns an empty string when there is no state manager or no current state; otherwise
		/// returns the run state's theme.
		/// </summary>
		private string GetThemeName()
		{
			if (GetGameStateMgr() == null)
				return string.Empty;

			GameStateMgr gsm = GetGameStateMgr();

			GSRun ss = (GSRun)gsm.GetCurrentState();
			if (ss == null)
				return string.Empty;

			return ss.GetThemeName();
		}
	}
}
