// Stands in for Unity's UnityEngine.Behaviour: a component that can be switched on and off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField]
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled != value)
				{
					isEnabled = value;
					OnEnabledChanged();
				}
			}
		}

		internal bool isActiveAndEnabled
		{
			get { return isEnabled && !destroyed && owner.activeInHierarchy; }
		}

		internal virtual void OnEnabledChanged()
		{
		}
	}
}
