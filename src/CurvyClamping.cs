/*
 * Enum of three clamping modes, valued 0 to 2 in order.
 */
using UnityEngine;

public enum CurvyClamping
{
	Clamp,
	Loop,
	PingPong
}
