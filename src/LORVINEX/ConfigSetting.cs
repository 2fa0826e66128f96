/*
 * Enables, disables or destroys its own object on Awake, following a list of settings chosen in
 * the Inspector. Each setting passes through CheckConfig, which filters by configuration, then
 * through CheckAction, which applies the action. Later settings override earlier ones.
 */
using UnityEngine;

namespace LORVINEX
{
	public class ConfigSetting : ALTBehaviour
    {
		[System.Serializable]
		public class Setting
		{
			public ActionType action;
			public ConfigType config;
			public VersionType version;
		}
		
		public enum ActionType
		{
			Enabled,
			Disable,
			Destroy
		}
		
		public enum ConfigType
		{
			All,
			Dev,
			Lantevia
		}
		
		public enum VersionType
		{
			All,
			Debug,
			Gold
		}
		
		/// <summary>
		/// A null or empty array leaves the object untouched.
		/// </summary>
		public Setting[] settings;
		
		void Awake()
		{
			if (this.gameObject == null)
			{
				return;
			}
			
			if (settings == null)
			{
				return;
			}
			
			if (settings.Length == 0)
			{
				return;
			}
			
			foreach (Setting setting in settings)
			{
				// Settings marked Debug are skipped entirely, so only All and Gold versions are
				// applied.
				if (setting.version == VersionType.Debug)
				{
					continue;
				}
				CheckConfig(setting);
			}
		}
		
		void CheckConfig(Setting s)
		{
			if (s == null)
			{
				return;
			}
			
			switch (s.config)
			{
			case ConfigType.All:
			
				CheckAction(s);
				break;
				
			// Dev settings take no action; only All and Lantevia reach CheckAction.
			case ConfigType.Dev:
				break;
				
			case ConfigType.Lantevia:
				CheckAction(s);
				break;
				
			default:
				break;
			}
		}
		
		void CheckAction(Setting s)
		{
			if (this.gameObject == null)
			{
				return;
			}
			
			if (s == null)
			{
				return;
			}
			
			switch (s.action)
			{
			case ActionType.Enabled:
				this.gameObject.SetActive(true);
				break;
				
			case ActionType.Disable:
				this.gameObject.SetActive(false);
				break;
				
			case ActionType.Destroy:
				// Deactivated first because Destroy only takes effect later in the frame.
				this.gameObject.SetActive(false);
				Destroy(this.gameObject);
				break;
				
			default:
				break;
				
			}
		}
		
	}
}
