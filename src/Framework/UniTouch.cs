/*
 * Defines UniTouch, a mutable, cloneable copy of a Unity Touch that adds a source type, a
 * controller number and a validity flag, and FlickInfo, the plain data object handed to
 * ITouchable.OnFlick.
 */
using System;

namespace TelmeLor.Framework
{
using UnityEngine;

/// <summary>
/// Plain field holder; the manager only forwards it as the OnFlick argument.
/// </summary>
public class FlickInfo
{
    public int fingeId;
    public float speed;
    public Vector2 direction;
    public Vector2 startPos;
    public Vector2 endPos;
    public UniTouchType type;
    public int controllerNum;
}
public class UniTouch : System.ICloneable  {
    #region 成员变量
    /// <summary>
    /// Unique index for touch.
    /// </summary>
    public int fingerId;

    /// <summary>
    /// The position of the touch in pixel coordinates.
    /// </summary>
    public Vector2 position;

    /// <summary>
    /// The delta position of the touch in pixel coordinates since last update.
    /// </summary>
    public Vector2 deltaPosition;

    /// <summary>
    /// Time delta since last update.
    /// </summary>
    public float deltaTime;

    /// <summary>
    /// Number of taps.
    /// </summary>
    public int tapCount;

    /// <summary>
    /// Describes the phase of a touch.
    /// </summary>
    public TouchPhase phase;

    /// <summary>
    /// Indicate this touch is valid or not.
    /// </summary>
    public bool valid;

    /// <summary>
    /// The manager tests only ScreenTouch touches against colliders.
    /// </summary>
    public UniTouchType type;

    public int controllerNum;
    #endregion

    #region 构造方法
    /// <summary>
    /// Starts in phase Canceled, so IsOnScreen is false even though valid is true.
    /// </summary>
    public UniTouch()
    {
        this.fingerId = 0;
        this.position = Vector2.zero;
        this.deltaPosition = Vector2.zero;
        this.deltaTime = 0f;
        this.tapCount = 0;
        this.phase = TouchPhase.Canceled;
        this.valid = true;
        this.type = UniTouchType.ScreenTouch;
        this.controllerNum = 0;
    }

    public UniTouch(Touch touch)
        : this(touch, UniTouchType.ScreenTouch, 0)
    {
    }

    public UniTouch(Touch touch, UniTouchType type)
        : this(touch, type, 0)
    {
    }

    /// <summary>
    /// SetTouch leaves valid, type and controllerNum untouched, which is why this constructor sets
    /// them.
    /// </summary>
    public UniTouch(Touch touch, UniTouchType type, int controllerNum)
    {
        this.SetTouch(ref touch);
        this.valid = true;
        this.type = type;
        this.controllerNum = controllerNum;
    }
    #endregion

    #region 属性
    /// <summary>
    /// False for invalid touches and for touches that have ended or been cancelled.
    /// </summary>
    public bool IsOnScreen
    {
        get
        {
            return this.valid && this.phase != TouchPhase.Ended && this.phase != TouchPhase.Canceled;
        }
    }
    #endregion

    #region 核心方法
    /// <summary>
    /// Copies only the fields of Unity's Touch, so an object refilled from another touch keeps its
    /// own valid flag, type and controllerNum.
    /// </summary>
    public void SetTouch(ref Touch touch)
    {
        this.fingerId = touch.fingerId;
        this.position = touch.position;
        this.deltaPosition = touch.deltaPosition;
        this.deltaTime = touch.deltaTime;
        this.tapCount = touch.tapCount;
        this.phase = touch.phase;
    }

    /// <summary>
    /// Member-wise copy. Every field is a value type, so the clone shares no state with the
    /// original.
    /// </summary>
    public object Clone()
    {
        return new UniTouch()
        {
            fingerId = this.fingerId,
            position = this.position,
            deltaPosition = this.deltaPosition,
            deltaTime = this.deltaTime,
            tapCount = this.tapCount,
            phase = this.phase,
            valid = this.valid,
            type = this.type,
            controllerNum = this.controllerNum,     
        };
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("UniTouch: ");
        sb.Append("fingerId: ");
        sb.Append(this.fingerId);
        sb.Append(", position: ");
        sb.Append(this.position);
        sb.Append(", deltaPosition: ");
        sb.Append(this.deltaPosition);
        sb.Append(", deltaTime: ");
        sb.Append(this.deltaTime);
        sb.Append(", tapCount: ");
        sb.Append(this.tapCount);
        sb.Append(", phase: ");
        sb.Append(this.phase);
        sb.Append(", valid: ");
        sb.Append(this.valid);
        sb.Append(", type: ");
        sb.Append(this.type);
        sb.Append(", controllerNum: ");
        sb.Append(this.controllerNum);
        return sb.ToString();
    }

    /// <summary>
    /// A default touch with valid set to false: phase Canceled, position zero, and IsOnScreen
    /// false.
    /// </summary>
    public static UniTouch GetInvalidTouch()
    {
        UniTouch touch = new UniTouch();
        touch.valid = false;
        return touch;
    }
    #endregion
}
}
