/*
 * Declares an empty component with no behaviour of its own.
 */
using UnityEngine;

namespace LORVINEX
{
	public class QualityDisable : ALTBehaviour
	{
	}
}
