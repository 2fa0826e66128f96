// The player's input as commands (see README): frames, seconds, click, send, drag, tap, type, key, ui, state, quit.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace LORVINEX.Host
{
	public class Commands
	{
		private TextWriter output;

		public Commands(TextWriter output)
		{
			this.output = output;
		}

		/// <summary>
		/// Runs one command line; false when the player quits.
		/// </summary>
		public bool Run(string line)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			switch (words[0])
			{
			case "frames":
				Frames(int.Parse(words[1]));
				break;
			case "seconds":
				Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 30f));
				break;
			case "click":
				Click(string.Join(" ", words, 1, words.Length - 1));
				break;
			case "send":
				Send(words);
				break;
			case "drag":
				Drag(words);
				break;
			case "tap":
				Tap(words);
				break;
			case "type":
				Type(words);
				break;
			case "key":
				Key(words);
				break;
			case "ui":
				PrintUI();
				break;
			case "state":
				PrintState();
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + words[0]);
				break;
			}
			return !EngineHost.QuitRequested;
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
			{
				EngineHost.Step();
			}
		}

		/// <summary>
		/// The active object at a path such as "UI Root/UIMainMenu/Start".
		/// </summary>
		public static GameObject FindPath(string path)
		{
			int slash = path.IndexOf('/');
			GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
			if (root == null || slash < 0)
			{
				return root;
			}
			Transform t = root.transform.Find(path.Substring(slash + 1));
			if (t == null)
			{
				// Clones of one button share a name: the last part may be the text of its label.
				int last = path.LastIndexOf('/');
				GameObject parent = FindPath(path.Substring(0, last));
				t = parent == null ? null : FindByLabel(parent.transform, path.Substring(last + 1));
			}
			return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
		}

		private static Transform FindByLabel(Transform parent, string text)
		{
			foreach (Transform child in parent)
			{
				UILabel label = child.GetComponentInChildren<UILabel>();
				if (label != null && label.text == text)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// A tap on a widget, as NGUI delivers it: OnClick to every component of the object.
		/// </summary>
		public bool Click(string path)
		{
			GameObject go = FindPath(path);
			if (go == null)
			{
				output.WriteLine("no active object at " + path);
				return false;
			}
			UICamera.Notify(go, "OnClick", null);
			Frames(1);
			return true;
		}

		private void Send(string[] words)
		{
			// The path may hold spaces ("UI Root/..."): the method is the first word after it that
			// names no object.
			for (int split = words.Length - 1; split >= 2; split--)
			{
				GameObject go = FindPath(string.Join(" ", words, 1, split - 1));
				if (go == null)
				{
					continue;
				}
				if (split == words.Length - 1)
				{
					go.SendMessage(words[split]);
				}
				else
				{
					go.SendMessage(words[split], ParseArg(words[split + 1]));
				}
				Frames(1);
				return;
			}
			output.WriteLine("no active object for: " + string.Join(" ", words));
		}

		/// <summary>
		/// Drags the widget at FROM and drops it on the one at TO, as NGUI delivers a drop: OnDrop
		/// to every component of TO with the dragged object. The paths may hold spaces: FROM ends
		/// at the first word after which both name objects.
		/// </summary>
		private void Drag(string[] words)
		{
			for (int split = 2; split < words.Length; split++)
			{
				GameObject from = FindPath(string.Join(" ", words, 1, split - 1));
				GameObject to = FindPath(string.Join(" ", words, split, words.Length - split));
				if (from != null && to != null)
				{
					UICamera.Notify(to, "OnDrop", from);
					Frames(1);
					return;
				}
			}
			output.WriteLine("no active objects for: " + string.Join(" ", words));
		}

		private static object ParseArg(string word)
		{
			int i;
			if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				return i;
			}
			float f;
			if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				return f;
			}
			return word;
		}

		/// <summary>
		/// Types TEXT (the last word) into the input field at PATH, in place of its text.
		/// </summary>
		private void Type(string[] words)
		{
			GameObject go = FindPath(string.Join(" ", words, 1, words.Length - 2));
			if (go == null)
			{
				output.WriteLine("no active object for: " + string.Join(" ", words));
				return;
			}
			go.GetComponent<UILabel>().text = words[words.Length - 1];
			Frames(1);
		}

		private void Tap(string[] words)
		{
			Vector2 pos = new Vector2(Screen.width / 2f, Screen.height / 2f);
			if (words.Length >= 3)
			{
				pos = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
			}
			EngineHost.SetTouch(true, pos);
			Frames(1);
			EngineHost.SetTouch(false, pos);
			Frames(1);
		}

		private void Key(string[] words)
		{
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
			string mode = words.Length > 2 ? words[2] : "";
			if (mode != "up")
			{
				EngineHost.SetKey(key, true);
				Frames(1);
			}
			if (mode != "down")
			{
				EngineHost.SetKey(key, false);
				Frames(1);
			}
		}

		/// <summary>
		/// The active screens under "UI Root", the text of their active labels and floating texts.
		/// </summary>
		public void PrintUI()
		{
			GameObject root = GameObject.Find("UI Root");
			if (root == null)
			{
				output.WriteLine("no UI Root");
				return;
			}
			foreach (Transform screen in root.transform)
			{
				if (!screen.gameObject.activeSelf)
				{
					continue;
				}
				output.WriteLine("screen " + screen.name);
				foreach (UILabel label in screen.GetComponentsInChildren<UILabel>(false))
				{
					if (!string.IsNullOrEmpty(label.text))
					{
						output.WriteLine("  " + label.name + ": " + label.text);
					}
				}
				foreach (HUDText hud in screen.GetComponentsInChildren<HUDText>(false))
				{
					foreach (HUDText.Entry entry in hud.entries)
					{
						output.WriteLine("  " + hud.name + ": " + entry.text);
					}
				}
				foreach (UIButton button in screen.GetComponentsInChildren<UIButton>(false))
				{
					output.WriteLine("  button " + button.name + (button.isEnabled ? "" : " (disabled)"));
				}
			}
		}

		public void PrintState()
		{
			GameStateMgr gsm = GameMgr.Instance.GetGameStateMgr();
			output.WriteLine("state: " + gsm.GetCurrentStateName());
			GameState state = gsm.GetCurrentState();
			FieldInfo field = state == null ? null : state.GetType().GetField("fsm", BindingFlags.Instance | BindingFlags.NonPublic);
			if (field != null)
			{
				output.WriteLine("fsm: " + ((FSM)field.GetValue(state)).GetCurrentState());
			}
		}
	}
}
