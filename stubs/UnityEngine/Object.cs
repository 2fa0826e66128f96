// Stands in for Unity's UnityEngine.Object: name, the alive test, Destroy and Instantiate.
namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's base object, where a destroyed object tests false and equals null, Destroy
	/// hands the object to EngineHost with a removal time of now plus the delay, and Instantiate
	/// copies through Cloner.
	/// </summary>
	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null ? c.gameObject.name : objectName;
			}
			set
			{
				Component c = this as Component;
				if (c != null)
				{
					c.gameObject.name = value;
				}
				else
				{
					objectName = value;
				}
			}
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.destroyed;
		}

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj)
			{
				EngineHost.ScheduleDestroy(obj, Time.time + t);
			}
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Cloner.Clone(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
			t.position = position;
			t.localRotation = rotation;
			return copy;
		}

		// The real removal, run at the end of the frame.
		internal virtual void DestroyNow()
		{
			destroyed = true;
		}
	}
}
