/*
 * Minimal use of the FSM framework. It creates an FSM owned by this component, registers off and
 * on states, starts in off, updates the current state each frame, and toggles between on and off
 * when A is pressed. The on state calls the owner's doSomething on every update, while off does
 * nothing.
 */
using UnityEngine;
using TelmeLor.Framework.FSM;


public class MainControllerStub : MonoBehaviour {

    FSM<MainControllerStub, MainControllerStates> _mainControllerFSM;

	// Use this for initialization
	void Start () {
        _mainControllerFSM = new FSM<MainControllerStub, MainControllerStates>(this);
        initFSM();
	}

    void initFSM()
    {
        off offState = new off(this, MainControllerStates.off);
        on onState = new on(this, MainControllerStates.on);
        // offState1 is an on instance with the on ID, the same ID as onState.
        on offState1 = new on(this, MainControllerStates.on);

        _mainControllerFSM.AddState(offState);
        _mainControllerFSM.AddState(onState);
        _mainControllerFSM.AddState(offState1);

        // The start state is passed only after every state has been added.
        _mainControllerFSM.InitializeFSM(offState);
    }

	// Update is called once per frame
	void Update () {
        // The current state updates before the key check, so a state switched to here first
        // updates on the next frame.
        _mainControllerFSM.Update();
        if (Input.GetKeyDown(KeyCode.A))
        {
            if (_mainControllerFSM.GetCurrentStateID() == MainControllerStates.off)
            {
                _mainControllerFSM.SwitchState(MainControllerStates.on);
            }
            else if (_mainControllerFSM.GetCurrentStateID() == MainControllerStates.on)
            {
                _mainControllerFSM.SwitchState(MainControllerStates.off);
            }
        }
	}

    public enum MainControllerStates
    {
        on,
        off,
        /// <summary>
        /// No state class is registered for kill, so the A toggle never leads to it.
        /// </summary>
        kill
    }

    public void doSomething()
    {

    }

    /// <summary>
    /// default
    /// </summary>
    public class on : State<MainControllerStub, MainControllerStates>
    {
        /// <summary>
        /// The base constructor stores the owner that Update reaches through _owner.
        /// </summary>
        public on(MainControllerStub owner, MainControllerStates state) : base(owner, state) { }

        public override void Enter()
        {
            
        }
        public override void Exit()
        {
           
        }
        public override void Update()
        {
            _owner.doSomething();
        } 
    }

    public class off : State<MainControllerStub, MainControllerStates>
    {
        public off(MainControllerStub owner, MainControllerStates state) : base(owner, state) 
        {
        }
        public override void Enter()
        {
            
        }
        public override void Exit()
        {
            
        }
        public override void Update()
        {
            
        } 
    }
}
