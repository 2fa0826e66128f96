// Stand-in for NGUI's HUD Text add-on (HUDText).
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	// One floating text: shown for stay seconds, then fades out over fadeTime.
	public class Entry
	{
		public string text;
		public Color color;
		public float stay;
		public float time;
	}

	public float fadeTime = 3f;
	[NonSerialized] public List<Entry> entries = new List<Entry>();

	public void Add(object obj, Color c, float stayDuration)
	{
		Entry e = new Entry();
		e.text = (obj != null) ? obj.ToString() : string.Empty;
		e.color = c;
		e.stay = stayDuration;
		entries.Add(e);
	}

	void Update()
	{
		for (int i = entries.Count - 1; i >= 0; --i)
		{
			entries[i].time += Time.unscaledDeltaTime;
			if (entries[i].time > entries[i].stay + fadeTime)
			{
				entries.RemoveAt(i);
			}
		}
	}
}
