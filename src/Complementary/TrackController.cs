using UnityEngine;
using System.Collections.Generic;

using TelmeLor;
using TelmeLor.Complementary;


using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	/// <summary>
	/// Follows a point along the current curve and, when allowed, forks onto another available
	/// curve at connect nodes.
	/// </summary>
	public class TrackController {

		public event System.Action onChangeTrackStart;
		public event System.Action onChangeTrackDone;
		#region IBase Interface

		//Default value must be assigned before entering InitOnce
		public void InitOnce() {
			if(!isInitOnceDone) {
				isInitOnceDone = true;
				
				GameDataCenter.InitOnce();
				GameDataCenter.trackDataStorage.Load();
				availableCurveList = new List<BezierCurve3D>();
			}
		}
		
		public bool InitTrackData(string trackName)
		{
			TrackData track;
			if (GameDataCenter.trackDataStorage.TryGetData(trackName, out track)) {
				InitTrackData(track);
				return true;
			}
			return false;
		}
	
		public void InitTrackData(TrackData track)
		{
			// Every curve is cloned, so forking and reshuffling never change the stored track
			// data.
			availableCurveList.Clear();
			for (int i = 0; i < track.curves.Count; ++i ) {
				availableCurveList.Add(track.curves[i].Clone() as BezierCurve3D);
			}
			if (availableCurveList.Count > 0) {
				currentCurve = availableCurveList[0].Clone() as BezierCurve3D;
			} else {
				currentCurve = null;
			}
			// Forking stays off after loading until canChangeTrack is set.
			canChangeTrack = false;
			IsChangingTrack = false;
			
			
		}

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
				return pointData.Clone() as BezierCurvePoint3D;
			}
			return null;
		}

		public BezierCurvePoint3D InitTargetPoint(Vector3 position)
		{
			if (currentCurve != null) {
				float t, distance;
				currentCurve.GetNearestNodes(position,out prevNode, out nextNode, out t, out distance);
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
				bool isChanged = false;
				bool isChangingDone = false;
				// The move is simulated first to learn which nodes will be passed this step. Fork
				// splicing must finish before the real Move below.
				List<BezierCurveNode3D> markedNodes =  currentCurve.SimulateMove(movingDist, pointData.position, prevNode, nextNode, localDist);
				if ( markedNodes.Count > 0) {
					for ( int i = 0; i < markedNodes.Count; ++i ) {
						BezierCurveNode3D node = markedNodes[i];
						// Takes only the first valid connect node. The break stops further marked
						// nodes from being processed this step.
						if (node.isConnectNode && node.connectCurveIndex >= 0 && node.connectNodeIndex >= 0 && canChangeTrack) {
							//fork!
							BezierCurve3D newCurve = (this.availableCurveList[node.connectCurveIndex].Clone() as BezierCurve3D).GetReshuffledCurve(node.connectNodeIndex);
							newCurve.SetFirstVisit(false);
							// Drops the nodes between the connect node and the point behind the
							// cursor, so the new curve follows right after the fork.
							currentCurve.RemoveNodes(currentCurve.GetNextNode(node), currentCurve.GetPrevNode(prevNode));
							int nodeIndex = currentCurve.nodes.IndexOf(node);
							//When adding curves, we want to make sure that the previous and the new curve seem to mesh together smoothly
							BezierCurveNode3D newNode = new BezierCurveNode3D();
							Vector3 tangentVec = newCurve.head.position - node.position;
							newNode.outTangent = tangentVec.normalized;
							newNode.inTangent = -newNode.outTangent;
							// The bridge node's up vector is the average of both ends' up vectors,
							// which smooths the roll across the join.
							newNode.up = 0.5f * ( newCurve.head.up + node.up );
							// The bridge node sits roughly halfway, pulled along the fork node's
							// out tangent by 70% of the gap so the join bends gently.
							newNode.position = 0.5f * ( node.position + newCurve.head.position + node.outTangent * tangentVec.magnitude * 0.7f );
							newNode.hasVisited = true;
							currentCurve.InsertNode(newNode, nodeIndex+1);
							++nodeIndex;
							// Marks the old curve's nodes to auto-destruct before the new curve is
							// appended after the bridge node.
							currentCurve.SetAutoDestruct(true);
							currentCurve.InsertCurve(newCurve, nodeIndex+1, true);
							isChanged = true;
							nextTrackHead = newCurve.head;
							IsChangingTrack = true;
							break;
						} else if ( IsChangingTrack && node == nextTrackHead ) {
							isChangingDone = true;
							nextTrackHead = null;
							IsChangingTrack = false;
						}


					}
				}
				currentCurve.Move(movingDist, pointData.position, ref pointData, ref prevNode, ref nextNode, ref localDist);

				// Events fire after Move, so listeners see the cursor already advanced.
				if ( isChanged ) {
					//display change

					if (onChangeTrackStart != null)
					{
						onChangeTrackStart();	
					}
					
				}
				if ( isChangingDone ) {
					if (onChangeTrackDone != null)
					{
						onChangeTrackDone();	
					}
				}
				result.CopyFrom(pointData);
			}
		}
		
		
		
		public BezierCurve3D GetCurrentCurve() {
			return currentCurve;
		}
		
		/// <summary>
		/// Shifts the current curve and every source curve together, so later forks line up with
		/// the moved track.
		/// </summary>
		public void TransformCurves(Vector3 diff)
		{
			if (currentCurve != null) {
				currentCurve.TransformCurve(currentCurve.head, currentCurve.head.position + diff);
			}
			for ( int i = 0; i < availableCurveList.Count; ++i ) {
				availableCurveList[i].TransformCurve(availableCurveList[i].head, availableCurveList[i].head.position + diff);
			}
		}
		
		#endregion
		
		#region Refs Copied by Reference

		List<BezierCurve3D> availableCurveList;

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
