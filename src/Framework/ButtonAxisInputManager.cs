/*
 * Maps abstract button and axis codes onto Unity joystick input for controller indices 0–4. An
 * axis query goes from _uniAxisMap to an axis column, then to the controller's axis name in
 * _joystickAxisTable, then to Input.GetAxis. A button query first checks _uniAnalogButtonMap:
 * codes found there are built from an axis passing a threshold, with press state kept per
 * controller. Every other code goes through _uniDigitalButtonMap to a KeyCode in
 * _joystickDigitalButtonTable. UpdateAnalogButton must run once per frame so the axis-built
 * buttons can report presses and releases.
 */
using System;
using UnityEngine;


namespace TelmeLor.Framework
{
    public class ButtonAxisInputManager
    {
        /// <summary>
        /// Describes how an abstract axis reads a joystick axis. axisNum is the column in
        /// _joystickAxisTable, and a negative value means unmapped. isReversed flips the sign, and
        /// needNormalized remaps the value into [0, 1].
        /// </summary>
        class Axis
        {
            public int  axisNum;
            public bool isReversed;
            public bool needNormalized;

            public Axis(int axisNum, bool isReversed) : this(axisNum, isReversed, false)
            {
            }
            
            public Axis(int axisNum, bool isReversed, bool needNormalized)
            {
                this.axisNum = axisNum;
                this.isReversed = isReversed;
                this.needNormalized = needNormalized;
            }
        }
        
        /// <summary>
        /// Turns one axis into a button that is pressed when the axis goes past threshould in the
        /// chosen direction. Each array has one slot per controller (5), matching
        /// IsControllerNumValid. current and previous hold the last two samples, and requested
        /// marks the controllers whose state is sampled.
        /// </summary>
        class AnalogButtonData
        {
            public UniAxisCode axisCode;
            public bool isPositive;
            public float threshould;
            public bool[] current;
            public bool[] previous;
            public bool[] requested;

            /// <summary>
            /// The default threshold is 0.9. With isPositive true, the button is down for an axis
            /// value of 0.95 but not for 0.85.
            /// </summary>
            public AnalogButtonData(UniAxisCode axisCode, bool isPositive) : this(axisCode, isPositive, 0.9f)
            {
            }
            
            public AnalogButtonData(UniAxisCode axisCode, bool isPositive, float threshould)
            {
                this.axisCode   = axisCode;
                this.isPositive = isPositive;
                this.threshould = threshould;
                current         = new bool[5];
                previous        = new bool[5];
                requested       = new bool[5];
            }

            /// <summary>
            /// Samples only controllers that have been queried at least once. It shifts current
            /// into previous first, so the Down/Up getters see the change between two consecutive
            /// calls.
            /// </summary>
            public void Update()
            {
                for (int i = 0; i < 5; ++i)
                {
                    if (!requested[i])
                        continue;
                    
                    float axis = UniInputManager.Instance.ButtonAxisInput.GetAxis(axisCode, i);

                    previous[i] = current[i];
                    // The comparison is strict: with isPositive false and threshould 0.9, an axis
                    // of -0.95 counts as pressed but exactly -0.9 does not.
                    current[i]  = isPositive ? axis > threshould : axis < -threshould;
                }
            }

            /// <summary>
            /// Querying turns on sampling for this controller. Until the next Update the state is
            /// still the initial false, so the very first query for a controller returns false.
            /// </summary>
            public bool GetButton(int controllerNum)
            {
                if (!requested[controllerNum])
                    requested[controllerNum] = true;
                
                return current[controllerNum];
            }
            
            public bool GetButtonDown(int controllerNum)
            {
                if (!requested[controllerNum])
                    requested[controllerNum] = true;

                // True only on the Update where the axis first passes the threshold after not
                // doing so on the previous Update. Calling Update twice in one frame copies
                // current into previous and loses that edge.
                return current[controllerNum] && !previous[controllerNum];
            }
            
            public bool GetButtonUp(int controllerNum)
            {
                if (!requested[controllerNum])
                    requested[controllerNum] = true;

                // Mirror of GetButtonDown: true for exactly one Update after the axis falls back
                // inside the threshold.
                return !current[controllerNum] && previous[controllerNum];
            }
        }
        
        /* Private Member */
        private int[]                 _uniDigitalButtonMap;
        /// <summary>
        /// Both button maps are indexed by UniButtonCode, and a non-null analog entry takes
        /// priority over the digital one.
        /// </summary>
        private AnalogButtonData[]    _uniAnalogButtonMap;
        /// <summary>
        /// Indexed by UniAxisCode; a null entry makes GetAxis return 0.
        /// </summary>
        private Axis[]                _uniAxisMap;
        /// <summary>
        /// Rows are controller indices 0–4. Columns are JoystickButtonCode values for the KeyCode
        /// table and JoystickAxisCode values for the axis-name table below.
        /// </summary>
        private KeyCode[,]            _joystickDigitalButtonTable;
        private string[,]             _joystickAxisTable;

        /// <summary>
        /// All four tables must exist before any query, because the getters index them directly.
        /// </summary>
        public ButtonAxisInputManager()
        {
            InitUniButtonMap();
            InitUniAxisMap();
            InitJoystickButtonMap();
            InitJoystickAxisMap();
        }

        /* Public Method */
        public float GetAxis(UniAxisCode axisCode, int controllerNum)
        {
            if (IsControllerNumValid(controllerNum))
            {
                // Indexing by (int)axisCode assumes UniAxisCode values run from 0 without gaps,
                // since the array was sized from Enum.GetValues.
                Axis axis = _uniAxisMap[(int) axisCode];

                if (axis != null && axis.axisNum >= 0)
                {
                    float axisVal = Input.GetAxis(_joystickAxisTable[controllerNum, axis.axisNum]);

                    axisVal = axis.isReversed     ? -axisVal : axisVal;
                    // Reversal is applied before normalizing. Examples: -1 becomes 0, 0 becomes
                    // 0.5, and a reversed raw 0.6 becomes -0.6 and then 0.2.
                    axisVal = axis.needNormalized ? (axisVal + 1.0f)*0.5f : axisVal; // UISystem 需要的坐標軸值是在[0, 1]的範圍, 所以需要轉換
                    return axisVal;
                }
            }

            return 0.0f;
        }

        public bool GetButton(UniButtonCode buttonCode, int controllerNum)
        {
            if (IsControllerNumValid(controllerNum))
            {
                // A code mapped as an analog button never falls through to the digital table.
                if (_uniAnalogButtonMap[(int)buttonCode] != null)
                {
                    return _uniAnalogButtonMap[(int) buttonCode].GetButton(controllerNum);
                }
                else
                {
                    int digitalButtonNum = _uniDigitalButtonMap[(int) buttonCode];
                    // -1 means no physical button, so execution falls through and the method
                    // returns false.
                    if (digitalButtonNum >= 0)
                        return Input.GetKey(_joystickDigitalButtonTable[controllerNum, digitalButtonNum]);
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// Same routing as GetButton. Digital buttons use Unity's per-frame key-down state, and
        /// analog ones use the edge computed by UpdateAnalogButton.
        /// </summary>
        public bool GetButtonDown(UniButtonCode buttonCode, int controllerNum)
        {
            if (IsControllerNumValid(controllerNum))
            { 
                if (_uniAnalogButtonMap[(int)buttonCode] != null)
                {
                    return _uniAnalogButtonMap[(int) buttonCode].GetButtonDown(controllerNum);
                }
                else
                {
                    int digitalButtonNum = _uniDigitalButtonMap[(int) buttonCode];
                    if (digitalButtonNum >= 0)
                        return Input.GetKeyDown(_joystickDigitalButtonTable[controllerNum, digitalButtonNum]);
                }
            }
            
            return false;
        }
        
        public bool GetButtonUp(UniButtonCode buttonCode, int controllerNum)
        {
            if (IsControllerNumValid(controllerNum))
            {
                if (_uniAnalogButtonMap[(int)buttonCode] != null)
                {
                    return _uniAnalogButtonMap[(int) buttonCode].GetButtonUp(controllerNum);
                }
                else
                {
                    int digitalButtonNum = _uniDigitalButtonMap[(int) buttonCode];
                    if (digitalButtonNum >= 0)
                        return Input.GetKeyUp(_joystickDigitalButtonTable[controllerNum, digitalButtonNum]);
                }
            }
            
            return false;
        }

        private bool IsControllerNumValid(int controllerNum)
        {
            return controllerNum >= 0 && controllerNum < 5;
        }

        /// <summary>
        /// Advances every axis-built button by one sample. Call it once per frame, before that
        /// frame's Down/Up queries, so their edges line up with the frame.
        /// </summary>
        public void UpdateAnalogButton()
        {
            for (int i = 0; i < _uniAnalogButtonMap.Length; ++i)
            {
                if(_uniAnalogButtonMap[i] != null)
                    _uniAnalogButtonMap[i].Update();
            }
        }

        private void InitUniButtonMap()
        {
            // Sized by the number of UniButtonCode values, so indexing by (int) code assumes those
            // values start at 0 with no gaps.
            _uniAnalogButtonMap                                      = new AnalogButtonData[Enum.GetValues(typeof(UniButtonCode)).Length];
            _uniAnalogButtonMap[(int)UniButtonCode.DPadX_Press]      = new AnalogButtonData(UniAxisCode.DPadX, true);
            _uniAnalogButtonMap[(int)UniButtonCode.DPadX_InvPress]   = new AnalogButtonData(UniAxisCode.DPadX, false);
            _uniAnalogButtonMap[(int)UniButtonCode.DPadY_Press]      = new AnalogButtonData(UniAxisCode.DPadY, true);
            _uniAnalogButtonMap[(int)UniButtonCode.DPadY_InvPress]   = new AnalogButtonData(UniAxisCode.DPadY, false);
            _uniAnalogButtonMap[(int)UniButtonCode.LStickX_Press]    = new AnalogButtonData(UniAxisCode.LStickX, true);
            _uniAnalogButtonMap[(int)UniButtonCode.LStickX_InvPress] = new AnalogButtonData(UniAxisCode.LStickX, false);
            _uniAnalogButtonMap[(int)UniButtonCode.LStickY_Press]    = new AnalogButtonData(UniAxisCode.LStickY, true);
            _uniAnalogButtonMap[(int)UniButtonCode.LStickY_InvPress] = new AnalogButtonData(UniAxisCode.LStickY, false);
            _uniAnalogButtonMap[(int)UniButtonCode.RStickX_Press]    = new AnalogButtonData(UniAxisCode.RStickX, true);
            _uniAnalogButtonMap[(int)UniButtonCode.RStickX_InvPress] = new AnalogButtonData(UniAxisCode.RStickX, false);
            _uniAnalogButtonMap[(int)UniButtonCode.RStickY_Press]    = new AnalogButtonData(UniAxisCode.RStickY, true);
            _uniAnalogButtonMap[(int)UniButtonCode.RStickY_InvPress] = new AnalogButtonData(UniAxisCode.RStickY, false);

            // Triggers are read in the positive direction only, so each maps to a single button
            // that is pressed above 0.9.
            _uniAnalogButtonMap[(int)UniButtonCode.L2] = new AnalogButtonData(UniAxisCode.L2, true);
            _uniAnalogButtonMap[(int)UniButtonCode.R2] = new AnalogButtonData(UniAxisCode.R2, true);
            
            // Every entry starts at -1 (unmapped).
            _uniDigitalButtonMap = new int[Enum.GetValues(typeof(UniButtonCode)).Length];
            for (int i = 0; i < _uniDigitalButtonMap.Length; ++i)
            {
                _uniDigitalButtonMap[i] = -1;
            }

            _uniDigitalButtonMap[(int) UniButtonCode.Start]  = _uniDigitalButtonMap[(int) UniButtonCode.R1];
            _uniDigitalButtonMap[(int) UniButtonCode.Option] = _uniDigitalButtonMap[(int) UniButtonCode.L1];
        }

        private void InitUniAxisMap()
        {
            _uniAxisMap = new Axis[Enum.GetValues(typeof(UniAxisCode)).Length];
        }

        private void InitJoystickAxisMap()
        {
            _joystickAxisTable = new string[5, (int)JoystickAxisCode.Max];
            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < (int)JoystickAxisCode.Max; ++j)
                {
                    if (i == 0)
                    {
                        // Controller 0 uses the unnumbered name, so column 3 gives
                        // "JoystickAxis3", while controller 2 gives "Joystick2Axis3". These names
                        // must match axes defined in Unity's input settings for Input.GetAxis to
                        // find them.
                        _joystickAxisTable[i, j] = String.Format("JoystickAxis{0}", j);
                    }
                    else
                    {
                        _joystickAxisTable[i, j] = String.Format("Joystick{0}Axis{1}", i, j);
                    }
                }                
            }
        }

        private void InitJoystickButtonMap()
        {
            // Uses the same naming scheme as the axis table, turned into KeyCode values by
            // Enum.Parse. Row 0 becomes JoystickButton{j}, which Unity reads from any joystick,
            // and row 1 becomes Joystick1Button{j}. Enum.Parse throws if a composed name is not a
            // KeyCode member, so JoystickButtonCode.Max must stay within the button numbers
            // KeyCode defines.
            _joystickDigitalButtonTable = new KeyCode[5, (int)JoystickButtonCode.Max];
            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < (int)JoystickButtonCode.Max; ++j)
                {
                    if (i == 0)
                    {
                        _joystickDigitalButtonTable[i, j] = 
                            (KeyCode)Enum.Parse(typeof(KeyCode), String.Format("JoystickButton{0}", j));
                    }
                    else
                    {
                        _joystickDigitalButtonTable[i, j] =
                            (KeyCode)Enum.Parse(typeof(KeyCode), String.Format("Joystick{0}Button{1}", i, j));
                    }
                }
            }
        }
    }
}
