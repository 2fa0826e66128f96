using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// On-screen platform console: keeps the last lines in a label and echoes them to the log.
	/// </summary>
	public class UIConsoleWindow : UIBase
	{
		public UILabel logLabel;
		public int maxLines = 30;

		private List<string> lines = new List<string>();

		public void Log(string msg)
		{
			Util.Log(msg);
			AddLine(msg);
		}

		public void LogWarning(string msg)
		{
			Util.LogWarning(msg);
			AddLine("Warning: " + msg);
		}

		private void AddLine(string line)
		{
			lines.Add(line);
			if (lines.Count > maxLines)
			{
				lines.RemoveAt(0);
			}
			if (logLabel != null)
			{
				logLabel.text = string.Join("\n", lines.ToArray());
			}
		}
	}
}
