/*
 * Moves a pooled projectile at constant velocity and deactivates it once its x passes the right
 * edge of the main camera's view. A coroutine started on enable recomputes the camera half width
 * every 10 seconds while the object stays active. Trigger contacts are sorted by the collider's
 * shared physics material name. An enemy projectile touching Player, or a player projectile
 * touching Enemy, posts a laser-hit notification with this object's name and the other object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	public class Projectile : ALTBehaviour
	{
		private const float OFFSCREEN_CHECK_INTERVAL = 10.0f;
		
		public Vector2 direction = new Vector2(1, 0);
		public float speed = 1;
		public Team team;
		
		private float cameraHalfWidth;
		
		/** 
		 * ========================
		 * Private Method
		 * ========================
		 */
		private void Start()
		{
			// Normalizing makes speed the exact units per second: direction (3, 4) with speed 2
			// gives velocity (1.2, 1.6).
			direction.Normalize();
		}
		
		// Update is called once per frame
		void Update()
		{
		}
		
		/**
		 * ========================
		 * Coroutine
		 * ========================
		 */
		private void OnEnable()
		{
			StartCoroutine(CheckForOffscreen());
		}

		private void OnDisable()
		{
			if(rigidbody2D != null)
			{
				rigidbody2D.velocity = Vector3.zero;
				rigidbody2D.Sleep();
			}
		}

		private void FixedUpdate()
		{
			if(rigidbody2D == null)
				return;

			Vector2 v2		= direction * speed;
			rigidbody2D.velocity = v2;

			// check if off camera
			if(Camera.main != null)
			{
				// Only the right edge is tested. cameraHalfWidth is first set when OnEnable starts
				// the coroutine, whose first pass runs before it yields.
				float rightOnCam	= Camera.main.transform.position.x + cameraHalfWidth;
				if(transform.position.x > rightOnCam)
				{
					gameObject.SetActive(false);
				}
			}
		}
		
		private void ComputeCameraHalfWidth()
		{
			float height		= Camera.main.orthographicSize * 2.0f;
			// Orthographic size 5 on 1920x1080 gives a height of 10, a width of about 17.78 and a
			// half width of about 8.89.
			float width			= height / Screen.height * Screen.width;
			cameraHalfWidth		= (width * 0.5f);
		}
		
		private IEnumerator CheckForOffscreen()
		{
			// Deactivating the object stops this coroutine; OnEnable starts a fresh one when the
			// projectile is reused.
			while(gameObject.activeSelf)
			{
				ComputeCameraHalfWidth();
				yield return new WaitForSeconds(OFFSCREEN_CHECK_INTERVAL);
			}
			
			yield return null;
		}
		
		/** 
		 * ======================
		 * Message
		 * ======================
		 */
		private void OnTriggerEnter2D(Collider2D col)
		{
			// Colliders without a shared physics material are ignored.
			if(col && col.sharedMaterial)
			{
				Hashtable table		= new Hashtable();
				table.Add("name", gameObject.name);
				table.Add("gameobject", col.gameObject);

				if(col.sharedMaterial.name == "Player" && team == Team.Enemy)
				{
					GetNotifyMgr().PostNotify(NotifyType.VehicleLaserHitPlayer, this, table);
				}
				else if(col.sharedMaterial.name == "Enemy" && team == Team.Player)
				{
					GetNotifyMgr().PostNotify(NotifyType.VehicleLaserHitEnemy, this, table);
				}
			}
		}
	}
}
