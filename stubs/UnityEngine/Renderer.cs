// Stands in for Unity's UnityEngine.Renderer: a unit-sized sprite under its transform (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), 0f));
			}
		}
	}
}
