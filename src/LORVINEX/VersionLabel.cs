using UnityEngine;
using System;

namespace LORVINEX
{
    public class VersionLabel : ALTBehaviour
    {
		void Start()
		{
			DataPlayerSettings player = Resources.Load<DataPlayerSettings>("PlayerSettings");
			if (player == null)
			{
				return;
			}

			bool isGenuine = true;

			// this API was introduced in Unity 5.3
			#if UNITY_5_3_OR_NEWER
			if (Application.genuineCheckAvailable && !Application.genuine)
			{
				isGenuine = false;
            }
			#endif

			UILabel label = gameObject.GetComponent<UILabel>();

			if (label != null)
			{
				label.text = "Version " + player.GetVersionLong();

				if (!isGenuine)
				{
					label.text = "NOT GENUINE" + label.text;
				}
			}
		}
    }
}
