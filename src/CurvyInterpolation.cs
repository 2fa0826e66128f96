/*
 * Enum of four interpolation kinds, valued 0 to 3 in order.
 */
using UnityEngine;

public enum CurvyInterpolation
{
	Linear,
	CatmulRom,
	TCB,
	Bezier
}
