// Stands in for Unity's UnityEngine.Component: a part of a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public Renderer renderer
		{
			get { return owner.GetComponent<Renderer>(); }
		}

		public AudioSource audio
		{
			get { return owner.GetComponent<AudioSource>(); }
		}

		public Rigidbody2D rigidbody2D
		{
			get { return owner.GetComponent<Rigidbody2D>(); }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponents<T>()
		{
			return owner.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value)
		{
			owner.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			OnRemoved();
			destroyed = true;
			owner.components.Remove(this);
		}

		// Called just before a component leaves the world (MonoBehaviour: OnDisable, OnDestroy).
		internal virtual void OnRemoved()
		{
		}
	}
}
