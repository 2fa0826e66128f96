/*
 * Enum of two clone modes; CloneIndividual is 0 and the default.
 */
using UnityEngine;

public enum SplinePathCloneBuilderMode
{
	CloneIndividual,
	CloneGroup
}
