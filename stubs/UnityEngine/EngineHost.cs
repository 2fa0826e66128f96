// Stands in for the Unity player's loop: the world, one frame step, scenes, prefabs and input feeding.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal class Invocation
		{
			internal MonoBehaviour target;
			internal string methodName;
			internal float time;
			internal int frame;

			internal Invocation(MonoBehaviour target, string methodName, float time)
			{
				this.target = target;
				this.methodName = methodName;
				this.time = time;
				frame = Time.frameCount;
			}
		}

		private class PendingDestroy
		{
			internal Object obj;
			internal float time;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static bool buildingPrefab;
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static List<AsyncOperation> loads = new List<AsyncOperation>();
		private static List<PendingDestroy> destroys = new List<PendingDestroy>();

		public static bool QuitRequested { get; internal set; }

		public static void Reset(string prefsPath)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			scenes.Clear();
			prefabs.Clear();
			loads.Clear();
			destroys.Clear();
			buildingPrefab = false;
			QuitRequested = false;
			Time.time = 0f;
			Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.deltaTime = 0f;
			Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Input.Clear();
			Physics2D.Clear();
			Resources.Clear();
			PlayerPrefs.Load(prefsPath);
		}

		// One frame, in Unity's order.
		public static void Step()
		{
			Time.unscaledDeltaTime = Time.FrameLength;
			Time.deltaTime = Time.FrameLength * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += Time.FrameLength;
			Time.frameCount++;
			Input.NewFrame();
			foreach (AsyncOperation op in loads.ToArray())
			{
				loads.Remove(op);
				op.Finish();
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
				{
					mb.started = true;
					System.Collections.IEnumerator routine = Scripts.Call(mb, "Start") as System.Collections.IEnumerator;
					if (routine != null)
					{
						mb.StartCoroutine(routine);
					}
				}
			}
			// Unity calls FixedUpdate zero or more times a frame on a fixed timestep; this stub
			// calls it exactly once per Step, just before Update.
			CallStarted("FixedUpdate");
			CallStarted("Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.frame < Time.frameCount && i.time <= Time.time && invokes.Remove(i) && i.target)
				{
					Scripts.Call(i.target, i.methodName);
				}
			}
			ResumeCoroutines(false);
			CallStarted("LateUpdate");
			// Unity simulates 2D physics and sends collision and trigger messages in its
			// fixed-timestep loop, before Update; here bodies move and those messages go out after
			// LateUpdate.
			Physics2D.Step();
			ResumeCoroutines(true);
			foreach (PendingDestroy d in destroys.ToArray())
			{
				if (d.time <= Time.time)
				{
					destroys.Remove(d);
					d.obj.DestroyNow();
				}
			}
			behaviours.RemoveAll(delegate(MonoBehaviour mb) { return mb.destroyed; });
		}

		private static void CallStarted(string method)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && mb.isActiveAndEnabled)
				{
					Scripts.Call(mb, method);
				}
			}
		}

		private static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.Ready(endOfFrame))
				{
					c.Run();
				}
			}
			coroutines.RemoveAll(delegate(Coroutine c) { return c.done; });
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			PendingDestroy d = new PendingDestroy();
			d.obj = obj;
			d.time = time;
			destroys.Add(d);
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void BeginPrefab()
		{
			buildingPrefab = true;
		}

		public static void EndPrefab()
		{
			buildingPrefab = false;
		}

		public static void RegisterPrefab(string path, GameObject prefab)
		{
			prefabs[path] = prefab;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Input.SetKey(key, down);
		}

		public static void SetMouseButton(int button, bool down, Vector3 position)
		{
			Input.SetMouseButton(button, down, position);
		}

		public static void SetTouch(bool down, Vector2 position)
		{
			Input.SetTouch(down, position);
		}
	}
}
