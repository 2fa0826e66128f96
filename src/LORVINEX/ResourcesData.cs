using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Resources prefabs that PreRunLoader and PreRobotLoader load for each mode, loaded from
	/// Resources "ResourcesData".
	/// </summary>
	public class ResourcesData : ScriptableObject
	{
		/// <summary>
		/// A prefab: its Resources path, the scene object to put the clone under and the clone's
		/// local transform (used by the robot loader).
		/// </summary>
		[System.Serializable]
		public class ResObject
		{
			public string path;
			public string parentName;
			public Vector3 localPosition;
			public Vector3 localScale = new Vector3(1f, 1f, 1f);
			public Quaternion localRotation = Quaternion.identity;
		}

		/// <summary>
		/// A run section and the themes it is used with (none = every theme).
		/// </summary>
		[System.Serializable]
		public class ResSection
		{
			public string path;
			public string[] themes;
		}

		public List<ResObject> runThemeL = new List<ResObject>();
		public List<ResObject> runSectionL = new List<ResObject>();
		public List<ResObject> runCharL = new List<ResObject>();
		public List<ResSection> runSectionDataL = new List<ResSection>();
		public List<ResObject> robotThemeL = new List<ResObject>();
		public List<ResObject> robotCharL = new List<ResObject>();
	}
}
