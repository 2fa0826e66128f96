using System;
using UnityEngine;

namespace HTTP
{
	/// <summary>
	/// Delegate for Request.OnContentsChanged event.
	/// </summary>
	public delegate void ContentsChangedDelegate();
}
