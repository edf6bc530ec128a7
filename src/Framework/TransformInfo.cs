/*
 * A cloneable snapshot of position, Euler rotation and scale. The direction properties rebuild a
 * quaternion from the stored angles on every access.
 */
using System;
using UnityEngine;

namespace TelmeLor.Framework
{
    /// <summary>
    /// 为什么要要把Transform存为欧拉角？ 模型在世界坐标系下会变换的很奇怪
    /// </summary>
    public class TransformInfo : ICloneable
    {
        public Vector3 position;
        public Vector3 eulerAngle;
        public Vector3 localScale;

        public TransformInfo(Vector3 position, Quaternion rotation, Vector3 localScale)
        {
            this.position = position;
            // Only the Euler angles are stored, not the quaternion itself.
            eulerAngle = rotation.eulerAngles;
            this.localScale = localScale;
        }

        public TransformInfo(Vector3 position, Vector3 eulerAngle, Vector3 localScale)
        {
            this.position = position;
            this.eulerAngle = eulerAngle;
            this.localScale = localScale;
        }

        public Vector3 up { get { return Quaternion.Euler(eulerAngle) * Vector3.up; } }
        public Vector3 forward { get { return Quaternion.Euler(eulerAngle) * Vector3.forward; } }
        public Vector3 right { get { return Quaternion.Euler(eulerAngle) * Vector3.right; } }

        public bool Equals(TransformInfo other)
        {
            // Unity's Vector3 == tolerates tiny differences, so this comparison is approximate;
            // the method overloads Equals rather than overriding it.
            return position == other.position && eulerAngle == other.eulerAngle && localScale == other.localScale;
        }

        public bool DiffEquals(TransformInfo other, float threshould)
        {
            // Passes when the combined position, angle and scale differences are at or below
            // threshould.
            return (position - other.position).GetAbs().Sum() + (eulerAngle - other.eulerAngle).GetAbs().Sum() +
                   (localScale - other.localScale).GetAbs().Sum() <= threshould;
        }

        public object Clone()
        {
            return new TransformInfo(position, eulerAngle, localScale);
        }
    }
}
