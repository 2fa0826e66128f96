/*
 * Every interval seconds of unscaled time, shows or hides go to match the boolean preference
 * prefName, which defaults to false. interval is read only in Start.
 */
using UnityEngine;

namespace LORVINEX
{
	public class PrefsEnableGO : ALTBehaviour
	{
		private const float DEFAULT_INTERVAL = 0.1f;

		public string prefName;
		public GameObject go;
		public float interval = DEFAULT_INTERVAL;
		private Counter counter = new Counter(DEFAULT_INTERVAL);

		private void Start()
		{
			counter.SetLimit(interval);
		}
		
		private void Update()
		{
			if(go == null)
				return;
			counter.Update(Time.unscaledDeltaTime);
			if(!counter.IsReady())
				return;
			counter.Reset();
			
			go.SetActive(GameMgr.GetUDM().GetBool(prefName, false));
		}
	}
}
