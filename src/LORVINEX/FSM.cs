using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Finite state machine keyed by state name, with enter/update/exit callbacks (any may be
	/// null). The default state is entered on the first Update unless a state was set before.
	/// </summary>
	public class FSM
	{
		private class State
		{
			public FSMStateEventDg enter;
			public FSMStateEventDg update;
			public FSMStateEventDg exit;
		}

		private Dictionary<string, State> states = new Dictionary<string, State>();
		private string currentState = string.Empty;
		private string previousState = string.Empty;
		private string defaultState = string.Empty;

		public void AddState(string name, FSMStateEventDg enter, FSMStateEventDg update, FSMStateEventDg exit, bool isDefault = false)
		{
			State s = new State();
			s.enter = enter;
			s.update = update;
			s.exit = exit;
			states[name] = s;

			if (isDefault)
			{
				defaultState = name;
			}
		}

		/// <summary>
		/// Exits the current state and enters the named one; without force, setting the current
		/// state again does nothing.
		/// </summary>
		public void SetState(string name, bool force = false)
		{
			if (!force && name == currentState)
				return;

			State next;
			if (!states.TryGetValue(name, out next))
			{
				Util.LogWarning("FSM::SetState unknown state " + name);
				return;
			}

			State prev;
			if (states.TryGetValue(currentState, out prev) && prev.exit != null)
			{
				prev.exit();
			}

			previousState = currentState;
			currentState = name;

			if (next.enter != null)
			{
				next.enter();
			}
		}

		public string GetCurrentState()
		{
			return currentState;
		}

		public string GetPreviousState()
		{
			return previousState;
		}

		public bool IsEmpty()
		{
			return states.Count == 0;
		}

		public void Update()
		{
			if (currentState.Length == 0 && defaultState.Length > 0)
			{
				SetState(defaultState);
			}

			State s;
			if (states.TryGetValue(currentState, out s) && s.update != null)
			{
				s.update();
			}
		}
	}
}
