// Stands in for Unity's UnityEngine.Rigidbody2D: velocity and gravity moving its object each frame.
namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		[SerializeField]
		private float gravity = 1f;
		private Vector2 v;
		private bool sleeping;

		public float gravityScale
		{
			get { return gravity; }
			set { gravity = value; }
		}

		// A non-zero velocity wakes the body, as in Box2D.
		public Vector2 velocity
		{
			get { return v; }
			set
			{
				v = value;
				if (v.x != 0f || v.y != 0f)
				{
					sleeping = false;
				}
			}
		}

		public void Sleep()
		{
			sleeping = true;
		}

		public void WakeUp()
		{
			sleeping = false;
		}

		internal void Integrate(float dt)
		{
			if (sleeping)
			{
				return;
			}
			v.x += Physics2D.gravity.x * gravity * dt;
			v.y += Physics2D.gravity.y * gravity * dt;
			transform.position = transform.position + new Vector3(v.x * dt, v.y * dt);
		}
	}
}
