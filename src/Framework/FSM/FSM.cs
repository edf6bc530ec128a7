///===========================================================================================
/// Finite State Machine - FSM.
/// Must add states to the FSM, before the update call.
///===========================================================================================
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Framework.FSM
{
	/// <summary>
	/// Generic state machine that owns a list of states and runs only the current one; it does
	/// nothing until InitializeFSM has been called with an added state.
	/// </summary>
	public class FSM<T, ID>
	{
		private T _owner;
		private State<T, ID> _currentState;
		private State<T, ID> _previousState;
		private List<State<T, ID>> _states;
		private bool _initialized;
		private bool _inSwitch;

		/// <summary>
		/// Initializes a new instance of the <see cref="FSM{T, ID}"/> class.
		/// The owner will be pass to states, and allow them to have access to the owner.
		/// </summary>
		/// <param name="owner">the owner of this FSM.</param>
		public FSM(T owner)
		{
			_owner 			= owner;
			_currentState 	= null;
			_previousState 	= null;
			_states 		= new List<State<T, ID>>();
			_initialized    = false;
			_inSwitch		= false;
		}

		/// <summary>
		/// Adds the state. 
		/// Must call this before calling any update or switch method.
		/// </summary>
		/// <param name="newState">New state.</param>
		public void AddState(State<T, ID> newState)
		{
			// Both the instance and the ID must be new; a duplicate is silently ignored and gets
			// no FSM reference.
			if(!_states.Contains(newState) && getStateWithID(newState.GetID()) == null)
			{
				_states.Add(newState);
				newState.SetFSMRef(this);
			}
			else
			{
			}
		}

		/// <summary>
		/// Call the Update of the current state, if it is in a switching mode, no update call.
		/// </summary>
		public void Update()
		{
			// Before initialization there is no current state, so updates are skipped.
			if(!_initialized) return;

			if(_currentState != null && !_inSwitch)
			{
				_currentState.Update();
			}
		}

		/// <summary>
		/// Switches the state. The state must be added before switching. Otherwise, no action.
		/// Trigger the exit call of the previous state, and enter call of the new state.
		/// </summary>
		/// <param name="newState">New state.</param>
		public void SwitchState(State<T, ID> newState)
		{
			// The state is not added, ignore.
			if(!_states.Contains(newState))
			{
				return;
			}

			if(!_initialized) return;

			// While the flag is set, Update calls made during Exit or Enter skip the state update.
			_inSwitch = true;

			_previousState = _currentState;
			// After initialization _currentState is never null, so this Exit call always has a
			// state to run on.
			_previousState.Exit();

			_currentState = newState;
			_currentState.Enter();

			_inSwitch = false;
		}

		/// <summary>
		/// Switches the state.  The state must be added before switching. Otherwise, no action.
		/// Trigger the exit call of the previous state, and enter call of the new state.
		/// </summary>
		/// <param name="newStateID">ID of the new state.</param>
		public void SwitchState(ID newStateID)
		{
			if(!_initialized) return;

			State<T, ID> newState = getStateWithID(newStateID);
			
			if(newState == null)
			{
				// Do not switch the state, it has not been added yet.
				return;
			}
			
			// Return, if its switching to the same state.
			if(EqualityComparer<ID>.Default.Equals(_currentState.GetID(), newStateID))
			{
				return;
			}

			_previousState = _currentState;
			_previousState.Exit();

			_currentState = newState;
			_currentState.Enter();
		}

		// Gets the speicifed state with ID.
		private State<T, ID> getStateWithID(ID stateID)
		{
			State<T, ID> state = null;
			
			// The loop does not stop at a match, so with duplicates the last one found would win;
			// AddState prevents duplicates.
			foreach(State<T, ID> s in _states)
			{
				// State exist.
				if(EqualityComparer<ID>.Default.Equals(s.GetID(), stateID))
					state = s;
			}
			
			return state;
		}
		
		/// <summary>
		/// Gets the current state.
		/// </summary>
		/// <returns>The current state.</returns>
		private State<T, ID> GetCurrentState()
		{
			return _currentState;
		}

		/// <summary>
		/// Gets the previous state.
		/// </summary>
		/// <returns>The previous state.</returns>
		private State<T, ID> GetPreviousState()
		{
			return _previousState;
		}

		/// <summary>
		/// Gets the previous state id.
		/// Since the previous state attribute is private, allow user to access previous id.
		/// This is useful when one of the state just want to return to the previous state.
		/// </summary>
		public ID GetPreviousStateID()
		{
			// Before any switch has happened the previous state is null, and this call throws.
			return GetPreviousState().GetID();
		}
		
		/// <summary>
		/// Gets the current state id.
		/// </summary>
		public ID GetCurrentStateID()
		{
			return GetCurrentState().GetID();
		}
		
		/// <summary>
		/// Initializes the FSM with the provided state.
		/// Once initialized, states can be add, but update call won't be trigger.
		/// </summary>
		/// <param name="startState">The start state.</param>
		public void InitializeFSM(State<T, ID> startState)
		{
			// A start state that was not added leaves the FSM uninitialized, so every Update and
			// SwitchState call stays a no-op.
			if(_states.Contains(startState))
			{
				// Set as initialized, and set the current to the start state.
				_initialized = true;
				_currentState = startState;
				_currentState.Enter();
			}
			else
			{
				// Do not initialized, since the state is not added yet.
			}
		}
	}
}
