// Stands in for Unity's UnityEngine.PlayerPrefs: strings kept in memory and in a text file, one "key=value" a line.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static string path = "playerprefs.txt";
		private static Dictionary<string, string> values = new Dictionary<string, string>();

		internal static void Load(string file)
		{
			path = file;
			values.Clear();
			if (!File.Exists(file))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
				{
					values[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
				}
			}
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in values)
			{
				sb.Append(Escape(kv.Key)).Append('=').Append(Escape(kv.Value)).Append('\n');
			}
			// Prefs reach the file only through this call here; Unity also writes them to disk
			// when the application quits.
			File.WriteAllText(path, sb.ToString());
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'e' ? '=' : c);
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}
}
