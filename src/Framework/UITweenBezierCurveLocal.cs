/*
 * Moves the target transform in local space along a BezierCurve3D and can turn it to face the
 * curve's tangent. Tween stores the curve and starts the shared timer. Each update samples the
 * curve at the eased rate, and the finish snaps the transform to the curve's end node.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	//Used in Local Space
	public class UITweenBezierCurveLocal : UITweenBase
	{
		public bool			useRotation;			//是否使用轨迹插值旋转

		protected BezierCurve3D	curve;			//当前轨迹
		protected BezierCurvePoint3D pointData = new BezierCurvePoint3D();	//当前坐标值

		private Transform _mTrans;

		public override void InitOnce ()
		{
			if (!isInitOnceDone)
			{
				if (targetGameObject == null)
				{
                    targetGameObject = gameObject;
				}
				_mTrans = targetGameObject.transform;
			}
			base.InitOnce ();
		}

		public virtual void Tween(BezierCurve3D curve, float time, TweenType tweenType, bool useCurrentState, System.Action<UITweenBase> endCallback)
		{
			// Prepends a node at the current local position so the motion starts where the object
			// is instead of jumping to the curve head. Without rotation, the new node's tangent
			// points straight at the old head.
			if (useCurrentState)
			{
				BezierCurveNode3D firstNode = new BezierCurveNode3D();
				firstNode.arcStep = 0.1f;
				firstNode.position = _mTrans.localPosition;
				if (useRotation)
				{
					// Uses the local-space forward and up as tangents, matching the local positions.
					firstNode.outTangent = _mTrans.localRotation * Vector3.forward;
					firstNode.up = _mTrans.localRotation * Vector3.up;
				}
				else
				{
					firstNode.outTangent = (curve.head.position - firstNode.position).normalized;
					firstNode.up = curve.head.up;
				}
				firstNode.inTangent = -firstNode.outTangent;
				curve.InsertNode(firstNode, 0);
			}
			this.curve = curve;

			this.tweenType = tweenType;
			tweenEndCallback = endCallback;
			tweenTimer.Start(time, OnTimerFinish, OnTimerUpdate);
		}

		protected override void OnTimerUpdate(GeneralTimer timer)
		{
			curve.RefGetPoint(pointData, timer.GetEaseRate(tweenType));
			_mTrans.localPosition = pointData.position;
			if (useRotation)
			{
				_mTrans.localRotation = Quaternion.LookRotation(pointData.tangent, pointData.up);
			}
			base.OnTimerUpdate (timer);
		}

		protected override void OnTimerFinish(GeneralTimer timer)
		{
			BezierCurveNode3D endNode = null;
			// A looping curve ends back at its head, so that node gives the final pose.
			if (curve.isLoop)
			{
				endNode = curve.head;
			}
			else
			{
				endNode = curve.tail;
			}
			_mTrans.localPosition = endNode.position;
			if (useRotation)
			{
				_mTrans.localRotation = Quaternion.LookRotation(endNode.outTangent, endNode.up);
			}
			base.OnTimerFinish (timer);
		}
	}
}
