// Stands in for Unity's UnityEngine.Animator: keeps the state played, the bools set and the speed; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		[SerializeField]
		private float playSpeed = 1f;
		private string state = "";
		private Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public float speed
		{
			get { return playSpeed; }
			set { playSpeed = value; }
		}

		// States switch at once here, so the animator is never mid-transition.
		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public void Play(string stateName)
		{
			state = stateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(state);
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool v;
			return bools.TryGetValue(name, out v) && v;
		}
	}

	public struct AnimatorStateInfo
	{
		private string stateName;

		internal AnimatorStateInfo(string stateName)
		{
			this.stateName = stateName;
		}

		// The state's name, alone or after its layer ("Base Layer.Run").
		public bool IsName(string name)
		{
			return name == stateName || name == "Base Layer." + stateName;
		}
	}
}
