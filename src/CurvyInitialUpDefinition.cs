/*
 * Enum of two up-definition choices; ControlPoint is 0, the default.
 */
using UnityEngine;

public enum CurvyInitialUpDefinition
{
	ControlPoint,
	MinAxis
}
