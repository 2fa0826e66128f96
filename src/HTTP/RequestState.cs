using System;
using UnityEngine;

namespace HTTP
{
	/// <summary>
	/// Enum of ready states, similar to those used by XMLHttpRequest in javascript.
	/// </summary>
	public enum RequestState
	{
		/// <summary>
		/// Values 0 to 2 are explicit, so reordering members keeps numeric meanings.
		/// </summary>
		Waiting = 0,
		Reading = 1,
		Done = 2,
	}
}
