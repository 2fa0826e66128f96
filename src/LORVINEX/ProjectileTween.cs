/*
 * Flies this object in a straight line to target at constant speed with iTween, first rotating it
 * about z to face the target. When the move ends, OnComplete schedules destruction after 0.1
 * seconds if destroyOnEnd is set. It then posts ProjectileTweenDone with the object and its final
 * position.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

namespace LORVINEX
{
	public class ProjectileTween : ALTBehaviour
	{
		[HideInInspector]
		public Vector3 target;
		public float speed		= 10.0f;
		public bool destroyOnEnd = true;

		private void Start()
		{
			Hashtable ht	= new Hashtable();
			ht.Add("position", target);
			ht.Add("speed", speed);
			ht.Add("easetype", "linear");
			ht.Add("oncomplete", "OnComplete");
						
			Vector2 diff	= ((Vector2) target) - ((Vector2) transform.position);
			float angle		= Vector2.Angle(diff, Vector2.right);
			Util.Log("angle = " + angle);
			// Vector2.Angle is unsigned, from 0 to 180, so the rotation's sign comes from whether
			// the target lies below.
			if(target.y < transform.position.y)
				transform.Rotate(new Vector3(0, 0, -angle));
			else
				transform.Rotate(new Vector3(0, 0, +angle));

			iTween.MoveTo(gameObject, ht);
		}

		private void OnComplete()
		{
			Util.Log(GetType().Name + "::" + MethodBase.GetCurrentMethod().Name);
			if(destroyOnEnd)
			{
				gameObject.SetActive(true);
				Destroy(gameObject, 0.1f);
			}
			Hashtable param = new Hashtable();
			param.Add("gameobject", gameObject);
			param.Add("position", gameObject.transform.position);
			GetNotifyMgr().PostNotify(NotifyType.ProjectileTweenDone, this, param);
		}
	}
}
