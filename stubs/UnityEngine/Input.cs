// Stands in for Unity's UnityEngine.Input: keys, mouse buttons and one touch, fed by EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static HashSet<KeyCode> keysRaw = new HashSet<KeyCode>();
		private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		private static bool[] buttonsRaw = new bool[3];
		private static bool[] buttons = new bool[3];
		private static bool[] buttonsDown = new bool[3];
		private static bool[] buttonsUp = new bool[3];
		private static bool touchRaw;
		private static Vector2 touchRawPos;
		private static Touch touch;
		private static int touches;

		internal static void Clear()
		{
			keysRaw.Clear();
			buttonsRaw = new bool[3];
			touchRaw = false;
			NewFrame();
			NewFrame();
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				keysRaw.Add(key);
			}
			else
			{
				keysRaw.Remove(key);
			}
		}

		internal static void SetMouseButton(int button, bool down, Vector3 position)
		{
			buttonsRaw[button] = down;
		}

		// A touch is also mouse button 0, as on a device.
		internal static void SetTouch(bool down, Vector2 position)
		{
			touchRaw = down;
			touchRawPos = position;
			buttonsRaw[0] = down;
		}

		// The snapshot of this frame: what is held, and what changed since the last frame.
		internal static void NewFrame()
		{
			keysDown = new HashSet<KeyCode>(keysRaw);
			keysDown.ExceptWith(keys);
			keysUp = new HashSet<KeyCode>(keys);
			keysUp.ExceptWith(keysRaw);
			keys = new HashSet<KeyCode>(keysRaw);
			for (int i = 0; i < 3; i++)
			{
				buttonsDown[i] = buttonsRaw[i] && !buttons[i];
				buttonsUp[i] = !buttonsRaw[i] && buttons[i];
				buttons[i] = buttonsRaw[i];
			}
			bool wasTouching = touches > 0 && touch.phase != TouchPhase.Ended;
			// touchCount is at most 1 here, since only one touch is tracked; Unity reports one
			// touch per finger on the screen.
			touches = touchRaw || wasTouching ? 1 : 0;
			if (touchRaw)
			{
				touch.phase = !wasTouching ? TouchPhase.Began : (touch.position.x != touchRawPos.x || touch.position.y != touchRawPos.y ? TouchPhase.Moved : TouchPhase.Stationary);
			}
			else
			{
				touch.phase = TouchPhase.Ended;
			}
			touch.position = touchRawPos;
		}

		public static bool anyKey
		{
			get { return keys.Count > 0 || buttons[0] || buttons[1] || buttons[2]; }
		}

		public static int touchCount
		{
			get { return touches; }
		}

		public static Touch GetTouch(int index)
		{
			if (index >= touches)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return touch;
		}

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		public static bool GetKey(string name)
		{
			return keys.Contains(KeyFromName(name));
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetKeyDown(string name)
		{
			return keysDown.Contains(KeyFromName(name));
		}

		public static bool GetKeyUp(string name)
		{
			return keysUp.Contains(KeyFromName(name));
		}

		public static bool GetMouseButton(int button)
		{
			return buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return buttonsDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return buttonsUp[button];
		}

		// Unity's key names: "left", "right", "space", "left ctrl", "w", ...
		private static KeyCode KeyFromName(string name)
		{
			string n = name.Replace(" ctrl", "Control");
			if (n == "left" || n == "right" || n == "up" || n == "down")
			{
				n += "Arrow";
			}
			KeyCode key;
			// Only names whose KeyCode member is declared in this stub parse; any other name
			// throws here, even where Unity knows the key.
			if (!Enum.TryParse<KeyCode>(n.Replace(" ", ""), true, out key))
			{
				throw new ArgumentException("Input Key named: " + name + " is unknown");
			}
			return key;
		}
	}

	public struct Touch
	{
		public TouchPhase phase { get; internal set; }

		public Vector2 position { get; internal set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		L = 108,
		Q = 113,
		R = 114,
		V = 118,
		W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightControl = 305,
		LeftControl = 306
	}
}
