/*
 * Loads the Run_release scene additively in a coroutine, then instantiates theme, section and
 * runner prefabs for the stored run level. Load clears the done flag and starts the coroutine;
 * callers poll IsDone. The theme read from the level's DataProcHolder is stored in currentTheme,
 * and GetSectionList uses it to filter sections. For this reason the theme list must be built
 * before the section list. Progress goes from 0 to 0.5 during the scene load, rises by 0.05 per
 * step, and ends at 1, posted as PreRunProgress notifications.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	public class PreRunLoader : ALTBehaviour
	{
		private bool isDone;
		private AsyncOperation asyncLoad;
		private float progress;
		private string currentTheme			= string.Empty;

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
		private GameObject GetRunData()
		{
			int currLvl	= GameMgr.GetUDM().GetInt("RunCurrentLevel", 0);
			GameObject go = GSRun.GetRunDataObject(currLvl);
			if(go != null)
				return go;
			return GSRun.GetRunDataObject(0);
		}

		private List<string> GetThemeList(GameObject goDataSource)
		{
			if(goDataSource == null)
				return null;

			DataProcHolder dataRun	= goDataSource.GetComponent<DataProcHolder>();
			if(dataRun == null)
				return null;

			List<string> sel		= new List<string>();
			sel.Add(dataRun.theme);
			// If theme is empty, LastIndexOf never returns -1 for it, so every theme entry matches
			// in LoadList.
			currentTheme			= dataRun.theme;
			
			return sel;
		}

		private List<string> GetSectionList(ResourcesData data)
		{
			List<string> sel		= new List<string>();
			// Keeps the paths of sections whose themes accept currentTheme; these paths then act
			// as substring filters over runSectionL. If none qualify, the empty list makes
			// LoadList load every section.
			foreach(ResourcesData.ResSection sect in data.runSectionDataL)
			{
				if(!DataSection.ValidWithTheme(currentTheme, sect.themes))
					continue;
				sel.Add(sect.path);
			}
			return sel;
		}

		private List<string> GetCharList(GameObject goDataSource)
		{
			// The runner names are fixed, and goDataSource is not read.
			return new List<string>{
				"RunnerRedStar",
				"RunnerBlueSpade",
				"RunnerPinkHeart",
				"RunnerJet",
				"RunnerLion",
				"RunnerEagle",
			};
		}

		private IEnumerator LoadCR()
		{
			progress				= 0;

			asyncLoad				= Application.LoadLevelAdditiveAsync("Run_release");
			while(!asyncLoad.isDone)
			{
				// Maps the scene load onto the first half of the bar, so an operation progress of
				// 0.8 reports 0.4.
				SetProgress(asyncLoad.progress * 0.5f);
				yield return new WaitForEndOfFrame();
			}
			SetProgress(0.5f);

			Transform tGameMgr		= GameMgr.Instance.gameObject.transform;
			GameObject[] goA		= GameObject.FindGameObjectsWithTag("Root");
			// Children of each "Root" object are moved under the game manager before the root is
			// destroyed, so they stay alive after the move. Each move shifts the next child to
			// index 0.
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
			GameObject goDataSource	= GetRunData();
			
			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();
			
			// load theme
			yield return StartCoroutine(LoadList(data.runThemeL, GetThemeList(goDataSource), 
				false, false));
			
			// load section
			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();
			// The arguments are evaluated after the theme step has finished, so currentTheme is
			// already set here.
			yield return StartCoroutine(LoadList(data.runSectionL, GetSectionList(data),
				false, false));
			
			// load char
			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();
			yield return StartCoroutine(LoadList(data.runCharL, GetCharList(goDataSource), 
				false, false));
			
			IncProgress(0.05f);
			yield return new WaitForEndOfFrame();
			
			SetProgress(1);
			yield return new WaitForEndOfFrame();
			
			isDone					= true;
		}

		/// <summary>
		/// Uses the same selection and parent lookup as the robot loader, but applies no stored
		/// local position, scale or rotation. Every call from LoadCR passes false for enableGo and
		/// cloneAndDelete, so each clone stays inactive under its parent.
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
						// A substring test: a name matches when it occurs anywhere in the path.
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
				
				// Deactivating the prefab asset first makes each clone start inactive, so it runs
				// no Awake or OnEnable.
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
					if(p.name != ro.parentName)
						continue;
					goParent		= p;
					break;
				}
				
				// find in hierarchy
				if(goParent == null)
				{
					// Only active objects are found; each found parent is cached for later entries
					// with the same parentName.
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
			// Clamping keeps the posted value in 0..1.
			progress			= Mathf.Clamp(progress, 0, 1);
			Hashtable param		= new Hashtable();
			param.Add("progress", progress);
			GetNotifyMgr().PostNotify(NotifyType.PreRunProgress, this, param);
		}
	}
}
