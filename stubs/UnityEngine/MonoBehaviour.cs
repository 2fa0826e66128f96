// Stands in for Unity's UnityEngine.MonoBehaviour: script life cycle, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		private bool onEnabled;

		// The object became active: Awake once, then OnEnable if enabled.
		internal void Wake()
		{
			if (destroyed || !owner.activeInHierarchy)
			{
				return;
			}
			if (!awoken)
			{
				awoken = true;
				Scripts.Call(this, "Awake");
			}
			if (enabled && !onEnabled && !destroyed && owner.activeInHierarchy)
			{
				onEnabled = true;
				Scripts.Call(this, "OnEnable");
			}
		}

		// The object became inactive: OnDisable, and its coroutines stop.
		internal void Sleep()
		{
			Disable();
			StopAllCoroutines();
		}

		private void Disable()
		{
			if (onEnabled)
			{
				onEnabled = false;
				Scripts.Call(this, "OnDisable");
			}
		}

		internal override void OnEnabledChanged()
		{
			if (!owner.live || !owner.activeInHierarchy)
			{
				return;
			}
			if (enabled)
			{
				Wake();
			}
			else
			{
				Disable();
			}
		}

		internal override void OnRemoved()
		{
			Disable();
			StopAllCoroutines();
			EngineHost.invokes.RemoveAll(delegate(EngineHost.Invocation i) { return i.target == this; });
			if (awoken)
			{
				Scripts.Call(this, "OnDestroy");
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = Scripts.Pick(this, methodName, value, true);
			object routine = m == null ? null : Scripts.Run(this, m, value);
			if (!(routine is IEnumerator))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)routine, methodName);
		}

		private Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (!owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineHost.coroutines.Add(c);
			c.Run();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost.coroutines)
			{
				if (c.owner == this && c.methodName == methodName)
				{
					c.done = true;
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost.coroutines)
			{
				if (c.owner == this)
				{
					c.done = true;
				}
			}
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.Invocation(this, methodName, Time.time + time));
		}
	}
}
