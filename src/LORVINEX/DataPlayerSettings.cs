using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Player settings of the build, loaded from Resources "PlayerSettings".
	/// </summary>
	public class DataPlayerSettings : ScriptableObject
	{
		public string bundleIdentifier;
		public string bundleVersion;
		public int bundleVersionCode;

		public string GetBundleIdentifier()
		{
			return bundleIdentifier;
		}

		/// <summary>
		/// Version and build number, e.g. "1.2.0 (12)".
		/// </summary>
		public string GetVersionLong()
		{
			return bundleVersion + " (" + bundleVersionCode + ")";
		}
	}
}
