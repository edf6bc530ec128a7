/*
 * Holds a growable list of UniTouch values built from Unity Touch data.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
    public class UniTouchList : LazyList<UniTouch>
    {
        public UniTouchList() : base() { }

        public UniTouchList(int capacity) : base(capacity) { }

        public void Add(Touch touch, UniTouchType type)
        {
            // Grows storage when none exists yet or every slot is filled.
            if (this.buffer == null ||
                this.count == this.buffer.Length)
                this.AllocateMore();

            this.buffer[this.count] = new UniTouch(touch, type);
            this.count++;
        }
    }
}
