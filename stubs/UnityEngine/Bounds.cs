// Stands in for Unity's UnityEngine.Bounds (an axis-aligned box).
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 center;
		private Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size
		{
			get { return extents * 2f; }
			set { extents = value * 0.5f; }
		}

		public Vector3 min
		{
			get { return center - extents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return center + extents; }
			set { SetMinMax(min, value); }
		}

		/// <summary>
		/// Public in Unity; private here.
		/// </summary>
		private void SetMinMax(Vector3 lo, Vector3 hi)
		{
			extents = (hi - lo) * 0.5f;
			center = lo + extents;
		}
	}
}
