using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Run camera: keeps the x distance to the player that it had when the run was reset, and
	/// takes its height and depth from the "Camera" marker of the active plane group.
	/// </summary>
	public class CameraTracking : ALTBehaviour
	{
		public float tweenTime = 1.0f;
		public string easeType = "easeInOutCubic";

		private float offsetX = 0.0f;
		private bool hasOffset = false;

		/// <summary>
		/// Called after the run positions were restored: the offset is taken again from them.
		/// </summary>
		public void Init()
		{
			hasOffset = false;
			Follow();
		}

		/// <summary>
		/// Moves to goCam's height and depth, at once or over tweenTime; x keeps following the player.
		/// </summary>
		public void TweenToCamera(GameObject goCam, bool instant)
		{
			if (goCam == null)
			{
				return;
			}

			iTween.Stop(gameObject);
			Vector3 pos = transform.position;
			pos.y = goCam.transform.position.y;
			pos.z = goCam.transform.position.z;

			if (instant || tweenTime <= 0)
			{
				transform.position = pos;
				return;
			}

			Hashtable ht = new Hashtable();
			ht.Add("position", pos);
			ht.Add("time", tweenTime);
			ht.Add("easeType", easeType);
			iTween.MoveTo(gameObject, ht);
		}

		void LateUpdate()
		{
			Follow();
		}

		void Follow()
		{
			if (GameMgr.Instance == null)
			{
				return;
			}
			GameObject goPlayer = GameMgr.Instance.GetPlayerGO();
			if (goPlayer == null)
			{
				return;
			}

			Vector3 pos = transform.position;
			if (!hasOffset)
			{
				offsetX = pos.x - goPlayer.transform.position.x;
				hasOffset = true;
			}
			pos.x = goPlayer.transform.position.x + offsetX;
			transform.position = pos;
		}
	}
}
