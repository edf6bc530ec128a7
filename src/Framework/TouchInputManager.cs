/*
 * Collects Unity screen touches once per Update and routes each touch to ITouchable listeners,
 * which are registered either globally (foreground or background) or against 2D and 3D colliders
 * seen through a camera. Register, and Unregister unless immediate, only queue work;
 * ProcessRegisterQueue applies it at the start of the next Update, before touches are read, and
 * re-sorts the lists that gained entries. For each touch, GetValidListenersToBuffer fills the
 * shared listenerBuffer in priority order and stops at the first consuming entry.
 * ProcessInOutCheck then sends per-finger enter and leave events, DispatchTouchEvent sends the
 * phase event, and TouchRecordAnalyzer is fed the touch, with its end-of-touch results dispatched
 * as further events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
/// <summary>
/// Owns every listener registry and the per-finger state. Update must be called once per frame for
/// anything to be delivered, and listeners are only called from inside that Update.
/// </summary>
public class TouchInputManager
{
    // 触碰记录解析器
    private TouchRecordAnalyzer touchAnalyzer;

    /// <summary>
    /// Every collection starts empty, so no listener receives events until its Register call has
    /// been applied by the first Update.
    /// </summary>
    public TouchInputManager()
    {
        this.touchAnalyzer = new TouchRecordAnalyzer();

        this.touches = new UniTouchList(2);
        
        this.globalForegroundList = new List<GlobalTouchObjectBlock>();
        this.globalBackgroundList = new List<GlobalTouchObjectBlock>();
        this.globalForegroundListenerSet = new HashSet<ITouchable>();
        this.globalBackgroundListenerSet = new HashSet<ITouchable>();
        
        this.colliderObject2DList = new List<CameraTouchObjectBlock2D>();
        this.colliderObject3DList = new List<CameraTouchObjectBlock3D>();

        this.inOutCheckDic = new Dictionary<int, LazyList<ITouchable>>();
        
        this.registerQueue = new LazyList<RegisterQueueBlock>();

        // Screen.dpi is read only once, here; later changes to the reported value are not seen by
        // TouchPPI.
        this.screenDpi = Screen.dpi;
    }

    // 是否支持当前平台触碰输入
    public bool IsSupportTouch
    {
        // Always true as written, so the IsSupportTouch guards in Register, Unregister, Update and
        // TouchAreaSize never take their early-out branch.
        get 
        {
            return true;
        }
    }

    // 触碰区域大小，屏幕区域、后方触碰区域
    public Vector2 TouchAreaSize
    {
        get
        {
            if (this.IsSupportTouch)
            {
                // In pixels, the same units as UniTouch.position.
                return new Vector2(Screen.width, Screen.height);
            }
            else
            {
                return Vector2.zero;
            }
        }
    }

    // 触碰区域每英寸像素量
    public float TouchPPI
    {
        // Screen.dpi yields 0 when the platform cannot report it. Any cached value not above 0 is
        // replaced by the fixed 221, so RecordEnd always receives a positive density.
        get 
        {
            // 获取不到有效DPI时，使用默认值
            if (this.screenDpi > 0)
            {
                return this.screenDpi;
            }
            else
            {
                return 221;
            }
        }
    }

    // 当前帧记录到的触碰数据
    public LazyList<UniTouch> Touches
    {
        // Holds only the touches read during the latest Update, because Update clears the list
        // before refilling it.
        get
        {
            return this.touches;
        }
    }

    private const int MAX_VALID_CONTROLLER_NUM = 4;

    /// <summary>
    /// 注册行为包装类
    /// </summary>
    private class RegisterQueueBlock
    {
        /// <summary>
        /// Holds a GlobalTouchObjectBlock for the two global types, and a
        /// ColliderTouchObjectRegisterBlock2D or 3D for the collider types; ProcessRegisterQueue
        /// casts it according to type.
        /// </summary>
        public object block;
        /// <summary>
        /// Every Unregister path leaves this false, which is what marks the entry as a removal.
        /// </summary>
        public bool isAdd;
        public BlockType type;
    }

    /// <summary>
    /// 全局触碰对象层类
    /// </summary>
    private class GlobalTouchObjectBlock : IComparable<GlobalTouchObjectBlock>
    {
        public ITouchable listener;
        /// <summary>
        /// Lower values sort first and so are offered the touch earlier.
        /// </summary>
        public int order;
        /// <summary>
        /// When true, GetValidListenersToBuffer stops right after adding this listener, so later
        /// entries in the same list and every later stage are skipped.
        /// </summary>
        public bool consume;

        #region IComparable implementation

        /// <summary>
        /// Sorts by ascending order, and among equal orders puts consuming blocks first. For order
        /// 1 with consume false against order 1 with consume true, -false.CompareTo(true) is 1, so
        /// the consuming block sorts ahead and the other is never reached.
        /// </summary>
        public int CompareTo (GlobalTouchObjectBlock other)
        {
            if (this.order == other.order)
            {
                return -this.consume.CompareTo(other.consume);
            }
            else
            {
                return this.order.CompareTo(other.order);
            }
        }

        #endregion
    }
    
    /// <summary>
    /// 摄像机触碰对象层类
    /// </summary>
    private abstract class CameraTouchObjectBlock<T, U> : IComparable<CameraTouchObjectBlock<T, U>>
    {
        public Camera camera;
        /// <summary>
        /// Keyed by the collider itself, so each collider has at most one block per camera.
        /// </summary>
        public Dictionary<T, U> colliderBlocks;
        /// <summary>
        /// Reused on every call, so its contents are replaced by the next GetValidListeners call on
        /// the same camera block.
        /// </summary>
        protected LazyList<ITouchable> listenerBuffer;
        
        public CameraTouchObjectBlock()
        {
            this.colliderBlocks = new Dictionary<T, U>();
            this.listenerBuffer = new LazyList<ITouchable>();
        }

        /// <summary>
        /// Returns the listeners of the registered colliders under the screen point, in hit order.
        /// It sets consume once a collider with a consuming listener is reached, and that collider
        /// ends the search.
        /// </summary>
        public abstract LazyList<ITouchable> GetValidListeners(Vector2 point, out bool consume);

        #region IComparable implementation

        /// <summary>
        /// Cameras are sorted by descending depth. Collision listeners are therefore collected from
        /// the highest-depth camera first.
        /// </summary>
        public int CompareTo (CameraTouchObjectBlock<T,U> other)
        {
            // depth is read only when the list is sorted, and List.Sort runs only when a new
            // camera block is added, so a later depth change takes effect only at the next such
            // sort.
            return other.camera.depth.CompareTo(this.camera.depth);
        }

        #endregion
    }
    private class CameraTouchObjectBlock2D : CameraTouchObjectBlock<Collider2D, ColliderTouchObjectBlock2D>
    {
        public override LazyList<ITouchable> GetValidListeners(Vector2 point, out bool consume)
        {
            this.listenerBuffer.Clear(false);
            consume = false;

            // 查找最近和最远的碰撞器，然后检测两碰撞器间的碰撞器是否有需要响应的对象，若有，将对象按顺序返回
            float minZ = float.MaxValue;
            float maxZ = float.MinValue;

            // The z span of the registered colliders' transforms limits the overlap query to their
            // depth band. With no colliders registered, the bounds stay at float.MaxValue and
            // float.MinValue.
            foreach (Collider2D collider in this.colliderBlocks.Keys)
            {
                float z = collider.transform.position.z;
                if (z < minZ)
                {
                    minZ = z;
                }
                if (z > maxZ)
                {
                    maxZ = z;
                }
            }

            // The touch is placed at the camera's near clip plane and converted to world space,
            // and only x and y are kept for the 2D query.
            Vector2 worldPoint = this.camera.ScreenToWorldPoint(((Vector2)point).ToVector3(this.camera.nearClipPlane)).ToVector2();
            Collider2D[] colliders = Physics2D.OverlapPointAll(worldPoint,-5, minZ, maxZ);

            ColliderTouchObjectBlock2D cb;
            for (int j = 0; j < colliders.Length; j ++)
            {
                // 按倒序存储
                cb = null;
                // Overlapped colliders that were not registered with this camera fail this lookup
                // and are skipped.
                if (this.colliderBlocks.TryGetValue(colliders[j], out cb))
                {
                    // consume is overwritten for each matched collider. The break keeps the
                    // listeners of colliders after the first consuming one out of the buffer.
                    this.listenerBuffer.AddRange(cb.GetListeners(out consume));
                    if (consume)
                    {
                        break;
                    }
                }
            }
            return this.listenerBuffer;
        }
    }
    private class CameraTouchObjectBlock3D : CameraTouchObjectBlock<Collider, ColliderTouchObjectBlock3D>
    {
        public override LazyList<ITouchable> GetValidListeners(Vector2 point, out bool consume)
        {
            this.listenerBuffer.Clear(false);
            consume = false;

            // 查找最远的碰撞器，然后检测两碰撞器间的碰撞器是否有需要响应的对象，若有，将对象按顺序返回
            float maxRange = 0f;
            // The ray length is the largest range registered for any collider under this camera,
            // and it is 0 when no colliders remain.
            foreach (ColliderTouchObjectBlock3D block in this.colliderBlocks.Values)
            {
                if (block.raycastRange > maxRange)
                {
                    maxRange = block.raycastRange;
                }
            }

            Ray ray = this.camera.ScreenPointToRay(((Vector2)point).ToVector3());
            // Physics.RaycastAll does not return hits in any guaranteed order, so the hits are
            // sorted nearest first before any collider's consume flag can stop the loop.
            RaycastHit[] hitArray = Physics.RaycastAll(ray, maxRange);
            Array.Sort(hitArray, (a, b) => a.distance.CompareTo(b.distance));

            ColliderTouchObjectBlock3D cb;
            for (int j = 0; j < hitArray.Length; j ++)
            {
                // 按倒序存储
                cb = null;
                // Hits on colliders not registered with this camera are ignored. A registered
                // collider is accepted anywhere within maxRange, not only within the range given
                // when it was registered.
                if (this.colliderBlocks.TryGetValue(hitArray[j].collider, out cb))
                {
                    this.listenerBuffer.AddRange(cb.GetListeners(out consume));
                    if (consume)
                    {
                        break;
                    }
                }
            }
            return this.listenerBuffer;
        }
    }
    
    /// <summary>
    /// 碰撞器触碰对象层类
    /// </summary>
    private abstract class ColliderTouchObjectBlock<T>
    {
        /// <summary>
        /// Listeners are kept in registration order, and ProcessRegisterQueue keeps each listener
        /// at most once per collider.
        /// </summary>
        public List<ListenerBlock> listenerBlocks;
        public T collider;
        protected LazyList<ITouchable> listenerBuffer;
        
        public ColliderTouchObjectBlock()
        {
            this.listenerBlocks = new List<ListenerBlock>();
            this.listenerBuffer = new LazyList<ITouchable>();
        }

        /// <summary>
        /// Returns every listener of this collider, including non-consuming ones, and ORs their
        /// flags. For example, flags false then true give both listeners and consume = true.
        /// </summary>
        public LazyList<ITouchable> GetListeners(out bool consume)
        {
            this.listenerBuffer.Clear(false);
            consume = false;
            for (int i = 0; i < this.listenerBlocks.Count; i ++)
            {
                this.listenerBuffer.Add(this.listenerBlocks[i].listener);
                consume |= this.listenerBlocks[i].consume;
            }
            return this.listenerBuffer;
        }
    }
    private class ColliderTouchObjectBlock2D : ColliderTouchObjectBlock<Collider2D>
    {
    }
    private class ColliderTouchObjectBlock3D : ColliderTouchObjectBlock<Collider>
    {
        // 该碰撞器层中用于检测的最远射线长度
        public float raycastRange;
        
        /// <summary>
        /// The range only grows: registering 10 then 5 leaves 10, and removing listeners never
        /// lowers it.
        /// </summary>
        public void SetRaycastRange(float range)
        {
            if (range > this.raycastRange)
            {
                this.raycastRange = range;
            }
        }
    }

    /// <summary>
    /// 监听者响应信息
    /// </summary>
    private class ListenerBlock
    {
        public ITouchable listener;
        /// <summary>
        /// Fixed when the listener is first applied to this collider. A later Register for the same
        /// pair with a different flag is dropped in ProcessRegisterQueue.
        /// </summary>
        public bool consume;
    }
    
    /// <summary>
    /// 纪录碰撞器触碰相关信息
    /// </summary>
    private class ColliderTouchObjectRegisterBlock2D
    {
        /// <summary>
        /// The Register path fills camera, collider and listenerBlock. The Unregister path instead
        /// fills the already-resolved cameraBlock, colliderBlock and listenerBlock, which are what
        /// the removal branch of ProcessRegisterQueue uses.
        /// </summary>
        public Camera camera;
        public CameraTouchObjectBlock2D cameraBlock;
        public Collider2D collider;
        public ColliderTouchObjectBlock2D colliderBlock;
        public ListenerBlock listenerBlock;
    }
    private class ColliderTouchObjectRegisterBlock3D
    {
        public Camera camera;
        public CameraTouchObjectBlock3D cameraBlock;
        /// <summary>
        /// Same split as the 2D form; raycastRange is only set and read on the add path.
        /// </summary>
        public float raycastRange;
        public Collider collider;
        public ColliderTouchObjectBlock3D colliderBlock;
        public ListenerBlock listenerBlock;
    }

    // 当前触碰的有效监听者缓存
    private LazyList<ITouchable> listenerBuffer = new LazyList<ITouchable>();
    
    // 触碰事件分类类型
    private enum BlockType
    {
        /// <summary>
        /// Chooses which registry a queued RegisterQueueBlock applies to and which block class it
        /// carries.
        /// </summary>
        GlobalForeground,
        GlobalBackground,
        
        ColliderObject2D,
        ColliderObject3D,
    }

    // 自上次Update开始至今记录到的触碰数据列表
    private UniTouchList touches;
    // 全局触碰节点列表集合
    private List<GlobalTouchObjectBlock> globalForegroundList;
    private List<GlobalTouchObjectBlock> globalBackgroundList;
    /// <summary>
    /// The sets mirror the listeners held in the matching lists and provide the duplicate check
    /// used by Register and Unregister. ProcessRegisterQueue updates a list and its set together.
    /// </summary>
    private HashSet<ITouchable> globalForegroundListenerSet;
    private HashSet<ITouchable> globalBackgroundListenerSet;

    // 碰撞器触碰节点列表集合
    private List<CameraTouchObjectBlock2D> colliderObject2DList;
    /// <summary>
    /// Camera blocks are kept sorted by descending camera depth and are never removed, even after
    /// all their colliders are gone.
    /// </summary>
    private List<CameraTouchObjectBlock3D> colliderObject3DList;

    /// <summary>
    /// Per fingerId, the listeners that were under that finger at its previous event, which
    /// ProcessInOutCheck compares against to find enter and leave. Entries are created on first
    /// use, kept afterwards, and emptied on touch up.
    /// </summary>
    private Dictionary<int, LazyList<ITouchable>> inOutCheckDic;    
    
    // 注册行为缓存
    private LazyList<RegisterQueueBlock> registerQueue;

    // 屏幕DPI数据缓存
    private float screenDpi;

    /// <summary>
    /// 注销
    /// </summary>
    /// <param name="listener">
    /// 需要被注销的监听者
    /// </param>
    /// <param name="isForeground">
    /// 是否为前景触摸通知对象
    /// </param>
    /// <param name="isImmediate">
    /// 是否立即注销，（如果被注销对象正在监听输入信息，并且该项为true，注销动作将无法保证 与 监听该对象的触摸事件总是成对出现）
    /// </param>
    public bool Unregister(ITouchable listener, bool isForeground, bool isImmediate = false)
    {
        if (!this.IsSupportTouch || listener == null)
        {
            return false;
        }

        // The set reflects only applied registrations, so a listener whose Register is still
        // queued is not found and false is returned.
        bool isValid = false;
        if (isForeground)
        {
            isValid = this.globalForegroundListenerSet.Contains(listener);
        }
        else
        {
            isValid = this.globalBackgroundListenerSet.Contains(listener);
        }
        if (isValid)
        {
            List<GlobalTouchObjectBlock> list = isForeground ? this.globalForegroundList : this.globalBackgroundList;
            for (int i = 0; i < list.Count; i ++)
            {
                if (list[i].listener == listener)
                {
                    if (isImmediate)
                    {
                        if (isForeground)
                        {
                            this.globalForegroundList.Remove(list[i]);
                            this.globalForegroundListenerSet.Remove(list[i].listener);
                        }
                        else
                        {
                            this.globalBackgroundList.Remove(list[i]);
                            this.globalBackgroundListenerSet.Remove(list[i].listener);
                        }
                    }
                    else
                    {
                        // Deferred removal: the block leaves the list and set at the next
                        // ProcessRegisterQueue, so the listener keeps receiving events until then.
                        this.registerQueue.Add(new RegisterQueueBlock() { block = list[i], type = isForeground ? BlockType.GlobalForeground : BlockType.GlobalBackground });
                    }                
                }
            }
        }
        // True when the listener was registered on the chosen layer, whether it was removed now or
        // only queued.
        return isValid;
    }

    /// <summary>
    /// 注销
    /// <param name="listener">
    /// 需要被注销的监听者
    /// </param>
    /// <param name="collider">
    /// 需要被监听的碰撞器
    /// </param>
    /// <param name="camera">
    /// 碰撞器所在摄像机
    /// </param>
    /// <param name="isImmediate">
    /// 是否立即注销，（如果被注销对象正在监听输入信息，并且该项为true，注销动作将无法保证 与 监听该对象的触摸事件总是成对出现）
    /// </param>
    /// </summary>
    public bool Unregister(ITouchable listener, Collider2D collider, Camera camera, bool isImmediate = false)
    {
        // Needs the same listener, collider and camera as the registration, and any null argument
        // returns false.
        if (!this.IsSupportTouch || listener == null || collider == null || camera == null)
        {
            return false;
        }
        
        CameraTouchObjectBlock2D cameraBlock = null;
        // A camera block exists only for cameras that have had at least one collider registration
        // applied.
        for (int i = 0; i < this.colliderObject2DList.Count; i ++)
        {
            if (this.colliderObject2DList[i].camera == camera)
            {
                cameraBlock = this.colliderObject2DList[i];
                break;
            }
        }
        if (cameraBlock != null)
        {
            ColliderTouchObjectBlock2D colliderBlock = null;
            foreach (ColliderTouchObjectBlock2D block in cameraBlock.colliderBlocks.Values)
            {
                if (block.collider == collider)
                {
                    colliderBlock = block;
                    break;
                }
            }
            if (colliderBlock != null)
            {
                ListenerBlock listenerBlock = null;
                for (int i = 0; i < colliderBlock.listenerBlocks.Count; i ++)
                {
                    if (colliderBlock.listenerBlocks[i].listener == listener)
                    {
                        listenerBlock = colliderBlock.listenerBlocks[i];
                        break;
                    }
                }
                if (listenerBlock != null)
                {
                    if (isImmediate)
                    {
                        // Removing the last listener also removes the collider's block, so a later
                        // Register for that collider starts from a fresh block; the camera block
                        // stays.
                        colliderBlock.listenerBlocks.Remove(listenerBlock);
                        if (colliderBlock.listenerBlocks.Count == 0)
                        {
                            cameraBlock.colliderBlocks.Remove(colliderBlock.collider);
                        }
                    }
                    else
                    {
                        // Captures the blocks found above so the queued removal needs no second
                        // lookup.
                        ColliderTouchObjectRegisterBlock2D r = new ColliderTouchObjectRegisterBlock2D() { cameraBlock = cameraBlock, colliderBlock = colliderBlock, listenerBlock = listenerBlock };
                        this.registerQueue.Add(new RegisterQueueBlock() { block = r, type = BlockType.ColliderObject2D });
                    }
                    // Returns true even when the removal is only queued.
                    return true;
                }
            }
        }

        // False when the listener, collider and camera pairing was never applied, including
        // registrations still waiting in the queue.
        return false;
    }

    /// <summary>
    /// 注销
    /// <param name="listener">
    /// 需要被注销的监听者
    /// </param>
    /// <param name="collider">
    /// 需要被监听的碰撞器
    /// </param>
    /// <param name="camera">
    /// 碰撞器所在摄像机
    /// </param>
    /// <param name="isImmediate">
    /// 是否立即注销，（如果被注销对象正在监听输入信息，并且该项为true，注销动作将无法保证 与 监听该对象的触摸事件总是成对出现）
    /// </param>
    /// </summary>
    public bool Unregister(ITouchable listener, Collider collider, Camera camera, bool isImmediate = false)
    {
        if (!this.IsSupportTouch || listener == null || collider == null || camera == null)
        {
            return false;
        }
        
        // Same lookup as the 2D overload. ProcessRegisterQueue creates at most one block per
        // camera, so scanning to the end finds the same block a break would.
        CameraTouchObjectBlock3D cameraBlock = null;
        for (int i = 0; i < this.colliderObject3DList.Count; i ++)
        {
            if (this.colliderObject3DList[i].camera == camera)
            {
                cameraBlock = this.colliderObject3DList[i];
            }
        }
        if (cameraBlock != null)
        {
            ColliderTouchObjectBlock3D colliderBlock = null;
            foreach (ColliderTouchObjectBlock3D block in cameraBlock.colliderBlocks.Values)
            {
                if (block.collider == collider)
                {
                    colliderBlock = block;
                }
            }
            if (colliderBlock != null)
            {
                ListenerBlock listenerBlock = null;
                for (int i = 0; i < colliderBlock.listenerBlocks.Count; i ++)
                {
                    if (colliderBlock.listenerBlocks[i].listener == listener)
                    {
                        listenerBlock = colliderBlock.listenerBlocks[i];
                        break;
                    }
                }
                if (listenerBlock != null)
                {
                    if (isImmediate)
                    {
                        colliderBlock.listenerBlocks.Remove(listenerBlock);
                        if (colliderBlock.listenerBlocks.Count == 0)
                        {
                            cameraBlock.colliderBlocks.Remove(colliderBlock.collider);
                        }
                    }
                    else
                    {
                        ColliderTouchObjectRegisterBlock3D r = new ColliderTouchObjectRegisterBlock3D() { cameraBlock = cameraBlock, colliderBlock = colliderBlock, listenerBlock = listenerBlock };
                        this.registerQueue.Add(new RegisterQueueBlock() { block = r, type = BlockType.ColliderObject3D });
                    }
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// 注册监听者
    /// </summary>
    /// <param name="listener">
    /// 注册监听者
    /// </param>
    /// <param name="isForeground">
    /// 是否在前景
    /// </param>
    /// <param name="order">
    /// 回调顺序
    /// </param>
    /// <param name="consume">
    /// 判断是否回调其它相同方法
    /// </param>
    public bool Register(ITouchable listener, bool isForeground, int order, bool consume)
    {
        if (!this.IsSupportTouch || listener == null)
        {
            return false;
        }        

        // The check sees only applied registrations, so two calls before the next Update both
        // return true and both queue a block.
        bool isValid = false;
        if (isForeground)
        {
            isValid = !this.globalForegroundListenerSet.Contains(listener);
        }
        else
        {
            isValid = !this.globalBackgroundListenerSet.Contains(listener);
        }
        if (isValid)
        {
            // The listener joins its list at the next Update, and the list is then re-sorted by
            // order and consume.
            GlobalTouchObjectBlock block = new GlobalTouchObjectBlock() { listener = listener, order = order, consume = consume };
            this.registerQueue.Add(new RegisterQueueBlock() { block = block, isAdd = true, type = isForeground ? BlockType.GlobalForeground : BlockType.GlobalBackground });
        }

        return isValid;
    }

    /// <summary>
    /// 监听碰撞器
    /// </summary>
    /// <param name="listener">
    /// 监听者
    /// </param>
    /// <param name="collider">
    /// 需要监听的碰撞器
    /// </param>
    /// <param name="camera">
    /// 碰撞器所在摄像机，（进行投影变换检测）
    /// </param>
    /// <param name="raycastRange">
    /// 该碰撞器用来投影变换的长度
    /// </param>
    /// <param name="consume">
    /// 碰撞器是否消耗掉该输入
    /// </param>
    /// <returns>
    /// 监听者
    /// </returns>
    public bool Register(ITouchable listener, Collider collider, Camera camera, float raycastRange, bool consume)
    {
        if (!this.IsSupportTouch || listener == null || collider == null || camera == null)
        {
            return false;
        }
        
        ListenerBlock listenerBlock = new ListenerBlock() { listener = listener, consume = consume };
        ColliderTouchObjectRegisterBlock3D block = new ColliderTouchObjectRegisterBlock3D() {camera = camera, collider = collider, listenerBlock = listenerBlock, raycastRange = raycastRange};

        // Always queued, and always true once the null checks pass. A duplicate listener on the
        // same collider is discarded when the queue is processed, but its raycastRange still
        // widens the collider's range through SetRaycastRange.
        this.registerQueue.Add(new RegisterQueueBlock() { block = block, isAdd = true, type = BlockType.ColliderObject3D });

        return true;
    }

    /// <summary>
    /// 监听碰撞器
    /// </summary>
    /// <param name="listener">
    /// 监听者
    /// </param>
    /// <param name="collider">
    /// 需要监听的碰撞器
    /// </param>
    /// <param name="camera">
    /// 碰撞器所在摄像机，（进行投影变换检测）
    /// </param>
    /// <param name="consume">
    /// 碰撞器是否消耗掉该输入
    /// </param>
    /// <returns>
    /// 监听者
    /// </returns>
    public bool Register(ITouchable listener, Collider2D collider, Camera camera, bool consume)
    {
        if (!this.IsSupportTouch || listener == null || collider == null || camera == null)
        {
            return false;
        }

        ListenerBlock listenerBlock = new ListenerBlock() { listener = listener, consume = consume };
        ColliderTouchObjectRegisterBlock2D block = new ColliderTouchObjectRegisterBlock2D() {camera = camera, collider = collider, listenerBlock = listenerBlock};
        
        // As with the 3D overload, duplicates are filtered out only when the queue is processed.
        this.registerQueue.Add(new RegisterQueueBlock() { block = block, isAdd = true, type = BlockType.ColliderObject2D });

        return true;
    }

    /// <summary>
    /// 在帧更新下的循环中需要调用该方法进行触碰更新
    /// </summary>
    /// <param name="deltaTime">
    /// 时间间隔
    /// </param>
    public void Update(float deltaTime)
    {
        if (!this.IsSupportTouch)
        {
            return;
        }

        // Registrations are applied before touches are read, so a listener registered during a
        // callback first hears touches in the following Update.
        this.ProcessRegisterQueue();

        // Last frame's touches are discarded before this frame's are read.
        this.touches.Clear(false);
        this.InternalGetScreenTouches();


        // Each touch's deltaTime is replaced by the caller's frame delta instead of the value
        // Unity reported.
        for (int i = 0; i < this.touches.count; i ++)
        {
            this.touches.buffer[i].deltaTime = deltaTime;
        }
        this.ProcessTouchEvents(deltaTime);
    }

    /// <summary>
    /// 获取屏幕触摸信息
    /// </summary>
    private void InternalGetScreenTouches()
    {
        // Each touch is added as a ScreenTouch, which is the only type GetValidListenersToBuffer
        // tests against colliders.
        int count = Input.touchCount;
        for (int i = 0; i < count; i ++)
        {
            Touch[] screenTouches = Input.touches;
            this.touches.Add(screenTouches[i], UniTouchType.ScreenTouch);
        }
    }

    /// <summary>
    /// 获取后方触摸信息
    /// </summary>
    private void InternalGetRearTouches()
    {
    }

    /// <summary>
    /// 获取控制器编号为{0}的控制器摇杆相关的触摸信息
    /// </summary>
    private void InternalGetControllerTouches(int controllerNum)
    {
    }

    /// <summary>
    /// 获取模拟器信息
    /// </summary>
    private void GetSimulatorTouches()
    {
    }

    /// <summary>
    /// Applies every queued entry in the order it was queued, then sorts only the lists that gained
    /// an entry, then empties the queue.
    /// </summary>
    private void ProcessRegisterQueue()
    {
        bool sortTriggerOfGlobalForegroundList = false;
        bool sortTriggerOfGlobalBackgroundList = false;
        bool sortTriggerOfTouchObject2D = false;
        bool sortTriggerOfTouchObject3D = false;
        
        // Iterates only the first count entries of the queue's buffer.
        for (int i = 0; i < this.registerQueue.count; i ++)
        {
            RegisterQueueBlock block = this.registerQueue.buffer[i];
            switch (block.type)
            {
            case BlockType.GlobalForeground:
                {
                    GlobalTouchObjectBlock otb = block.block as GlobalTouchObjectBlock;
                    if (block.isAdd)
                    {
                        this.globalForegroundList.Add(otb);
                        this.globalForegroundListenerSet.Add(otb.listener);
                        // Only additions set a sort flag, because a removal leaves the remaining
                        // elements in their sorted order.
                        sortTriggerOfGlobalForegroundList = true;
                    }
                    else
                    {
                        this.globalForegroundList.Remove(otb);
                        this.globalForegroundListenerSet.Remove(otb.listener);
                    }
                }
                break;
            case BlockType.GlobalBackground:
                {   
                    GlobalTouchObjectBlock otb = block.block as GlobalTouchObjectBlock;
                    if (block.isAdd)
                    {
                        this.globalBackgroundList.Add(otb);
                        this.globalBackgroundListenerSet.Add(otb.listener);
                        sortTriggerOfGlobalBackgroundList = true;
                    }
                    else
                    {
                        this.globalBackgroundList.Remove(otb);
                        this.globalBackgroundListenerSet.Remove(otb.listener);
                    }
                }
                break;
            case BlockType.ColliderObject2D:
                {
                    ColliderTouchObjectRegisterBlock2D b = block.block as ColliderTouchObjectRegisterBlock2D;
                    if (block.isAdd)
                    {
                        CameraTouchObjectBlock2D cameraBlock = null;
                        for (int j = 0; j < this.colliderObject2DList.Count; j ++)
                        {
                            // At most one block matches per camera; if none does, a new camera
                            // block is created and the camera list is marked for sorting.
                            if (this.colliderObject2DList[j].camera == b.camera)
                            {
                                cameraBlock = this.colliderObject2DList[j];
                            }
                        }
                        if (cameraBlock == null)
                        {
                            cameraBlock = new CameraTouchObjectBlock2D() { camera = b.camera  };
                            this.colliderObject2DList.Add(cameraBlock);
                            sortTriggerOfTouchObject2D = true;
                        }
                        ColliderTouchObjectBlock2D colliderBlock = null;
                        // Reuses the collider's existing block when there is one, so all listeners
                        // of one collider under one camera share a block.
                        foreach (ColliderTouchObjectBlock2D otb in cameraBlock.colliderBlocks.Values)
                        {
                            if (otb.collider == b.collider)
                            {
                                colliderBlock = otb;
                            }
                        }
                        if (colliderBlock == null)
                        {
                            colliderBlock = new ColliderTouchObjectBlock2D() { collider = b.collider };
                            cameraBlock.colliderBlocks[colliderBlock.collider] = colliderBlock;
                        }

                        // A listener already on this collider keeps its first ListenerBlock and
                        // consume flag, and the new block is dropped.
                        bool addListener = true;
                        for (int j = 0; j < colliderBlock.listenerBlocks.Count; j ++)
                        {
                            if (colliderBlock.listenerBlocks[j].listener == b.listenerBlock.listener)
                            {
                                addListener = false;
                                break;
                            }
                        }
                        if (addListener)
                        {
                            colliderBlock.listenerBlocks.Add(b.listenerBlock);
                        }
                    }
                    else
                    {
                        // Removal works on the blocks captured by Unregister, and an emptied
                        // collider block is dropped from its camera block.
                        b.colliderBlock.listenerBlocks.Remove(b.listenerBlock);
                        if (b.colliderBlock.listenerBlocks.Count == 0)
                        {
                            b.cameraBlock.colliderBlocks.Remove(b.colliderBlock.collider);
                        }
                    }
                }
                break;
            case BlockType.ColliderObject3D:
                {
                    ColliderTouchObjectRegisterBlock3D b = block.block as ColliderTouchObjectRegisterBlock3D;
                    if (block.isAdd)
                    {
                        CameraTouchObjectBlock3D cameraBlock = null;
                        for (int j = 0; j < this.colliderObject3DList.Count; j ++)
                        {
                            if (this.colliderObject3DList[j].camera == b.camera)
                            {
                                cameraBlock = this.colliderObject3DList[j];
                            }
                        }
                        if (cameraBlock == null)
                        {
                            cameraBlock = new CameraTouchObjectBlock3D() { camera = b.camera  };
                            this.colliderObject3DList.Add(cameraBlock);
                            sortTriggerOfTouchObject3D = true;
                        }
                        ColliderTouchObjectBlock3D colliderBlock = null;
                        foreach (ColliderTouchObjectBlock3D otb in cameraBlock.colliderBlocks.Values)
                        {
                            if (otb.collider == b.collider)
                            {
                                colliderBlock = otb;
                            }
                        }
                        if (colliderBlock == null)
                        {
                            colliderBlock = new ColliderTouchObjectBlock3D() { collider = b.collider  };
                            cameraBlock.colliderBlocks[colliderBlock.collider] = colliderBlock;
                        }
                        // Runs before the duplicate check, so even a rejected duplicate can raise
                        // the range.
                        colliderBlock.SetRaycastRange(b.raycastRange);

                        bool addListener = true;
                        for (int j = 0; j < colliderBlock.listenerBlocks.Count; j ++)
                        {
                            if (colliderBlock.listenerBlocks[j].listener == b.listenerBlock.listener)
                            {
                                addListener = false;
                                break;
                            }
                        }
                        if (addListener)
                        {
                            colliderBlock.listenerBlocks.Add(b.listenerBlock);
                        }
                    }
                    else
                    {
                        b.colliderBlock.listenerBlocks.Remove(b.listenerBlock);
                        if (b.colliderBlock.listenerBlocks.Count == 0)
                        {
                            b.cameraBlock.colliderBlocks.Remove(b.colliderBlock.collider);
                        }
                    }
                }
                break;
            }
        }

        // Sorting after the loop costs one sort per list per frame, however many entries were
        // queued.
        if (sortTriggerOfGlobalForegroundList)
        {
            this.globalForegroundList.Sort();
        }
        if (sortTriggerOfGlobalBackgroundList)
        {
            this.globalBackgroundList.Sort();
        }
        if (sortTriggerOfTouchObject2D)
        {
            this.colliderObject2DList.Sort();
        }
        if (sortTriggerOfTouchObject3D)
        {
            this.colliderObject3DList.Sort();
        }

        // Every applied entry is dropped here, so the next frame starts with an empty queue.
        this.registerQueue.Clear(false);
    }

    /// <summary>
    /// 触碰处理核心方程
    /// </summary>
    /// <param name="deltaTime">
    /// 时间间隔
    /// </param>
    private void ProcessTouchEvents(float deltaTime)
    {
        // Each touch is handled in full, including its analyzer results, before the next touch
        // rebuilds the shared listenerBuffer.
        if (this.touches.count > 0)
        {
            for (int i = 0; i < this.touches.count; i ++)
            {
                this.GetValidListenersToBuffer(this.touches.buffer[i]);
                // TouchPhase.Canceled has no case, so a cancelled touch sends no event and leaves
                // its finger's in/out list unchanged.
                switch (this.touches.buffer[i].phase)
                {
                // OnTouchIn is sent before OnTouchDown, and RecordStart then receives the touch
                // and its listeners.
                case TouchPhase.Began:
                    {
                        this.ProcessInOutCheck(this.listenerBuffer, TouchEventType.OnTouchDown, this.touches.buffer[i]);
                        this.DispatchTouchEvent(this.listenerBuffer, TouchEventType.OnTouchDown, this.touches.buffer[i]);
                        this.touchAnalyzer.RecordStart(this.touches.buffer[i], this.listenerBuffer);
                    }
                    break;
                // Listeners from the finger's previous event get OnTouchOut first, then the
                // current listeners get OnTouchUp. Each RecordEnd result is then dispatched to its
                // own listener list with its own event type and parameter.
                case TouchPhase.Ended:
                    {   
                        this.ProcessInOutCheck(this.listenerBuffer, TouchEventType.OnTouchUp, this.touches.buffer[i]);
                        this.DispatchTouchEvent(this.listenerBuffer, TouchEventType.OnTouchUp, this.touches.buffer[i]);
                        List<TouchRecordAnalyzeResult> results = this.touchAnalyzer.RecordEnd(this.touches.buffer[i], this.listenerBuffer, TouchPPI);
                        for (int j = 0; j < results.Count; j ++)
                        {
                            this.DispatchTouchEvent(results[j].listeners, results[j].type, results[j].param);
                        }
                    }
                    break;
                // Moved and Stationary are handled alike: enter and leave changes first, then
                // OnTouch on every frame the finger stays down.
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    {
                        this.ProcessInOutCheck(this.listenerBuffer, TouchEventType.OnTouch, this.touches.buffer[i]);
                        this.DispatchTouchEvent(this.listenerBuffer, TouchEventType.OnTouch, this.touches.buffer[i]);
                        this.touchAnalyzer.Record(this.touches.buffer[i], this.listenerBuffer);
                    }
                    break;
                }
            }
        }
    }

    #region 内部函数
    /// <summary>
    /// 进入手指覆盖判断优化
    /// 当手指不再屏幕范围内或正好碰到屏幕元素，能够迅速过滤错误的响应对象
    /// 增设当监听者进入/脱离当前接触区域时该方法对于脱离操作需要进行通知
    /// </summary>
    private void ProcessInOutCheck(LazyList<ITouchable> listeners, TouchEventType touchEventType, UniTouch touch)
    {
        // An entry per fingerId is created the first time that finger is seen, and it is never
        // removed.
        if (!this.inOutCheckDic.ContainsKey(touch.fingerId))
        {
            this.inOutCheckDic[touch.fingerId] = new LazyList<ITouchable>();
        }

        LazyList<ITouchable> curList = this.inOutCheckDic[touch.fingerId];
        switch (touchEventType)
        {
        case TouchEventType.OnTouch:
            {
                // Compares against the previous list: a listener new to this finger gets
                // OnTouchIn, and one already present is struck from curList; whatever remains in
                // curList has left and gets OnTouchOut. For example, previous {A, B} and current
                // {B, C} give In to C and Out to A.
                for (int i = 0; i < listeners.count; i ++)
                {
                    if (!curList.Contains(listeners.buffer[i]))
                    {
                        this.SendTouchEvent(listeners.buffer[i], TouchEventType.OnTouchIn, touch);
                    }
                    else
                    {
                        curList.Remove(listeners.buffer[i]);
                    }
                }
                for (int i = 0; i < curList.count; i ++)
                {
                    this.SendTouchEvent(curList.buffer[i], TouchEventType.OnTouchOut, touch);
                }

                // curList is refilled with the current listeners, {B, C} in the example, for the
                // next comparison.
                curList.Clear(false);
                curList.AddRange(listeners);
            }
            break;

        case TouchEventType.OnTouchDown:
            {
                // On touch down every current listener enters, and stale entries left for a reused
                // fingerId are replaced without an OnTouchOut.
                for (int i = 0; i < listeners.count; i ++)
                {
                    this.SendTouchEvent(listeners.buffer[i], TouchEventType.OnTouchIn, touch);
                }
                curList.Clear(false);
                curList.AddRange(listeners);
            }
            break;

        case TouchEventType.OnTouchUp:
            {
                // On touch up only the previous listeners leave. A listener that appears only on
                // the release frame gets OnTouchUp but neither OnTouchIn nor OnTouchOut.
                for (int i = 0; i < curList.count; i ++)
                {
                    this.SendTouchEvent(curList.buffer[i], TouchEventType.OnTouchOut, touch);
                }
                curList.Clear(false);
            }
            break;
        }
    }

    private void DispatchTouchEvent(LazyList<ITouchable> listeners, TouchEventType eventType, object param)
    {
        // Visits only the first count entries of buffer.
        for (int i = 0; i < listeners.count; i ++)
        {
            this.SendTouchEvent(listeners.buffer[i], eventType, param);
        }
    }

    private void DispatchTouchEvent(List<ITouchable> listeners, TouchEventType eventType, object param)
    {
        for (int i = 0; i < listeners.Count; i ++)
        {
            this.SendTouchEvent(listeners[i], eventType, param);
        }
    }

    /// <summary>
    /// Null listeners are skipped. The parameter is cast with as, so OnFlick receives a FlickInfo,
    /// the other events receive a UniTouch, and a parameter of the wrong type arrives as null.
    /// Event types without a case are ignored.
    /// </summary>
    private void SendTouchEvent(ITouchable listener, TouchEventType eventType, object param)
    {
        if (listener == null)
        {
            return;
        }
        switch (eventType)
        {
        case TouchEventType.OnTouch:
            listener.OnTouch(param as UniTouch);
            break;
        case TouchEventType.OnTouchDown:
            listener.OnTouchDown(param as UniTouch);
            break;
        case TouchEventType.OnTouchUp:
            listener.OnTouchUp(param as UniTouch);
            break;
        case TouchEventType.OnTouchIn:
            listener.OnTouchIn(param as UniTouch);
            break;
        case TouchEventType.OnTouchOut:
            listener.OnTouchOut(param as UniTouch);
            break;
        case TouchEventType.OnTap:
            listener.OnTap(param as UniTouch);
            break;
        case TouchEventType.OnFlick:
            listener.OnFlick(param as FlickInfo);
            break;
        }
    }
    
    /// <summary>
    /// 传入的触碰监听者列表。
    /// 从全局碰撞组的前景监听者列表开始查找，若有，屏蔽后方数据；
    /// 若没有，在输入方式为基于屏幕时，遍历碰撞组的2D、3D碰撞器列表；
    /// 若没有，从全局碰撞组的后景监听者列表中查找，若有，屏蔽更进深的数据
    /// </summary>
    private void GetValidListenersToBuffer(UniTouch touch)
    {
        // The shared buffer is rebuilt for each touch, so its contents hold only until the next
        // touch is processed.
        this.listenerBuffer.Clear(false);
        
        // 检查全局前景监听者
        for (int i = 0; i < this.globalForegroundList.Count; i ++)
        {
            // A consuming foreground listener is itself included, and only what follows it is cut
            // off. For example, foreground [A order 0, B order 1 consume] gives {A, B} and no
            // collider or background listeners.
            this.listenerBuffer.Add(this.globalForegroundList[i].listener);
            if (this.globalForegroundList[i].consume)
            {
                return;
            }
        }
        
        if (touch.type == UniTouchType.ScreenTouch)
        {   // 仅于屏幕触碰是响应碰撞组
            // 屏幕空间
            for (int i = 0; i < this.colliderObject2DList.Count; i ++)
            {
                bool consume = false;
                // 2D cameras, in descending depth, are all tried before any 3D camera. A consuming
                // collider under any camera ends the search, which skips deeper cameras and the
                // background list.
                this.listenerBuffer.AddRange(this.colliderObject2DList[i].GetValidListeners(touch.position, out consume));
                if (consume)
                {
                    return;
                }
            }
            // 3D空间
            for (int i = 0; i < this.colliderObject3DList.Count; i ++)
            {
                bool consume = false;
                // 3D cameras follow, also in descending depth, each contributing its raycast hits
                // nearest first.
                this.listenerBuffer.AddRange(this.colliderObject3DList[i].GetValidListeners(touch.position, out consume));
                if (consume)
                {
                    return;
                }
            }
        }
        
        // 检查全局后景监听者
        for (int i = 0; i < this.globalBackgroundList.Count; i ++)
        {
            // Background listeners are reached only when nothing earlier consumed the touch, and
            // they are cut off in the same way as foreground ones.
            this.listenerBuffer.Add(this.globalBackgroundList[i].listener);
            if (this.globalBackgroundList[i].consume)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Accepts 0 up to one less than UniTouchControllerNum.Num, and rejects negative values.
    /// </summary>
    private bool IsControllerNumValid(int controllerNum)
    {
        return controllerNum >= 0 && (int)controllerNum < (int)UniTouchControllerNum.Num;
    }
    #endregion
}
}
