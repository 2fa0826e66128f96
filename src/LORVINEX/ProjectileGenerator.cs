/*
 * Fires projectiles from a fixed pool. Start creates initCount inactive copies of source under a
 * new root object. Each shot reactivates the first inactive copy at this object's position and
 * plays the fire clip. Shots fire automatically every interval seconds of scaled time unless
 * manualFire is set, in which case only Fire shoots. When every pooled copy is active, the shot is
 * silently skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace LORVINEX
{
	public class ProjectileGenerator : ALTBehaviour
	{
		public GameObject source;
		public int initCount		= 50;
		public float interval 		= 0.5f;
		public InfoClip clipFire;
		public bool manualFire;
		private Counter counter		= new Counter(1.0f);
		private List<GameObject> projSet = new List<GameObject>();
		private GameObject goParent;
		private Transform targetParent;
		
		// Use this for initialization
		void Start()
		{
			projSet.Clear();

			// The pool parent is a separate root object, so projectiles move independently of the
			// generator; OnDestroy removes it.
			goParent		= new GameObject(name + "_proj_parent");
			targetParent	= goParent.transform;
			if(targetParent == null)
			{
				Debug.Log("ProjectileGenerator does not have a targetParent: " + gameObject.name);
				return;
			}
			
			if(source != null)
			{
				for(int i = 0; i < initCount; ++i)
				{
					GameObject go = (GameObject) Instantiate(source);
					go.SetActive(false);
					go.transform.parent = targetParent;
					go.transform.position = transform.position;
					projSet.Add(go);
				}
			}
			
			counter.SetLimit(interval);
		}
		
		private void Init()
		{
		}

		// Update is called once per frame
		void Update()
		{
			if(manualFire)
				return;
			counter.Update(Time.deltaTime);
			if(counter.IsReady())
			{
				counter.Reset();
				
				CreateProjectile(transform.position);
			}
		}

		private void OnDestroy()
		{
			if(goParent != null)
				Destroy(goParent);
		}

		private void OnEnable()
		{
		}
		
		private void OnDisable()
		{
		}
		
		public void Fire()
		{
			CreateProjectile(transform.position);
		}

		/**
		 * =================
		 * private method
		 * =================
		 */
		private void CreateProjectile(Vector3 pos)
		{
			if(source == null)
				return;				// No object to shoot. Do nothing
			
			// Takes the first inactive item; the pool never grows beyond initCount.
			foreach(GameObject item in projSet)
			{
				if(item.activeSelf)
					continue;	// already in use
				
				// Take the item from the pool
				item.SetActive(true);
				
				// Move the item
				item.transform.position = pos;

				if(clipFire != null)
				{
					GetAudioMgr().PlaySFX(clipFire.clip, clipFire.volume);
				}
				return;
			}
		}
	}
}
