// Stands in for Unity's UnityEngine.Camera: no rendering, only its settings and Camera.main.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		[SerializeField]
		private float size = 5f;

		public float orthographicSize
		{
			get { return size; }
			set { size = value; }
		}

		// The first enabled camera tagged "MainCamera" on an active scene object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.objects)
				{
					if (go.live && go.CompareTag("MainCamera"))
					{
						Camera cam = go.GetComponent<Camera>();
						if (cam != null && cam.isActiveAndEnabled)
						{
							return cam;
						}
					}
				}
				return null;
			}
		}
	}
}
