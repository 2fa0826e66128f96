/*
 * Tags a GameObject with a ResourcesType and an include flag, included by default.
 */
using UnityEngine;

namespace LORVINEX
{
	public class SaveToResources : MonoBehaviour 
	{

		public ResourcesType type;
		public bool 		include = true;
	}
}
