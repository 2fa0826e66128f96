/*
 * About 30 times per second of unscaled time, reads an integer preference and rewrites the UILabel
 * only when the value changes. The text comes from the localisation term when locTerm is set,
 * otherwise prefix, number and postfix.
 */
using UnityEngine;

namespace LORVINEX
{
	public class PrefsIntLabel : ALTBehaviour
	{
		public string prefName		= string.Empty;
		public string prefix		= string.Empty;
		public string postfix		= string.Empty;
		public string locTerm		= string.Empty;

		private UILabel label;
		/// <summary>
		/// Starts at -1, so the first read updates the label unless the stored value is itself -1.
		/// </summary>
		private int currValue					= -1;
		private Counter interval				= new Counter(1.0f/30);

		private void Start()
		{
			label	= gameObject.GetComponent<UILabel>();
		}

		private void Update()
		{
			interval.Update(Time.unscaledDeltaTime);
			if(!interval.IsReady())
				return;
			interval.Reset();

			if(label == null)
				return;
			if(GameMgr.GetUDM() == null)
				return;

			int val					= GameMgr.GetUDM().GetInt(prefName, 0);
			if(val == currValue)
				return;
			currValue				= val;

			if(!string.IsNullOrEmpty(locTerm))
			{
				label.text			= Util.GetLocReplace(locTerm, currValue.ToString());
				return;
			}

			label.text				= prefix + currValue.ToString() + postfix;
			return;
		}
	}
}
