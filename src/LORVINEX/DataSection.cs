using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// A run section: where and how often GenerateSectionNew may place it, and its difficulty.
	/// Difficulty comes from the direct children: enemies (Enemy or GenerateEnemy), and children
	/// named "Pit", "Wall" or "Hazard", each weighted by DataConstants for the section's plane.
	/// Active children are always there (GetDiffMin); inactive ones are optional and switched on
	/// by ActivateCoroutine to reach a difficulty in the requested range (up to GetDiffMax).
	/// </summary>
	public class DataSection : ALTBehaviour
	{
		public RunnerPlane plane = RunnerPlane.Ground;

		// Empty means every theme
		public string[] themes;
		public int playerLevel = 0;
		public int frequency = 1;
		public bool alwaysUsed = false;

		// Distance past the end of its last placement before the section may be placed again
		public float reuseDistance = 0.0f;

		private bool used = false;
		private float lastUsedEnd = 0.0f;
		private float diffMin = 0.0f;
		private float diffMax = 0.0f;
		private float roomDifficulty = 0.0f;

		public static bool ValidWithTheme(string theme, string[] themes)
		{
			if (themes == null || themes.Length == 0)
			{
				return true;
			}
			foreach (string t in themes)
			{
				if (Util.StringCompare(t, theme, false) == 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool ValidWithTheme(string theme)
		{
			return ValidWithTheme(theme, themes);
		}

		#region Placement
		public void InitUsed()
		{
			used = false;
			lastUsedEnd = 0.0f;
		}

		public void AddLastUsedDistance(float distance)
		{
			lastUsedEnd += distance;
		}

		// A position behind the end of the last placement is a restarted generator's (after a plane
		// switch): that placement went with the restart.
		public bool CanUse(float posX)
		{
			return !used || posX < lastUsedEnd || (posX - lastUsedEnd) >= reuseDistance;
		}

		// posX is the section's left edge; its width is the BoxCollider2D's, as GenerateSectionNew places it
		public void SetUsed(float posX)
		{
			used = true;
			lastUsedEnd = posX;
			BoxCollider2D b2d = GetComponent<BoxCollider2D>();
			if (b2d != null)
			{
				lastUsedEnd += b2d.size.x;
			}
		}
		#endregion

		#region Difficulty
		public void ComputeMinMax()
		{
			diffMin = 0.0f;
			diffMax = 0.0f;
			foreach (Transform t in transform)
			{
				float d = GetDifficulty(t.gameObject);
				if (t.gameObject.activeSelf)
				{
					diffMin += d;
				}
				diffMax += d;
			}
		}

		public float GetDiffMin()
		{
			return diffMin;
		}

		public float GetDiffMax()
		{
			return diffMax;
		}

		public float GetRoomDifficulty()
		{
			return roomDifficulty;
		}

		/// <summary>
		/// Picks a difficulty in [min, max] (kept within what the section can reach) and switches on
		/// optional children, in random order, while they fit under it. One child per frame.
		/// </summary>
		public IEnumerator ActivateCoroutine(float min, float max)
		{
			ComputeMinMax();
			roomDifficulty = diffMin;

			float lo = min > diffMin ? min : diffMin;
			float hi = max < diffMax ? max : diffMax;
			if (hi < lo)
			{
				hi = lo;
			}
			float target = Random.Range(lo, hi);

			List<GameObject> optional = new List<GameObject>();
			foreach (Transform t in transform)
			{
				if (!t.gameObject.activeSelf && GetDifficulty(t.gameObject) > 0)
				{
					optional.Add(t.gameObject);
				}
			}

			while (optional.Count > 0)
			{
				int idx = Random.Range(0, optional.Count);
				GameObject go = optional[idx];
				optional.RemoveAt(idx);

				float d = GetDifficulty(go);
				if (go == null || roomDifficulty + d > target)
				{
					continue;
				}
				go.SetActive(true);
				roomDifficulty += d;
				yield return null;
			}
		}

		// Weight of a content child, 0 when it is not content; 1 per item without DataConstants
		float GetDifficulty(GameObject go)
		{
			if (go == null)
			{
				return 0.0f;
			}
			bool sky = (plane == RunnerPlane.Sky);
			bool isEnemy = go.GetComponent<GenerateEnemy>() != null || go.GetComponent<Enemy>() != null;
			bool isPit = go.name.IndexOf("Pit") >= 0;
			bool isWall = go.name.IndexOf("Wall") >= 0;
			bool isHazard = go.name.IndexOf("Hazard") >= 0;
			if (!isEnemy && !isPit && !isWall && !isHazard)
			{
				return 0.0f;
			}

			DataConstants dc = null;
			if (GameMgr.Instance != null)
			{
				dc = GameMgr.Instance.GetDataConstants();
			}
			if (dc == null)
			{
				return 1.0f;
			}
			if (isEnemy)
			{
				return sky ? dc.diffVehEnemy : dc.diffRunEnemy;
			}
			if (isPit)
			{
				return dc.diffRunPit;
			}
			if (isWall)
			{
				return dc.diffVehWall;
			}
			return sky ? dc.diffVehHazard : dc.diffRunHazard;
		}
		#endregion
	}
}
