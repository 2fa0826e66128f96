/*
 * Enum of three swirl kinds; None is 0, so it's the default.
 */
using UnityEngine;

public enum CurvyOrientationSwirl
{
	None,
	Segment,
	Spline
}
