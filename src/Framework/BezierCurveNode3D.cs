/*
 * Holds one spline node's position, tangents and up vector, plus cached data for the segment to
 * its successor: the two bezier handles and the straight and arc lengths. The owning curve calls
 * OnChangePrev and OnChangeNext whenever a neighbour changes. OnChangeNext reads the successor's
 * inPosition, so the successor's OnChangePrev should run first. isAutoDestruct and hasVisited are
 * runtime flags used while walking a curve and are left out of Clone and JSON.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Framework
{
    /// <summary>
    /// Bezier Curve Node 3D. 
    /// </summary>
    public class BezierCurveNode3D : IFCJSONable, System.ICloneable
    {
        #region const
        /// <summary>
        /// Bake step for arched length.
        /// </summary>
        public float arcStep = 0.01f;
        #endregion

        #region public properties
        /// <summary>
        /// 現在の座標.
        /// </summary>
        public Vector3 position;

        /// <summary>
        /// inTangent.
        /// </summary>
        public Vector3 inTangent;

        /// <summary>
        /// outTangent.
        /// </summary>
        public Vector3 outTangent;

        /// <summary>
        /// up.
        /// </summary>
        public Vector3 up;

        /// <summary>
        /// inポジション.
        /// </summary>
        public Vector3 inPosition;

        /// <summary>
        /// outポジション.
        /// </summary>
        public Vector3 outPosition;

        /// <summary>
        /// 直線距離でのnext位置までの長さ.
        /// </summary>
        public float lineLengthToNext;

        /// <summary>
        /// arcLength in next position.
        /// </summary>
        public float arcLengthToNext;

        /// <summary>
        /// isAutoDestruct.
        /// </summary>
        public bool isAutoDestruct;

        /// <summary>
        /// hasVisited.
        /// </summary>
        public bool hasVisited;

        /// <summary>
        /// isConnectNode.
        /// </summary>
        public bool isConnectNode;

        /// <summary>
        /// connectCurveIndex.
        /// </summary>
        public int connectCurveIndex;

        /// <summary>
        /// connectNodeIndex.
        /// </summary>
        public int connectNodeIndex;
        #endregion

        #region public methods
        /// <summary>
        /// Do when modify next node.
        /// </summary>
        public virtual void OnChangeNext(BezierCurveNode3D nextNode, bool calculateLength = true)
        {
            // Each handle sits one third of the straight distance along its tangent. Example: a
            // successor 6 units away with outTangent (1,0,0) puts outPosition 2 units ahead on x.
            lineLengthToNext = MathUtil.Vector3Distance(ref position, ref nextNode.position);
            outPosition = position + outTangent * lineLengthToNext / 3f;
            if (calculateLength)
            {
                // The arc length is the sum of chords between samples taken every arcStep of the
                // bezier parameter, about 1/arcStep chords, and a chord sum never exceeds the true
                // arc. Whether ratio lands exactly on 1 depends on float accumulation.
                arcLengthToNext = 0f;
                float ratio = 0f;
                Vector3 prevPos = position;
                Vector3 calcPos = prevPos;
                while (ratio <= 1f)
                {
                    MathUtil.RefCubicBezier(ref calcPos,
                        ref position,
                        ref outPosition,
                        ref nextNode.position,
                        ref nextNode.inPosition, ratio);
                    arcLengthToNext += MathUtil.Vector3Distance(ref prevPos, ref calcPos);
                    prevPos = calcPos;
                    ratio += arcStep;
                }
            }
        }

        /// <summary>
        /// Do when modify previous node.
        /// </summary>
        public virtual void OnChangePrev(BezierCurveNode3D prevNode)
        {
            float prevLength = MathUtil.Vector3Distance(ref position, ref prevNode.position);
            // When inTangent is opposite outTangent, as AutoSetTangent and TransformCurve set it,
            // inPosition lies behind the node by a third of the distance to prevNode.
            inPosition = position + inTangent * prevLength / 3f;
        }

        /// <summary>
        /// Swap in and out tangents.
        /// </summary>
        public virtual void SwapTangent()
        {
            // The handles still hold their old positions, so OnChangePrev and OnChangeNext must
            // run afterwards to move them.
            Vector3 temp = inTangent;
            inTangent = outTangent;
            outTangent = temp;
        }

        /// <summary>
        /// Update tangents from in and out positions.
        /// </summary>
        public virtual void FlushPositionToDirection()
        {
            // Inverse of the handle placement: directions are taken from the stored handles and
            // normalized. A handle at the node's own position gives a zero tangent.
            inTangent = (inPosition - position).normalized;
            outTangent = (outPosition - position).normalized;
        }

        /// <summary>
        /// Do to clone.
        /// </summary>
        public virtual object Clone()
        {
            // Copies geometry, cached lengths and connect fields; arcStep, isAutoDestruct and
            // hasVisited start at their defaults on the copy.
            return new BezierCurveNode3D
            {
                position = this.position,
                inTangent = this.inTangent,
                outTangent = this.outTangent,
                up = this.up,
                inPosition = this.inPosition,
                outPosition = this.outPosition,
                lineLengthToNext = this.lineLengthToNext,
                arcLengthToNext = this.arcLengthToNext,

                isConnectNode = this.isConnectNode,
                connectCurveIndex = this.connectCurveIndex,
                connectNodeIndex = this.connectNodeIndex
            };
        }

        #region Json
        /// <summary>
        /// Do to set json data from node data.
        /// </summary>
        public virtual JSONNode DataToJson()
        {
            // Writes the same fields that Clone copies.
            JSONClass json = new JSONClass();
            json["position"] = position.DataToJson();
            json["inTangent"] = inTangent.DataToJson();
            json["outTangent"] = outTangent.DataToJson();
            json["up"] = up.DataToJson();
            json["inPosition"] = inPosition.DataToJson();
            json["outPosition"] = outPosition.DataToJson();
            json["lineLengthToNext"].AsFloat = lineLengthToNext;
            json["arcLengthToNext"].AsFloat = arcLengthToNext;
            json["isConnectNode"].AsBool = isConnectNode;
            json["connectCurveIndex"].AsInt = connectCurveIndex;
            json["connectNodeIndex"].AsInt = connectNodeIndex;
            return json;
        }

        /// <summary>
        /// Do to set node data from json.
        /// </summary>
        public virtual void JsonToData(JSONNode json)
        {
            position = position.JsonToData(json["position"]);
            inTangent = inTangent.JsonToData(json["inTangent"]);
            outTangent = outTangent.JsonToData(json["outTangent"]);
            up = up.JsonToData(json["up"]);
            inPosition = inPosition.JsonToData(json["inPosition"]);
            outPosition = outPosition.JsonToData(json["outPosition"]);
            lineLengthToNext = json["lineLengthToNext"].AsFloat;
            arcLengthToNext = json["arcLengthToNext"].AsFloat;
            isConnectNode = json["isConnectNode"].AsBool;
            connectCurveIndex = json["connectCurveIndex"].AsInt;
            connectNodeIndex = json["connectNodeIndex"].AsInt;
        }
        #endregion

        /// <summary>
        /// Do to the node data is same with other.
        /// </summary>
        public virtual bool Equals(BezierCurveNode3D other)
        {
            if (other == null) { return false; }
            // Unity's Vector3 == treats nearly equal vectors as equal, while the float lengths
            // must match exactly.
            return
                (this.position == other.position) &&
                (this.inTangent == other.inTangent) &&
                (this.outTangent == other.outTangent) &&
                (this.up == other.up) &&
                (this.inPosition == other.inPosition) &&
                (this.outPosition == other.outPosition) &&
                (this.lineLengthToNext == other.lineLengthToNext) &&
                (this.arcLengthToNext == other.arcLengthToNext) &&
                (this.isConnectNode == other.isConnectNode) &&
                (this.connectCurveIndex == other.connectCurveIndex) &&
                (this.connectNodeIndex == other.connectNodeIndex);
        }
        #endregion
    }
}
