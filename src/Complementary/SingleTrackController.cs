using UnityEngine;

using TelmeLor;
using TelmeLor.Complementary;


using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Follows a point along a single cloned Bezier curve, without any track forking.
	/// </summary>
	public class SingleTrackController {
		#region IBase Interface

		//Default value must be assigned before entering InitOnce
		public void InitOnce() {
			// Track data is loaded only once per instance, however many times InitOnce is called.
			if(!isInitOnceDone) {
				isInitOnceDone = true;

				GameDataCenter.InitOnce();
				GameDataCenter.trackDataStorage.Load();
			}
		}

		public void InitTrackData(BezierCurve3D curve)
		{
			// Works on a clone so moving and inserting nodes never changes the source curve.
			currentCurve = curve.Clone() as BezierCurve3D;
		}

		/// <summary>
		/// Requires InitTrackData first, because currentCurve is not null-checked here. The
		/// inserted head node is marked to auto-destruct, so it can be removed once it has been
		/// passed.
		/// </summary>
		public void PrepareStartCurve(Vector3 position, Vector3 tangent, Vector3 up)
		{
			BezierCurveNode3D preDefineStart = new BezierCurveNode3D();
			preDefineStart.position = position;
			preDefineStart.outTangent = tangent;
			preDefineStart.inTangent = -tangent;
			preDefineStart.up = up;
			preDefineStart.isAutoDestruct = true;
			currentCurve.InsertNode(preDefineStart,0);
		}
		
		public BezierCurvePoint3D InitTargetPoint()
		{
			if (currentCurve != null) {
				prevNode = currentCurve.head;
				nextNode = currentCurve.GetNextNode(0);
				localDist = 0;
				currentCurve.RefGetPoint(pointData, prevNode, nextNode, 0);
				// The clone is returned so callers cannot change the internal cursor state.
				// Returns null if no curve is loaded.
				return pointData.Clone() as BezierCurvePoint3D;
			}
			return null;
		}

		public BezierCurvePoint3D InitTargetPoint(Vector3 position)
		{
			if (currentCurve != null) {
				float t, distance;
				currentCurve.GetNearestNodes(position, out prevNode, out nextNode, out t, out distance);
				// localDist is the arc distance into the current segment. For example, t = 0.5 on
				// a segment 10 long gives 5.
				localDist = t * prevNode.arcLengthToNext;
				currentCurve.RefGetPoint(pointData, prevNode, nextNode, t);
				
				return pointData.Clone() as BezierCurvePoint3D;
			}
			return null;
		}
		
		//runtime
		
		public void MoveTargetPoint(float movingDist, BezierCurvePoint3D result)
		{
			if (currentCurve != null) {
				// The cursor is advanced in place through the ref parameters, and the result is
				// copied into the caller's object so no allocation happens per frame.
				currentCurve.Move(movingDist, pointData.position, ref pointData, ref prevNode, ref nextNode, ref localDist);
				result.CopyFrom(pointData);
			}
		}
		
		public BezierCurve3D GetCurrentCurve() {
			return currentCurve;
		}
		
		public void TransformCurves(Vector3 diff)
		{
			if (currentCurve != null) {
				// Translates the whole curve by diff by moving its head to a shifted target.
				currentCurve.TransformCurve(currentCurve.head, currentCurve.head.position + diff);

			}
		}
		#endregion
		
		#region Refs Copied by Reference
		#endregion
		
		#region Refs Allocated Inside InitOnce
		#endregion
		
		public bool IsChangingTrack { get; private set; }
		
		private BezierCurve3D currentCurve;
		private BezierCurvePoint3D pointData = new BezierCurvePoint3D();
		
		//Locomotion
		private float localDist;
		private BezierCurveNode3D prevNode, nextNode;
		
		public bool canChangeTrack;

		private BezierCurveNode3D nextTrackHead;
		
		private float latestAppendTrackNodeCount;
		
		private bool isInitOnceDone =  false;
	}
}
