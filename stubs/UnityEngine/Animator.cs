// Stands in for Unity's UnityEngine.Animator: keeps the state played, the bools set and the speed; nothing animates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		// A state of the controller that ends by itself: after time seconds it goes on to next,
		// as a transition with an exit time does. The controller is editor-made data: the host sets it.
		[Serializable]
		public class StateExit
		{
			public string state;
			public string next;
			public float time;
		}

		public StateExit[] exits = new StateExit[0];

		[SerializeField]
		private float playSpeed = 1f;
		private string state = "";
		private float stateStart;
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

		// As in Unity, playing the state that is already playing does not restart it.
		public void Play(string stateName)
		{
			if (stateName == GetState())
			{
				return;
			}
			state = stateName;
			stateStart = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(GetState());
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

		// The state now: states whose time is over have gone on to their next one.
		private string GetState()
		{
			StateExit exit = GetExit(state);
			while (exit != null && Time.time - stateStart >= exit.time)
			{
				stateStart += exit.time;
				state = exit.next;
				exit = GetExit(state);
			}
			return state;
		}

		private StateExit GetExit(string stateName)
		{
			foreach (StateExit exit in exits)
			{
				if (exit.state == stateName)
				{
					return exit;
				}
			}
			return null;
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
