using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Marks content of a section that was laid out along a Curvy spline. GenerateSectionNew takes
	/// it out of its section, keeps it under the generator and lets DeleteObject remove it once the
	/// camera has passed; the spline plug-in itself is not part of the game.
	/// </summary>
	public class GenerateCurvy : ALTBehaviour
	{
	}
}
