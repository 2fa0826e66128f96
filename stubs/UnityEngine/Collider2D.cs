// Stands in for Unity's 2D colliders: Collider2D, BoxCollider2D (an axis-aligned box) and PhysicsMaterial2D.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[SerializeField]
		private bool trigger;
		[SerializeField]
		private PhysicsMaterial2D material;

		public bool isTrigger
		{
			get { return trigger; }
			set { trigger = value; }
		}

		public PhysicsMaterial2D sharedMaterial
		{
			get { return material; }
			set { material = value; }
		}

		// The body this collider moves with: on its object or a parent.
		internal Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
					if (rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get { return GetBounds(); }
		}

		// World box of the shape; a plain Collider2D has none.
		internal virtual Bounds GetBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		[SerializeField]
		private Vector2 boxSize = new Vector2(1f, 1f);
		[SerializeField]
		private Vector2 boxCenter;

		public Vector2 size
		{
			get { return boxSize; }
			set { boxSize = value; }
		}

		public Vector2 center
		{
			get { return boxCenter; }
			set { boxCenter = value; }
		}

		internal override Bounds GetBounds()
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.position + new Vector3(boxCenter.x * s.x, boxCenter.y * s.y);
			return new Bounds(c, new Vector3(System.Math.Abs(boxSize.x * s.x), System.Math.Abs(boxSize.y * s.y), 0f));
		}
	}

	public sealed class PhysicsMaterial2D : Object
	{
	}
}
