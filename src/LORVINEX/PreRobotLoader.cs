/*
 * Loads the Robot_release scene additively in a coroutine, then instantiates the theme and
 * character prefabs for the stored robot fight level. Load clears the done flag and starts the
 * coroutine; callers poll IsDone. Progress is posted as PreRunProgress notifications: the scene
 * load fills 0 to 0.5, each later step adds 0.05, and the last step sets 1. The fight data object
 * from GetRobotData supplies the theme and monster names that choose which ResourcesData entries
 * LoadList instantiates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	public class PreRobotLoader : ALTBehaviour
	{
		private bool isDone;
		private AsyncOperation asyncLoad;
		private float progress;

		public bool IsDone()
		{
			return isDone;
		}

		public void Load()
		{
			isDone = false;
			StartCoroutine(LoadCR());
		}

		/**
		 * =============================
		 * private method
		 * =============================
		 */
		private GameObject GetRobotData()
		{
			// Falls back to level 0's fight data when the stored RobotCurrentLevel has no data
			// object.
			int currLvl	= GameMgr.GetUDM().GetInt("RobotCurrentLevel", 0);
			GameObject go = GSRobot.GetFightDataObject(currLvl);
			if(go != null)
				return go;
			return GSRobot.GetFightDataObject(0);
		}

		private List<string> GetThemeList(GameObject goDataSource)
		{
			if(goDataSource == null)
				return null;

			DataRobotFight dataFight = goDataSource.GetComponent<DataRobotFight>();
			if(dataFight == null)
				return null;
			
			List<string> sel		= new List<string>();
			// A null or empty theme becomes ThemeCity, so this list always holds one name and
			// never triggers LoadList's load-everything case.
			if(string.IsNullOrEmpty(dataFight.theme))
			{
				sel.Add("ThemeCity");
				Util.Log("Use default theme");
			}
			else
			{
				sel.Add(dataFight.theme);
				Util.Log("Use " + dataFight.theme + " theme");
			}
			return sel;
		}

		private List<string> GetCharList(GameObject goDataSource)
		{
			if(goDataSource == null)
				return null;

			DataRobotFight dataFight = goDataSource.GetComponent<DataRobotFight>();
			if(dataFight == null)
				return null;

			// Player plus the fight's kaijuName; LoadList matches both as substrings of resource
			// paths.
			List<string> sel = new List<string>();
			sel.Add("Player");
			sel.Add(dataFight.kaijuName);
			return sel;
		}

		private IEnumerator LoadCR()
		{
			progress				= 0;

			asyncLoad				= Application.LoadLevelAdditiveAsync("Robot_release");
			while(!asyncLoad.isDone)
			{
				// Maps the scene load onto the first half of the bar, so an operation progress of
				// 0.6 reports 0.3.
				SetProgress(asyncLoad.progress * 0.5f);
				yield return new WaitForEndOfFrame();
			}
			SetProgress(0.5f);

			Transform tGameMgr		= GameMgr.Instance.gameObject.transform;
			// Children of each "Root" object are moved under the game manager before the root is
			// destroyed, so they stay alive after the move. Each move shifts the next child to
			// index 0.
			GameObject[] goA		= GameObject.FindGameObjectsWithTag("Root");
			foreach(GameObject go in goA)
			{
				if(!go)
					continue;
				while(go.transform.childCount > 0)
					go.transform.GetChild(0).parent	= tGameMgr;
				Destroy(go);
			}

			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();
			ResourcesData data		= Resources.Load<ResourcesData>("ResourcesData");
			GameObject goDataSource	= GetRobotData();
			
			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();
			
			// load theme
			yield return StartCoroutine(LoadList(data.robotThemeL, GetThemeList(goDataSource), 
				true, false));

			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();
			yield return StartCoroutine(LoadList(data.robotCharL, GetCharList(goDataSource), 
				true, false));
			
			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();
			
			SetProgress(1);
			yield return new WaitForEndOfFrame();
			
			isDone					= true;
		}

		/// <summary>
		/// Instantiates every source entry whose path contains any string in names, or every entry
		/// when names is null or empty. It parents each clone under the scene object named
		/// parentName, applies the stored local position, scale and rotation, and activates the
		/// clone if enableGo is set. With cloneAndDelete, one extra active copy per entry is placed
		/// at (1000, 1000, 1000) and destroyed after half a second.
		/// </summary>
		private IEnumerator LoadList(List<ResourcesData.ResObject> source,
			List<string> names, 
			bool enableGo, bool cloneAndDelete)
		{
			if(source == null)
				yield break;

			bool loadAll			= false;
			if(names == null || names.Count == 0)
				loadAll				= true;

			List<GameObject> cachedParents		= new List<GameObject>();
			List<GameObject> tempClones			= new List<GameObject>();
			foreach(ResourcesData.ResObject ro in source)
			{
				if(!loadAll)
				{
					bool found	= false;
					foreach(string n in names)
					{
						// LastIndexOf returns -1 only when the name is absent, so this is a
						// substring test, not an exact match.
						if(ro.path.LastIndexOf(n) <= -1)
							continue;
						found	= true;
						break;
					}
					if(!found)
						continue;
				}

				GameObject go		= Resources.Load<GameObject>(ro.path);
				if(go == null)
				{
					continue;
				}

				// The prefab asset is deactivated before cloning, so each clone starts inactive
				// and runs no Awake or OnEnable until it is activated.
				go.SetActive(false);
				GameObject clone	= (GameObject) Instantiate(go);
				if(clone == null)
				{
					Util.LogWarning("\tclone == null");
					continue;
				}

				clone.name			= clone.name.Replace("(Clone)", string.Empty);
				GameObject goParent	= null;

				// find in cached list
				foreach(GameObject p in cachedParents)
				{
					// Parents found once are reused by name, so repeated parentName values skip
					// GameObject.Find. That call only returns active objects.
					if(p.name != ro.parentName)
						continue;
					goParent		= p;
					break;
				}

				// find in hierarchy
				if(goParent == null)
				{
					goParent		= GameObject.Find(ro.parentName);
					if(goParent != null)
						cachedParents.Add(goParent);
				}

				if(goParent != null)
				{
					clone.transform.parent	= goParent.transform;
				}
				else
				{
					Util.LogWarning("\tCould not find parent named " + ro.parentName + " for " + clone.name);
				}

				// Set after parenting, so the values are relative to the found parent, or to the
				// world when none was found.
				clone.transform.localPosition	= ro.localPosition;
				clone.transform.localScale		= ro.localScale;
				clone.transform.localRotation	= ro.localRotation;

				if(enableGo)
				{
					clone.SetActive(true);
				}

				if(cloneAndDelete)
				{
					// Runs exactly once per entry.
					for(int i = 0; i < 1; i++)
					{
						GameObject goClone = (GameObject) Instantiate(clone, new Vector3(1000, 1000, 1000), Quaternion.identity);
						goClone.SetActive(true);
						tempClones.Add(goClone);
					}
				}

				Util.Log("\tLoad success " + ro.path);
			}

			if(tempClones.Count > 0)
			{
				// Temporary copies stay alive for half a second, then are destroyed together.
				yield return new WaitForSeconds(0.5f);
				foreach(GameObject goTemp in tempClones)
				{
					Destroy(goTemp);
				}
			}
		}

		private void IncProgress(float delta)
		{
			progress			+= delta;
			NotifyProgress();
		}

		private void SetProgress(float val)
		{
			progress			= val;
			NotifyProgress();
		}

		private void NotifyProgress()
		{
			// Clamping keeps the posted value in 0..1, so increments past 1 still report 1.
			progress			= Mathf.Clamp(progress, 0, 1);
			Hashtable param		= new Hashtable();
			param.Add("progress", progress);
			GetNotifyMgr().PostNotify(NotifyType.PreRunProgress, this, param);
		}
	}
}
