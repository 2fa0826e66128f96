// Stands in for Unity's UnityEngine.Coroutine: a script's IEnumerator stepped once per wait.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		private IEnumerator routine;
		private object wait;
		private int waitFrame;
		private float waitUntil;
		private Coroutine waiter;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		// Runs up to the next yield (or the end).
		internal void Run()
		{
			while (!done)
			{
				bool more;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					more = false;
				}
				if (!more || done)
				{
					Finish(more);
					return;
				}
				object y = routine.Current;
				if (y is IEnumerator)
				{
					y = owner.StartCoroutine((IEnumerator)y);
				}
				Coroutine inner = y as Coroutine;
				if (inner != null && inner.done)
				{
					continue;
				}
				wait = y;
				waitFrame = Time.frameCount;
				WaitForSeconds ws = y as WaitForSeconds;
				waitUntil = ws != null ? Time.time + ws.seconds : 0f;
				if (inner != null)
				{
					inner.waiter = this;
				}
				return;
			}
		}

		// A coroutine that ran to its end wakes the one waiting for it.
		private void Finish(bool stopped)
		{
			done = true;
			if (!stopped && waiter != null && !waiter.done)
			{
				waiter.Run();
			}
		}

		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || Time.frameCount <= waitFrame)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.time >= waitUntil;
			}
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).done;
			}
			if (wait is AsyncOperation)
			{
				return ((AsyncOperation)wait).isDone;
			}
			if (wait is WWW)
			{
				return ((WWW)wait).isDone;
			}
			return true;
		}
	}
}
