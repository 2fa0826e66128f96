/*
 * Enum of three orientation kinds; None is 0, the default value.
 */
using UnityEngine;

public enum CurvyOrientation
{
	None,
	Tangent,
	ControlPoints
}
