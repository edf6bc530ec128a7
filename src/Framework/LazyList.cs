/*
 * A growable array list whose backing buffer and count are public, so callers can loop over buffer
 * up to count directly. The buffer doubles when full, starting at 32. Clear keeps the buffer for
 * reuse, Release drops it, and ToArray shrinks it to exactly count. Insertion and removal shift
 * items one slot at a time, and lookups compare with EqualityComparer<T>.Default. Slots past count
 * can still hold earlier values unless a clearing call was asked to reset them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace TelmeLor.Framework
{
    /// <summary>
    /// 提供自动重用内存的数据结构
    /// 基于Unify中的Array实现，该实现时的.Net Framework 版本为1.1，目前最新的.Net版本已提供一些直接可用的实现
    /// 该类通过一定策略的预分配来避免原本过度的内存分配和垃圾回收，谨慎使用
    /// </summary>
    public class LazyList<T>
    {
        /// <summary>
        /// Only indices below count are live; buffer.Length is the capacity, and buffer can be null
        /// until the first Add.
        /// </summary>
        public T[] buffer;
        public int count;


        public LazyList()
        {
        }

        public LazyList(int capacity)
        {
            buffer = new T[capacity]; 
        }

        public LazyList(IEnumerable<T> set)
        {
            AddRange(set);
        }

        public LazyList(LazyList<T> list)
        {
            // Presizes to the source's count, so copying a list of 5 allocates 5 slots and the
            // next Add grows to 32; an empty source gives a 0-length array that the first Add
            // replaces with 32 slots.
            buffer = new T[list.count];
            AddRange(list);
        }

        /// <summary>
        /// Sequentially iterate through all the elements of the buffer array.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            if (buffer != null)
            {
                int i = 0;
                while (i < count) yield return buffer[i++];
            }
        }

        /// <summary>
        /// Extend the array by a specific capacity.
        /// count之后的引用都隐式地设为空
        /// </summary>
        protected void AllocateMore()
        {
            // Doubles capacity with a floor of 32: a null or 0-length buffer gives 32, 32 gives
            // 64, and 64 gives 128.
            T[] newList = (buffer != null) ? new T[Mathf.Max(buffer.Length << 1, 32)] : new T[32];
            // Copies the whole old array, including any stale slots past count.
            if (buffer != null && count > 0) buffer.CopyTo(newList, 0);
            buffer = newList;
        }

        /// <summary>
        /// Trim the unnecessary memory allocation.
        /// </summary>
        protected void Trim()
        {
            // Shrinks the buffer to exactly count items, or sets it to null when empty; a list
            // that is already full keeps its array.
            if (count > 0)
            {
                if (count < buffer.Length)
                {
                    T[] temp = new T[count];
                    for (int i = 0; i < count; ++i) temp[i] = buffer[i];
                    buffer = temp;
                }
            }
            else buffer = null;
        }

        // 清空逻辑计数的引用，但不一定释放实际的内存分配
        public void Clear(bool isClearRef = false)
        {
            // Resetting the live slots to default lets referenced objects be collected; without
            // it, count drops to 0 but the buffer still holds them.
            if (isClearRef)
            {
                for (var i = 0; i < this.count; i++)
                {
                    this.buffer[i] = default(T);
                }
            }

            this.count = 0;
        }

        /// <summary>
        /// endIndex 之后包含endIndex的元素全部置空
        /// </summary>
        public void TrimEndClear(int endIndex, bool isClearRef = false)
        {
            // An out-of-range endIndex does nothing. With count 5 and endIndex 2, count becomes 2,
            // and slots 2 to 4 are reset only if isClearRef is set.
            if (endIndex >= 0 && endIndex < this.count)
            {
                if (isClearRef)
                {
                    for (var i = endIndex; i < this.count; i++)
                    {
                        this.buffer[i] = default(T);
                    }
                }

                this.count = endIndex;
            }
        }

        // 清除逻辑计数的引用
        // 清空自动扩展分配的buffer
        public void Release()
        {
            // Unlike Clear, this drops the buffer, so the next Add allocates a fresh 32-slot
            // array.
            this.count = 0;
            this.buffer = null;
        }

        public void Add(T item)
        {
            // Grows before writing when the buffer is unallocated or full; count then points at
            // the next free slot.
            if (buffer == null || count == buffer.Length) AllocateMore();
            buffer[count++] = item;
        }

        public void AddRange(LazyList<T> list)
        {
            if (list != null && list.count > 0)
            {
                for (var i = 0; i < list.count; i++)
                {
                    Add(list.buffer[i]);
                }
            }
        }

        public void AddRange(IEnumerable<T> set)
        {
            if (set != null)
            {
                foreach (T obj in set)
                {
                    Add(obj);
                }
            }
        }

        public LazyList<T> GetRange(int index, int rangeCount)
        {
            // Out-of-range positions are skipped instead of thrown: with count 4, GetRange(2, 5)
            // returns items 2 and 3.
            LazyList<T> result = new LazyList<T>();
            var endIndex = index + rangeCount;
            for (var i = index; i < endIndex; i++)
            {
                if (i >= 0 && i < count)
                {
                    result.Add(buffer[i]);
                }
            } 
            return result;
        }

        public void Insert(int index, T item)
        {
            // Grows first, so the shift loop below can write into slot count.
            if (buffer == null || count == buffer.Length) AllocateMore();

            // Any index at or past count appends to the end instead of leaving a gap.
            if (index < count)
            {
                // Moves items from index upward by one slot, starting at the end so that no item
                // is overwritten before it is moved.
                for (var i = count; i > index; i--)
                {
                    buffer[i] = buffer[i - 1];
                }
                buffer[index] = item;
                ++count;
            }
            else Add(item);
        }

        public void InsertRange(int index, LazyList<T> list)
        {
            if (list != null && list.count > 0)
            {
                for (var i = 0; i < list.count; i++)
                {
                    // index advances after each insert, so the inserted items keep their source
                    // order.
                    Insert(index, list.buffer[i]);
                    ++index;
                }
            }
        }

        public bool Contains(T item)
        {
            if (buffer == null) return false;
            var comp = EqualityComparer<T>.Default;
            for (var i = 0; i < count; ++i)
            {
                if (comp.Equals(buffer[i], item)) return true;
            }
            return false;
        }

        public int IndexOf(T item)
        {
            if (buffer != null)
            {
                var comp = EqualityComparer<T>.Default;
                for (var i = 0; i < count; ++i)
                {
                    if (comp.Equals(buffer[i], item)) return i;
                }
            }
            return -1;
        }

        public bool Remove(T item)
        {
            if (buffer != null)
            {
                var comp = EqualityComparer<T>.Default;
                for (var i = 0; i < count; ++i)
                {
                    if (comp.Equals(buffer[i], item))
                    {
                        // Only the first match is removed; the items after it shift down one slot
                        // to close the gap.
                        --count;
                        buffer[i] = default(T);
                        for (var end = i; end < count; ++end)
                        {
                            buffer[end] = buffer[end + 1];
                        }

                        return true;
                    }
                }
            }
            return false;
        }

        public void RemoveAt(int index)
        {
            // Indices at or past count are ignored.
            if (buffer != null && index < count)
            {
                --count;
                buffer[index] = default(T);
                for (var i = index; i < count; i++)
                {
                    buffer[i] = buffer[i + 1];
                }
            }
        }

        public void RemoveRange(int index, int rangeCount)
        {
            // Removes at the same index rangeCount times, because each removal shifts the next
            // item into that slot: RemoveRange(1, 2) on [a, b, c, d] leaves [a, d].
            for (var i = 0; i < rangeCount; i++)
            {
                RemoveAt(index);
            }
        }

        public T Pop()
        {
            // Returns default(T) when empty, and that result cannot be told apart from a stored
            // default value; the vacated slot is reset.
            if (buffer != null && count != 0)
            {
                T val = buffer[--count];
                buffer[count] = default(T);
                return val;
            }

            return default(T);
        }

        public T[] ToArray()
        {
            // Trim makes the buffer exactly count long, so the caller gets the list's own buffer,
            // not a copy; for an empty list the result is null.
            Trim();
            return buffer;
        }

        public void Sort(Comparison<T> comparer)
        {
            // Bubble sort: passes repeat until one makes no swap. Only strictly greater pairs are
            // swapped, so equal items keep their order.
            var changed = true;
            while (changed)
            {
                changed = false;
                for (var i = 1; i < count; ++i)
                {
                    if (comparer(buffer[i - 1], buffer[i]) > 0)
                    {
                        var temp = buffer[i];
                        buffer[i] = buffer[i - 1];
                        buffer[i - 1] = temp;
                        changed = true;
                    }
                }
            }
        }
    }
}
