/*
 * Turns the left mouse button into a simulated screen touch with finger id 0, once per Update.
 * Update classifies the button state, FillInTouchData builds a fresh touch from the one stored for
 * that finger, and simulateTouchList is then rebuilt from the slots flagged active. The active
 * flag is written after FillInTouchData runs, so FillInTouchData sees whether the finger was
 * active on the previous frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelmeLor.Framework
{
    /// <summary>
    /// 用於模擬Touch資料(包括MouseInput 與 Keyboard鍵盤輸入)，並加以管理
    /// </summary>
    public class TouchInputSimulator
    {
        /// <summary>
        /// Number of touch slots; Update feeds only slot 0.
        /// </summary>
        private const int supportSimulateNum = 1;
        private enum SimulateTouchPhase
        {
            Down,
            Hold,
            Up,
        }

        public List<UniTouch> simulateTouchList;
        private UniTouch[]    simulateTouches;
        private bool[]        isSimulateOn;

        public TouchInputSimulator()
        {
            simulateTouches = new UniTouch[supportSimulateNum];
            for (int i = 0; i < supportSimulateNum; ++i)
            {
                simulateTouches[i] = new UniTouch();
            }

            isSimulateOn       = new bool[supportSimulateNum];
            simulateTouchList  = new List<UniTouch>();
        }
        
        public void Update(float deltaTime)
        {
            bool isMouseOn  = false;
            SimulateTouchPhase phase = SimulateTouchPhase.Down;
            // Checked in Down, Up, Hold order, so a press and release seen in the same frame is
            // reported only as Began.
            if (Input.GetMouseButtonDown(0))
            {
                phase = SimulateTouchPhase.Down;
                isMouseOn = true;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                phase = SimulateTouchPhase.Up;
                isMouseOn = true;
            }
            else if (Input.GetMouseButton(0))
            {
                phase = SimulateTouchPhase.Hold;
                isMouseOn = true;
            }

            if (isMouseOn)
            {
                FillInTouchData(0, Input.mousePosition.ToVector2(), deltaTime, phase, UniTouchType.ScreenTouch);
            }

            // An Up frame still counts as active, so the Ended touch is listed for that one frame
            // and the slot drops out on the next.
            isSimulateOn[0] = isMouseOn;

            // The list is cleared and refilled on every Update, so readers should consume it
            // before the next call.
            simulateTouchList.Clear();
            for (int i = 0; i < supportSimulateNum; ++i)
            {
                if (isSimulateOn[i])
                    simulateTouchList.Add(simulateTouches[i]);
            }
        }

        private void FillInTouchData(int fingerID, Vector2 pos, float deltaTime, SimulateTouchPhase simulatePhase, UniTouchType type)
        {
            UniTouch oldTouch = simulateTouches[fingerID];
            UniTouch newTouch = new UniTouch();

            // The delta is measured against the stored touch only if the slot was active last
            // frame. Otherwise, as on a press after idle frames, it is zero.
            if (isSimulateOn[fingerID])
            {
                newTouch.deltaPosition = pos - oldTouch.position;
            }
            else
            {
                newTouch.deltaPosition = Vector2.zero;
            }

            newTouch.position  = pos;
            newTouch.deltaTime = deltaTime;
            newTouch.tapCount  = 0;

            newTouch.fingerId  = fingerID;

            newTouch.type = type;

            switch (simulatePhase)
            {
                case SimulateTouchPhase.Down:
                    newTouch.phase = TouchPhase.Began;
                    break;
                case SimulateTouchPhase.Hold:
                    // A held button reports Stationary when the mouse position equals last frame's
                    // and Moved otherwise.
                    if (newTouch.deltaPosition == Vector2.zero)
                    {
                        newTouch.phase = TouchPhase.Stationary;
                    }
                    else
                    {
                        newTouch.phase = TouchPhase.Moved;
                    }

                    break;
                case SimulateTouchPhase.Up:
                    newTouch.phase = TouchPhase.Ended;
                    break;
            }

            simulateTouches[fingerID] = newTouch;
        }

    }
}
