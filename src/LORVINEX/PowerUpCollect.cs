/*
 * Turns a pickup into a collected power-up. When an object tagged Player enters its trigger, it
 * plays the Get animation and the pickup's own audio clip. It then finds the power-up data entry
 * whose object name matches this one, ignoring case and the "(Clone)" suffix, and posts a
 * PowerUpCollect notification with the name and duration. The isCollected flag blocks repeat
 * pickups, and Update destroys the object while a Collect animation plays.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

namespace LORVINEX
{
	public class PowerUpCollect : ALTBehaviour
	{
		private bool isCollected;

		private void Start()
		{
			Util.SetAnimation(gameObject, "Idle");
		}

		private void Collect()
		{
			Util.Log(GetType().Name + "::" + MethodBase.GetCurrentMethod().Name);

			Util.SetAnimation(gameObject, "Get");
			if(GetAudioMgr() != null && audio != null && audio.clip != null)
				GetAudioMgr().PlaySFX(audio.clip, audio.volume);

			string name = this.name;
			name = name.Replace("(Clone)", string.Empty);

			DataPowerUp data = GameMgr.Instance.GetDataPowerUp();
			if(!data)
				return;

			foreach(InfoPowerUp info in data.infos)
			{
				if(info.obj == null)
					continue;
				// For "PowerUp_Magnet(Clone)" the name is "PowerUp_Magnet", and the posted name
				// becomes "Magnet".
				if(string.Compare(info.obj.name, name, true) != 0)
					continue;

				Util.Log(info.obj.name + " " + info.duration);

				name = name.Replace("PowerUp_", string.Empty);
				Hashtable param = new Hashtable();
				param.Add("name", name);
				param.Add("duration", info.duration);
				GetNotifyMgr().PostNotify(NotifyType.PowerUpCollect, this, param);

				break;
			}
		}

		private void Update()
		{
			if(Util.IsAnimationPlaying(gameObject, "Collect"))
				Destroy(gameObject);
		}

		private void OnTriggerEnter2D(Collider2D col)
		{
			if(isCollected)
				return;

			if(col && col.gameObject && col.gameObject.tag == "Player")
			{
				Collect();
				isCollected = true;
			}
		}
	}
}
