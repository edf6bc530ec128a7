
/*
 * A LazyList of timer registration entries whose Add refills existing entry objects in place.
 */
namespace TelmeLor.Framework
{
    /// <summary>
    /// 用于管理计时器注册逻辑的数据结构
    /// </summary>
    public class TimerRegisterList : LazyList<TimerRegisterBlock>
    {
        public TimerRegisterList()
        {
        }

        public TimerRegisterList(int capacity) : base(capacity)
        {
        }
        
        public void Add(GeneralTimer timer, bool isRegister)
        {
            if (buffer == null || count == buffer.Length) AllocateMore();
            // Slots past count can still hold entries left by Clear, so those entries are
            // overwritten instead of allocating a new TimerRegisterBlock.
            if (buffer[count] != null)
            {
                buffer[count].timer = timer;
                buffer[count].isRegister = isRegister;
            }
            else
            {
                buffer[count] = new TimerRegisterBlock {timer = timer, isRegister = isRegister};
            }
            count++;
        }
    }
}
