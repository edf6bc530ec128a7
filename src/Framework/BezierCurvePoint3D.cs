using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Framework
{
    /// <summary>
    /// Bezier Curve Point 3D. 
    /// </summary>
    public class BezierCurvePoint3D : System.ICloneable
    {
        #region public properties
        /// <summary>
        /// 3dPosition.
        /// </summary>
        public Vector3 position;

        /// <summary>
        /// Tangent.
        /// </summary>
        public Vector3 tangent;

        /// <summary>
        /// Up.
        /// </summary>
        public Vector3 up;
        #endregion

        #region public methods
        /// <summary>
        /// Do to clone.
        /// </summary>
        public object Clone()
        {
            // Vector3 is a struct, so the copy shares no state with this point.
            return new BezierCurvePoint3D
            {
                position = this.position,
                tangent = this.tangent,
                up = this.up,
            };
        }

        /// <summary>
        /// Do to copy data from other.
        /// </summary>
        public void CopyFrom(BezierCurvePoint3D other)
        {
            // The argument order is source then destination: other's values are written into this
            // point.
            SystemUtil.Copy(ref other.position, ref this.position);
            SystemUtil.Copy(ref other.tangent, ref this.tangent);
            SystemUtil.Copy(ref other.up, ref this.up);
        }
        #endregion
    }
}
