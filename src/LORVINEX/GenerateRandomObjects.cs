/*
 * Lays out decorative objects in an endless row ahead of the camera and recycles the ones that
 * scroll off to the left. Every quarter second, Update generates weighted random picks until the
 * row reaches lookAheadX past the camera's right edge. It then deactivates objects left far enough
 * behind and puts them on the free list, which GenerateSprite draws from before it instantiates
 * anything new. nextPos is the running local cursor. Init runs on Start, on run enter and on pause
 * retry, and resets the cursor, the pools and the camera size, then deletes clones under this
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	public class GenerateRandomObjects : ALTBehaviour
	{
		[System.Serializable]
		public class RandomSprite
		{
			public GameObject sprite;
			public int frequency;
		}

		[System.Serializable]
		public class Spacing
		{
			public float space;
			public int frequency;
		}

		private const float INTERVAL = 0.25f;
		public float							lookAheadX 		= 20;
		public MinMaxF							yPos			= new MinMaxF(1, 5);
		public MinMaxF							xSpace			= new MinMaxF(0.5f, 1);
		public MinMaxF							scaling			= new MinMaxF(1, 1);
		public RandomSprite[]					sprites;
		public Spacing[]						spaces;
		/// <summary>
		/// Local cursor: after each placement, x is the right edge of the last object and y is that
		/// object's height.
		/// </summary>
		private Vector3							nextPos;
		/// <summary>
		/// Holds every instance created since Init, including inactive ones that also sit in
		/// freeList; a reused object is never removed from this list.
		/// </summary>
		private List<GameObject>				activeList 		= new List<GameObject>();
		/// <summary>
		/// Deactivated instances waiting for reuse, matched to prefabs by name.
		/// </summary>
		private List<GameObject>				freeList 		= new List<GameObject>();
		private float							updateInterval	= INTERVAL;
		private float							worldScreenHeight;
		private float							worldScreenWidth;
		/// <summary>
		/// Width of the widest object placed so far, used as a margin when culling.
		/// </summary>
		private float 							maxWidth = 0;
		private bool							cameraSizeValid = false;

		private void Start()
		{
			Init ();
		}

		private void OnEnable()
		{
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null)
			{
				nm.AddListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
				nm.AddListener(NotifyType.RunEnter, OnRunEnter);
			}
		}

		private void OnDisable()
		{
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null)
			{
				nm.RemoveListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
				nm.RemoveListener(NotifyType.RunEnter, OnRunEnter);
			}
		}

		private void Init()
		{
			nextPos = new Vector3();
			activeList.Clear();
			freeList.Clear();
			// A zero interval makes the next Update generate straight away.
			updateInterval = 0;
			maxWidth = 0;
			cameraSizeValid = false;

			// Negative random gaps are clamped to zero.
			if (xSpace.min < 0)
				xSpace.min = 0;

			if (xSpace.max < 0)
				xSpace.max = 0;

			// Removes objects from the previous layout, because the lists cleared above no longer
			// track them.
			Util.DeleteAllChildrenClones(gameObject);
			UpdateCameraSize();
		}

		private void UpdateCameraSize()
		{
			// The size is computed once and cached until Init clears the flag.
			if (cameraSizeValid)
				return;

			// Assume non-zero check
			if (Camera.main == null)
				return;

			worldScreenHeight = Camera.main.orthographicSize * 2;
			// Converts height to width by aspect ratio: orthographicSize 5 gives height 10, so on
			// a 1920×1080 screen the width is about 17.78.
			worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
			cameraSizeValid = true;
		}

		private void Update()
		{
			UpdateCameraSize();

			updateInterval -= Time.deltaTime;
			if (updateInterval > 0)
				return;
			updateInterval = INTERVAL;

			// The camera's x is treated as the left edge, and that edge plus the world width as
			// the right edge.
			float camLeft = Camera.main.transform.position.x;
			float camRight = Camera.main.transform.position.x + worldScreenWidth;

			// Keeps generating until content reaches lookAheadX beyond the right edge of the
			// camera, or until a Generate call places nothing (no sprite to place).
			while (camRight + lookAheadX > transform.position.x + nextPos.x)
			{
				float prevX = nextPos.x;
				Generate();
				if (nextPos.x <= prevX)
					break;
			}

			for (int i = 0; i < activeList.Count; i++)
			{
				GameObject activeGo = activeList[i];
				if (!activeGo)
					continue;

				if(activeGo.activeSelf == false)
					continue;
				
				// An object is hidden once camLeft passes its x plus maxWidth plus 5. With
				// maxWidth 2 and an object at 10, that happens when camLeft exceeds 17. It stays
				// in activeList, and being inactive it is skipped on later passes.
				if (camLeft > activeGo.transform.position.x + maxWidth + 5)
				{
					activeGo.SetActive(false);
					freeList.Add(activeGo);
					i--;
				}
			}
		}

		/// <summary>
		/// Weighted pick over spaces. With frequencies 3 and 1, rolls 0–2 give the first gap and 3
		/// gives the second. When no entry matches, xSpace supplies the gap.
		/// </summary>
		private float GetRandomSpace()
		{
			if (spaces.Length > 0)
			{
				int totalFreq = 0;
				foreach (Spacing sr in spaces)
					totalFreq += sr.frequency;

				int randIndex = UnityEngine.Random.Range(0, totalFreq);
				totalFreq = 0;
				foreach (Spacing space in spaces)
				{
					totalFreq += space.frequency;
					if (randIndex < totalFreq)
					{
						return space.space;
					}
				}
			}
				
			return xSpace.GetRandom();
		}

		private GameObject FindInFreeList(GameObject src)
		{
			if (freeList.Count <= 0)
				return null;

			string name = src.name;
			int i = 0;
			foreach (GameObject go in freeList)
			{
				string goName = go.name;
				// Instantiate appends "(Clone)" to names, so the suffix is stripped before
				// comparing with the prefab's name.
				goName = goName.Replace("(Clone)", string.Empty);
				if (goName == name)
				{
					// The method returns right after removing the item, so the foreach never
					// continues over the changed list.
					freeList.RemoveAt(i);
					return go;
				}
				i++;
			}
			return null;
		}

		private void GenerateSprite(GameObject spr)
		{
			if (spr == null)
				return;

			float scale = scaling.GetRandom();

			nextPos.y = yPos.GetRandom();
			// Trace: with a gap of 0.5 and an object 2 wide, a cursor at 0 moves to 0.5, the
			// object is centred at 1.49, and the cursor ends at its right edge, 2.49.
			nextPos.x += GetRandomSpace();

			GameObject foundGo = FindInFreeList(spr);
			if (!foundGo)
			{
				foundGo = (GameObject)Instantiate(spr);
				// Only new instances are added here; a reused one is already in activeList.
				activeList.Add(foundGo);
			}

			foundGo.transform.parent = transform;
			// Assume that the original sprite has the same scale as parent
			foundGo.transform.localScale = spr.transform.localScale * scale;
			Bounds b = Util.GetBounds2D(foundGo);
			float halfWidth = b.size.x * 0.5f;

			// Objects may slightly overlap with each other because this approach
			// uses bounds' size to calculate positions
			nextPos.x += halfWidth - 0.01f;

			foundGo.transform.localPosition = nextPos;
			foundGo.SetActive(true);

			nextPos.x += halfWidth;
			if (halfWidth * 2 > maxWidth)
			{
				maxWidth = halfWidth * 2;
			}
		}

		/// <summary>
		/// Frequencies of zero or less are raised to 1 in the serialized entries themselves, so
		/// every sprite can be picked. An empty array places nothing, and that ends the generation
		/// loop in Update.
		/// </summary>
		public void Generate()
		{
			if (sprites.Length > 1)
			{
				int totalFreq = 0;
				foreach (RandomSprite sr in sprites)
				{
					if (sr.frequency <= 0)
						sr.frequency = 1;

					totalFreq += sr.frequency;
				}

				int randIndex = UnityEngine.Random.Range(0, totalFreq);

				totalFreq = 0;
				foreach (RandomSprite sr in sprites)
				{
					totalFreq += sr.frequency;
					if (randIndex < totalFreq)
					{
						GenerateSprite(sr.sprite);
						break;
					}
				}
			}
			else if (sprites.Length == 1)
			{
				GenerateSprite(sprites[0].sprite);
			}
		}

		/// <summary>
		/// Pause retry and run enter both rebuild the layout from scratch.
		/// </summary>
		public void OnUIPauseRetry(Notify n)
		{
			Init();
		}

		public void OnRunEnter(Notify n)
		{
			Init();
		}
	}

} // namespace LORVINEX
