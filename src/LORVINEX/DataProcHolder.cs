using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Run data of one location (_DataCityNN): its theme, its name term and the DataProcSections
	/// objects that GenerateSectionNew plays in order.
	/// </summary>
	public class DataProcHolder : ALTBehaviour
	{
		public string theme = string.Empty;
		public string locName = string.Empty;

		// When false, the first data set is played only once and skipped when the list wraps
		public bool repeatFirst = true;
		public GameObject[] dataSet;

		public string GetLocName()
		{
			return Util.GetLoc(locName);
		}
	}
}
