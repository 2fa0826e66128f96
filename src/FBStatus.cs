/*
 * Enum of four status values, 0 to 3; NotReady is the default.
 */
using UnityEngine;

public enum FBStatus
{
	NotReady,
	Ready,
	InitCalled,
	LoggedIn
}
