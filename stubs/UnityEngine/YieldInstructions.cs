// Stands in for Unity's yield instructions: YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A scene load: its build runs on the next frame, then it is done.
	public class AsyncOperation : YieldInstruction
	{
		internal Action build;
		private bool done;

		public bool isDone
		{
			get { return done; }
		}

		public float progress
		{
			get { return done ? 1f : 0f; }
		}

		internal void Finish()
		{
			done = true;
			if (build != null)
			{
				build();
			}
		}
	}
}
