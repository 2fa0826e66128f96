using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The table of server prizes, loaded from Resources "Prizes".
	/// </summary>
	public class DataPrize : ScriptableObject
	{
		public InfoPrize[] infos;

		/// <summary>
		/// The prize with that code (icon made a full local path), or null.
		/// </summary>
		public static InfoPrize GetByCode(string code)
		{
			DataPrize data = Resources.Load<DataPrize>("Prizes");
			if (data == null || data.infos == null)
			{
				return null;
			}
			foreach (InfoPrize info in data.infos)
			{
				if (Util.StringCompare(info.code, code, false) != 0)
				{
					continue;
				}
				InfoPrize result = new InfoPrize();
				result.code = info.code;
				result.name = info.name;
				result.icon = System.IO.Path.Combine(Application.persistentDataPath, info.icon);
				return result;
			}
			return null;
		}
	}
}
