///===========================================================================================
/// FSM's State base.
///===========================================================================================
using UnityEngine;

namespace TelmeLor.Framework.FSM
{
    /// <summary>
    /// Base class for a state; the FSM calls Enter once on entry, Update each frame while current,
    /// and Exit once on leaving.
    /// </summary>
    public abstract class State<T, ID>
	{
		protected T _owner;
		protected ID _id;
		
		protected FSM<T, ID> _fsmRef;

		///<summary>
		/// Sets the owner and set this id to the passed in id.
		///</summary>
		///<param name="id">Identifier.</param>
		///<param name="owner">Owner class.</param>
		public State(T owner, ID id)
		{
			_owner = owner;
			_id = id;
			// Stays null until an FSM accepts the state in AddState, so GetFSMRef returns null for
			// a state that was never added.
			_fsmRef = null;
		}
		
		/// <summary>
		/// Enter a new state. Call once when switch to this state.
		/// </summary>
		public abstract void Enter();
		
		/// <summary>
		/// Update is called once per frame.
		/// </summary>
		public abstract void Update();
		
		/// <summary>
		/// Leaving a state. Call once when leaving this state.
		/// </summary>
		public abstract void Exit();
		
		/// <summary>
		/// Gets the ID of this state.
		/// </summary>
		/// <returns>The ID.</returns>
		public ID GetID()
		{
			return _id;
		}

		/// <summary>
		/// Gets the owner of this state...may not be used, only if we need it.
		/// </summary>
		/// <returns>The owner.</returns>
		public T GetOwner()
		{
			return _owner;
		}
		
		/// <summary>
		/// Sets the reference to FSM that this state added to it.
		/// </summary>
		/// <param name="fsmRef">Fsm reference.</param>
		public void SetFSMRef(FSM<T, ID> fsmRef)
		{
			// Set by FSM.AddState; one state object keeps a reference to only one machine at a
			// time.
			_fsmRef = fsmRef;
		}
		
		/// <summary>
		/// Useful if you want to access FSM to switch state.
		/// </summary>
		/// <returns>The fsm reference.</returns>
		public FSM<T, ID> GetFSMRef()
		{
			return _fsmRef;
		}
	}
}
