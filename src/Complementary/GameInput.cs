/*
 * Central input hub: one handler object per action, continuous value and event kind, stored in
 * arrays indexed by the integer value of its enum and reached through static wrappers that route
 * to the singleton Instance. InitOnce creates and fills the arrays. It must run before the first
 * Update or query, since the arrays are created nowhere else. Each frame Update advances the
 * action and value handlers, events run only when fired, and a query on an empty slot returns
 * false, zero or default.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class GameInput : SingletonMonoBase<GameInput>
    {
        /// <summary>
        /// Each array is sized to its enum's member count in InitOnce. A slot stays null for any
        /// member that gets no handler there, and every accessor below tolerates that null.
        /// </summary>
        InputActionBase[] _actions;
        InputValueBase[] _values;
        InputEventBase[] _events;  
      
        public GameInput()
        {
        }

        public override void InitOnce()
        {
            // The guard keeps a second InitOnce call from replacing the handlers and discarding
            // their state; base.InitOnce is still called on every entry.
            if (!isInitOnceDone)
            {
                // The length is the number of declared enum values, so indexing by (int)value
                // relies on the members being numbered 0 to count-1 with no gaps.
                _actions = new InputActionBase[System.Enum.GetValues(typeof(InputActionType)).Length];
                _actions[(int)InputActionType.Start] = new InputActionStart();          
				_actions[(int)InputActionType.Pause] = new InputActionPause();
				_actions[(int)InputActionType.Confirm] = new InputActionConfirm();
				_actions[(int)InputActionType.Cancel] = new InputActionCancel();
				_actions[(int)InputActionType.Boost] = new InputActionBoost();
                
				_actions[(int)InputActionType.TrickLeft] = new InputActionTrickLeft();
                _actions[(int)InputActionType.TrickRight] = new InputActionTrickRight();
                
				// The four navigation directions share one class and the same two numeric
				// arguments. Each differs only in its button pair: the D-pad direction and the
				// matching left-stick direction.
				_actions[(int)InputActionType.NavigationLeft] = new InputActionNavigation(0.4f, 0.2f, new TelmeLor.Framework.UniButtonCode[] { TelmeLor.Framework.UniButtonCode.DPadLeft, TelmeLor.Framework.UniButtonCode.LStickLeft });
                _actions[(int)InputActionType.NavigationRight] = new InputActionNavigation(0.4f, 0.2f, new TelmeLor.Framework.UniButtonCode[] { TelmeLor.Framework.UniButtonCode.DPadRight, TelmeLor.Framework.UniButtonCode.LStickRight });
                _actions[(int)InputActionType.NavigationUp] = new InputActionNavigation(0.4f, 0.2f, new TelmeLor.Framework.UniButtonCode[] { TelmeLor.Framework.UniButtonCode.DPadUp, TelmeLor.Framework.UniButtonCode.LStickUp });
                _actions[(int)InputActionType.NavigationDown] = new InputActionNavigation(0.4f, 0.2f, new TelmeLor.Framework.UniButtonCode[] { TelmeLor.Framework.UniButtonCode.DPadDown, TelmeLor.Framework.UniButtonCode.LStickDown });

                _values = new InputValueBase[System.Enum.GetValues(typeof(InputValueType)).Length];
                // The bool selects the side: true builds the left-hand handler, false the
                // right-hand one.
                _values[(int)InputValueType.LeftTargetDirection] = new InputValueTargetDirection(true);
                _values[(int)InputValueType.RightTargetDirection] = new InputValueTargetDirection(false);
                _values[(int)InputValueType.LeftTargetMagnitude] = new InputValueTargetMagnitude(true);
                _values[(int)InputValueType.RightTargetMagnitude] = new InputValueTargetMagnitude(false);

                _events = new InputEventBase[System.Enum.GetValues(typeof(InputEventType)).Length];
                _events[(int)InputEventType.ObstacleVibration] = new InputEventObstacleVibration();
            }

            base.InitOnce();
        }

        /// <summary>
        /// Unity calls this each frame. Every action is advanced before any value, each with the
        /// frame's Time.deltaTime, and empty slots are skipped; _events is never iterated here.
        /// </summary>
        protected virtual void Update() {
            for (int i = 0; i < _actions.Length; ++i) {
                if (_actions[i] != null) {
                    _actions[i].Update(Time.deltaTime);
                }
            }
            for (int i = 0; i < _values.Length; ++i) {
                if (_values[i] != null) {
                    _values[i].Update(Time.deltaTime);
                }
            }
        }

        /// <summary>
        /// All action queries share this shape: the enum value indexes the array directly with no
        /// range check, and an empty slot reports false.
        /// </summary>
        public bool GetActionInternal(InputActionType actionType) {
            if (_actions[(int)actionType] != null) {
                return _actions[(int)actionType].GetAction();
            }
            return false;
        }

        public bool GetActionOnInternal(InputActionType actionType) {
            if (_actions[(int)actionType] != null) {
                return _actions[(int)actionType].GetActionOn();
            }
            return false;
        }

        public bool GetActionOffInternal(InputActionType actionType) {
            if (_actions[(int)actionType] != null) {
                return _actions[(int)actionType].GetActionOff();
            }
            return false;
        }

        public bool GetActionHoldInternal(InputActionType actionType) {
            if (_actions[(int)actionType] != null) {
                return _actions[(int)actionType].GetActionHold();
            }
            return false;
        }

        public bool GetActionIntervalHoldInternal(InputActionType actionType) {
            if (_actions[(int)actionType] != null) {
                return _actions[(int)actionType].GetActionIntervalHold();
            }
            return false;
        }

        public void ResetActionInternal(InputActionType actionType) {
            if (_actions[(int)actionType] != null) {
                _actions[(int)actionType].Reset();
            }
        }

        /// <summary>
        /// The handler's value comes back boxed and is cast to T, so T must be exactly its type,
        /// such as Vector2 for the direction values or float for the magnitude values. An empty
        /// slot gives default(T).
        /// </summary>
        public T GetValueInternal<T>(InputValueType valueType) {
            if (_values[(int)valueType] != null) {
                return _values[(int)valueType].GetValue<T>();
            }
            return default(T);
        }

        public float GetValueFloatInternal(InputValueType valueType) {
            if (_values[(int)valueType] != null) {
                return _values[(int)valueType].GetValueFloat();
            }
            return 0.0f;
        }

        public Vector2 GetValueVector2Internal(InputValueType valueType) {
            if (_values[(int)valueType] != null) {
                return _values[(int)valueType].GetValueVector2();
            }
            return Vector2.zero;
        }

        public void ResetValueInternal(InputValueType valueType) {
            if (_values[(int)valueType] != null) {
                _values[(int)valueType].Reset();
            }
        }

        public void FireEventInternal(InputEventType eventType) {
            if (_events[(int)eventType] != null) {
                _events[(int)eventType].Fire();
            }
        }

        /// <summary>
        /// Pausing goes through InputValueBase.Pause, which reacts only when the pause flag
        /// actually changes, so repeated calls with the same flag do nothing.
        /// </summary>
        public void PauseValueInternal(InputValueType valueType, bool isPause) {
            if (_values[(int)valueType] != null) {
                _values[(int)valueType].Pause(isPause);
            }
        }

        // Static methods that wraps instance methods for convenient calling
        
        public static bool GetAction(InputActionType actionType) {
            return Instance.GetActionInternal(actionType);
        }

        public static bool GetActionOn(InputActionType actionType) {
            return Instance.GetActionOnInternal(actionType);
        }

        public static bool GetActionOff(InputActionType actionType) {
            return Instance.GetActionOffInternal(actionType);
        }
        
        public static bool GetActionHold(InputActionType actionType) {
            return Instance.GetActionHoldInternal(actionType);
        }
        
        public static bool GetActionIntervalHold(InputActionType actionType) {
            return Instance.GetActionIntervalHoldInternal(actionType);
        }
        
        public static void ResetAction(InputActionType actionType) {
            Instance.ResetActionInternal(actionType);
        }

        public static T GetValue<T>(InputValueType valueType) {
            return Instance.GetValueInternal<T>(valueType);
        }
        
        public static void ResetValue(InputValueType valueType) {
            Instance.ResetValueInternal(valueType);
        }

        /// <summary>
        /// These shortcuts fix the value type, so callers need not pick a generic argument.
        /// Directions return the state InputValueTargetDirection kept from its last Update.
        /// </summary>
        public static Vector2 GetLeftTargetDirection() {
            return Instance.GetValueVector2Internal(InputValueType.LeftTargetDirection);
        }

        public static Vector2 GetRightTargetDirection() {
            return Instance.GetValueVector2Internal(InputValueType.RightTargetDirection);
        }

        /// <summary>
        /// Magnitudes are read from the stick at call time rather than from per-frame state.
        /// </summary>
        public static float GetLeftTargetMagnitude() {
            return Instance.GetValueFloatInternal(InputValueType.LeftTargetMagnitude);
        }

        public static float GetRightTargetMagnitude() {
            return Instance.GetValueFloatInternal(InputValueType.RightTargetMagnitude);
        }

        /// <summary>
        /// Only the two direction handlers are paused; the magnitude handlers keep reading the
        /// sticks.
        /// </summary>
        public static void PauseTargetDirection(bool isPause) {
            Instance.PauseValueInternal(InputValueType.LeftTargetDirection, isPause);
            Instance.PauseValueInternal(InputValueType.RightTargetDirection, isPause);
        }

        public static void FireEvent(InputEventType eventType) {
            Instance.FireEventInternal(eventType);
        }

    }
}
