// What the editor does when a scene is made: objects, panels, labels and buttons with their wiring.
using UnityEngine;

namespace LORVINEX.Host
{
	public static class Make
	{
		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
			}
			return go;
		}

		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		/// <summary>
		/// A screen under "UI Root", hidden until it is shown: its panel, the fade that UIBase plays
		/// on show and hide, and its script.
		/// </summary>
		public static T Panel<T>(GameObject uiRoot, string name) where T : Component
		{
			GameObject go = Child(uiRoot, name);
			go.SetActive(false);
			go.AddComponent<UIPanel>();
			TweenAlpha fade = go.AddComponent<TweenAlpha>();
			fade.from = 0f;
			fade.to = 1f;
			fade.duration = 0.2f;
			fade.enabled = false;
			return go.AddComponent<T>();
		}

		public static UILabel Label(GameObject parent, string name, string text)
		{
			UILabel label = Child<UILabel>(parent, name);
			label.text = text;
			return label;
		}

		/// <summary>
		/// A button whose tap sends methodName to target, as a button wired in the editor does.
		/// </summary>
		public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string methodName)
		{
			UIButton button = Child<UIButton>(parent, name);
			if (target != null)
			{
				button.onClick.Add(new EventDelegate(target, methodName));
			}
			return button;
		}

		/// <summary>
		/// A button whose tap sends methodName(argument) to target, as a button wired in the editor
		/// with its argument does.
		/// </summary>
		public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string methodName, object argument)
		{
			UIButton button = Button(parent, name, target, methodName);
			button.onClick[0].parameters = new object[] { argument };
			return button;
		}

		/// <summary>
		/// A box collider, width by height, its middle centerY above the object.
		/// </summary>
		public static BoxCollider2D Box(GameObject go, float width, float height, float centerY, bool trigger)
		{
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(width, height);
			box.center = new Vector2(0f, centerY);
			box.isTrigger = trigger;
			return box;
		}

		/// <summary>
		/// An animator controller's exit: state goes on to next after time seconds.
		/// </summary>
		public static Animator.StateExit Exit(string state, string next, float time)
		{
			Animator.StateExit exit = new Animator.StateExit();
			exit.state = state;
			exit.next = next;
			exit.time = time;
			return exit;
		}
	}
}
