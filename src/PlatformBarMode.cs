/*
 * Enum of three bar modes; Null is 0 and the default value.
 */
using UnityEngine;

public enum PlatformBarMode
{
	Null,
	LoggedOut,
	LoggedIn
}
