/*
 * Holds touchpad state per controller: touchRecordDic maps an int key to a ControllerTouchRecord,
 * and GetTouches returns an empty array for any controller. Each record keeps two touch slots,
 * each an id plus a last position, and can rebuild an Ended touch from either slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelmeLor.Framework
{
    public class PS4TouchAnalyzer
    {
        public Dictionary<int, ControllerTouchRecord> touchRecordDic = new Dictionary<int, ControllerTouchRecord>();

        public UniTouch[] GetTouches(int controllerNum)
        {
            return new UniTouch[0];
        }
    }

    public class ControllerTouchRecord
    {
        /// <summary>
        /// -1 marks an unset controller or slot. Because of this, ContainsId(-1) is true while
        /// either slot is still unset.
        /// </summary>
        public int     controlerNum = -1;
        public int     touch0id = -1;
        public int     touch1id = -1;
        public Vector2 touch0Pos;
        public Vector2 touch1Pos;

        public bool ContainsId(int id)
        {
            return touch0id == id || touch1id == id;
        }

        public UniTouch GetEndTouch0()
        {
            return new UniTouch()
            {
                controllerNum = controlerNum,
                type          = UniTouchType.ControllerTouch,
                fingerId      = touch0id,
                position      = touch0Pos,
                phase         = TouchPhase.Ended,
            };
        }

        public UniTouch GetEndTouch1()
        {
            return new UniTouch()
            {
                controllerNum = controlerNum,
                type          = UniTouchType.ControllerTouch,
                fingerId      = touch1id,
                position      = touch1Pos,
                phase         = TouchPhase.Ended,
            };
        }

        /// <summary>
        /// Stores the integer coordinates as a Vector2, overwriting the previous id and position.
        /// </summary>
        public void RecordTouch0(int id, int x, int y)
        {
            touch0id  = id;
            touch0Pos = new Vector2(x, y);
        }

        public void RecordTouch1(int id, int x, int y)
        {
            touch1id  = id;
            touch1Pos = new Vector2(x, y);
        }


    }
}
