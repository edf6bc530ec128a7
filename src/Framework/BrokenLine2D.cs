using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
namespace TelmeLor.Framework
{
/// <summary>
/// Ordered polyline of nodes. Each node caches its tangent and length toward the next node, so any
/// change to order, position or isLoop must rechain the affected neighbours through OnChangeNext.
/// </summary>
public class BrokenLine2D : IFCJSONable, ICloneable, ICopyable<BrokenLine2D>
{
	/// <summary>
	/// The name.
	/// </summary>
	public string						name			=	"NewLine";

	/// <summary>
	/// The nodes.
	/// </summary>
	public LazyList<BrokenLineNode2D>	nodes;

	/// <summary>
	/// Indicates this line is a loop, connected head and tail node.
	/// </summary>
	public bool							isLoop;

	/// <summary>
	/// Initializes a new instance of the <see cref="BrokenLine2D"/> class.
	/// </summary>
	public BrokenLine2D()
	{
		nodes	=	new LazyList<BrokenLineNode2D>();
	}

	/// <summary>
	/// Gets the head node.
	/// </summary>
	/// <value>The head node.</value>
	public BrokenLineNode2D head
	{
		get
		{
			// Reads the backing buffer directly, so only the first count entries are valid.
			return nodes.count > 0 ? nodes.buffer[0] : null;
		}
	}

	/// <summary>
	/// Gets the tail node.
	/// </summary>
	/// <value>The tail node.</value>
	public BrokenLineNode2D tail
	{
		get
		{
			return nodes.count > 0 ? nodes.buffer[nodes.count-1] : null;
		}
	}

	//
	//	Utility
	//
	
	public virtual object	Clone()
	{
		BrokenLine2D newLine		=	new BrokenLine2D();
		newLine.name				=	name;
		for(int i=0;i<nodes.count;i++)
		{
			// Nodes are cloned, not shared, so edits to the copy never move this line's nodes.
			// isAutoDestruct is not carried over by the node clone.
			newLine.nodes.Add(nodes.buffer[i].Clone() as BrokenLineNode2D);
		}
		newLine.isLoop				=	isLoop;
		return newLine;
	}

	public virtual void		Copy(BrokenLine2D sample)
	{
		// Cloning the sample first means this line never ends up sharing node objects with the
		// sample.
		BrokenLine2D newLine		=	sample.Clone() as BrokenLine2D;
		name				=	newLine.name;
		nodes				=	newLine.nodes;
		isLoop				=	newLine.isLoop;
	}

	public virtual JSONNode		DataToJson()
	{
		JSONClass jsonClass		=	new JSONClass();
		jsonClass["name"]		=	name;
		// NODES ARRY
		JSONArray jsonNodeArry	=	new JSONArray();
		for(int i=0;i<nodes.count;i++)
		{
			jsonNodeArry[i]		=	nodes.buffer[i].DataToJson();
		}
		jsonClass["nodes"]		=	jsonNodeArry;
		// isLoop is written last, and JsonToData reads it back by key, so the order inside the
		// object does not matter.
		jsonClass["isLoop"].AsBool	=	isLoop;
		return jsonClass;
	}
	
	public virtual void		JsonToData(JSONNode json)
	{
		name				=	json["name"].Value;
		// The node list is replaced, not cleared, so any list reference taken before loading keeps
		// the old nodes.
		nodes				=	new LazyList<BrokenLineNode2D>();
		JSONArray jsonNodesArry		=	json["nodes"] as JSONArray;
		if(jsonNodesArry != null)
		{
			for(int i=0;i<jsonNodesArry.Count;i++)
			{
				BrokenLineNode2D lineNode	=	new BrokenLineNode2D();
				lineNode.JsonToData(jsonNodesArry[i]);
				nodes.Add(lineNode);
			}
		}
		// Node caches are restored from JSON as saved and are not recomputed here. Call
		// Recalculate if positions may disagree with them.
		isLoop				=	json["isLoop"].AsBool;
	}

	public bool		Equals(BrokenLine2D other)
	{
		if(other == null)	return false;
		// Equal lines need the same count, with nodes compared pairwise in order by position and
		// cached length, and the same loop flag.
		if(nodes.count != other.nodes.count)	return false;
		bool ret	=	true;
		for(int i=0;i<nodes.count;i++)
		{
			ret	&=	nodes.buffer[i].Equals(other.nodes.buffer[i]);
		}
		return	ret && (isLoop == other.isLoop);
	}

	/// <summary>
	/// Insert the specified newNode and index.
	/// </summary>
	/// <param name="newNode">New node.</param>
	/// <param name="index">Index.</param>
	public void		InsertNode(BrokenLineNode2D newNode, int index)
	{
		// Duplicates and indices outside 0..count are silently ignored. A node can appear in a
		// line only once.
		if(nodes.Contains(newNode))	return;
		if(index < 0)	return;
		if(index > nodes.count)	return;
		
		// Preprocessing
		if(index == 0)
		{
			// Chain the nodes
			if(head != null)
			{
				newNode.OnChangeNext(head);
				head.OnChangePrev(newNode);
			}
			// On a loop the new head must also become the successor of the tail, otherwise the
			// closing segment keeps pointing at the old head.
			if((isLoop) && (tail != null))
			{
				newNode.OnChangePrev(tail);
				tail.OnChangeNext(newNode);
			}
		}
		else if(index == nodes.count)
		{
			// Chain the nodes
			if(tail != null)
			{
				newNode.OnChangePrev(tail);
				tail.OnChangeNext(newNode);
			}
			if((isLoop) && (head != null))
			{
				newNode.OnChangeNext(head);
				head.OnChangePrev(newNode);
			}
		}
		else
		{
			BrokenLineNode2D prev	=	nodes.buffer[index-1];
			BrokenLineNode2D next	=	nodes.buffer[index];
			// Chain the nodes
			newNode.OnChangePrev(prev);
			newNode.OnChangeNext(next);
			prev.OnChangeNext(newNode);
			next.OnChangePrev(newNode);
		}

		// Insert happens after chaining, so head and tail above still refer to the old ends.
		nodes.Insert(index,newNode);
	}
	
	/// <summary>
	/// Appends the node.
	/// </summary>
	/// <param name="newNode">New node.</param>
	public void		AppendNode(BrokenLineNode2D newNode)
	{
		InsertNode(newNode,nodes.count);
	}
	
	/// <summary>
	/// Inserts the node to next.
	/// </summary>
	/// <param name="newNode">New node.</param>
	/// <param name="refNode">Ref node.</param>
	public void		InsertNodeToNext(BrokenLineNode2D newNode, BrokenLineNode2D refNode)
	{
		if(nodes.Contains(newNode))	return;
		if(!nodes.Contains(refNode))	return;
		
		// Inserting after the tail gives index == count, which takes the append path and so closes
		// the loop correctly.
		InsertNode(newNode,nodes.IndexOf(refNode)+1);
	}
	
	/// <summary>
	/// Inserts the node to previous.
	/// </summary>
	/// <param name="newNode">New node.</param>
	/// <param name="refNode">Ref node.</param>
	public void		InsertNodeToPrev(BrokenLineNode2D newNode, BrokenLineNode2D refNode)
	{
		if(nodes.Contains(newNode))	return;
		if(!nodes.Contains(refNode))	return;
		
		InsertNode(newNode,nodes.IndexOf(refNode));
	}
	
	/// <summary>
	/// Removes the node.
	/// </summary>
	/// <param name="node">Node.</param>
	public void		RemoveNode(BrokenLineNode2D node)
	{
		if(!nodes.Contains(node))	return;

		int index	=	nodes.IndexOf(node);
		// On a loop the neighbours wrap around, so removing the head links the tail to the second
		// node.
		BrokenLineNode2D prevNode	=	GetPrevNode(index);
		BrokenLineNode2D nextNode	=	GetNextNode(index);

		// Preprocessing
		if((prevNode != null) && (nextNode != null))
		{
			// Make new chains
			prevNode.OnChangeNext(nextNode);
			nextNode.OnChangePrev(prevNode);
		}

		nodes.Remove(node);
	}
	
	/// <summary>
	/// Updates the node.
	/// </summary>
	/// <param name="node">Node.</param>
	public void		UpdateNode(BrokenLineNode2D node)
	{
		// Call this after moving a node so both adjacent segments get fresh tangents and lengths.
		if(!nodes.Contains(node))	return;

		int index	=	nodes.IndexOf(node);
		BrokenLineNode2D prevNode	=	GetPrevNode(index);
		BrokenLineNode2D nextNode	=	GetNextNode(index);
		
		if(prevNode != null)
		{
			prevNode.OnChangeNext(node);
			node.OnChangePrev(prevNode);
		}
		if(nextNode != null)
		{
			node.OnChangeNext(nextNode);
			nextNode.OnChangePrev(node);
		}
	}
	
	/// <summary>
	/// Inserts the line.
	/// </summary>
	/// <param name="newLine">New line.</param>
	/// <param name="index">Index.</param>
	public void		InsertLine(BrokenLine2D newLine, int index, bool isUseInsertLineLoop)
	{
		// The inserted line's node objects are moved in, not copied, so they are shared with
		// newLine afterwards.
		if(index < 0)	return;
		if(index > nodes.count)	return;

		if(isUseInsertLineLoop)
		{
			// The loop flag is taken before chaining so the closing segment below follows the new
			// setting.
			isLoop					=	newLine.isLoop;
		}
		// Preprocessing
		if(index == 0)
		{
			// Chain the lines
			if((head != null) && (newLine.tail != null))
			{
				newLine.tail.OnChangeNext(head);
				head.OnChangePrev(newLine.tail);
			}
			if((isLoop) && (tail != null) && (newLine.head != null))
			{
				newLine.head.OnChangePrev(tail);
				tail.OnChangeNext(newLine.head);
			}
		}
		else if(index == nodes.count)
		{
			// Chain the lines
			if((tail != null) && (newLine.head != null))
			{
				newLine.head.OnChangePrev(tail);
				tail.OnChangeNext(newLine.head);
			}
			if((isLoop) && (head != null) && (newLine.tail != null))
			{
				newLine.tail.OnChangeNext(head);
				head.OnChangePrev(newLine.tail);
			}
		}
		else
		{
			BrokenLineNode2D prev	=	nodes.buffer[index-1];
			BrokenLineNode2D next	=	nodes.buffer[index];
			// Chain the lines
			if(newLine.head != null)
			{
				newLine.head.OnChangePrev(prev);
				prev.OnChangeNext(newLine.head);
			}
			if(newLine.tail != null)
			{
				newLine.tail.OnChangeNext(next);
				next.OnChangePrev(newLine.tail);
			}
			if(isLoop)
			{
				tail.OnChangeNext(head);
				head.OnChangePrev(tail);
			}
		}

		// Chaining above used the old head and tail, so it must happen before the range is
		// inserted.
		nodes.InsertRange(index,newLine.nodes);
	}

	/// <summary>
	/// Appends the line.
	/// </summary>
	/// <param name="newLine">New line.</param>
	public void		AppendLine(BrokenLine2D newLine, bool isUseInsertLineLoop)
	{
		InsertLine(newLine,nodes.count,isUseInsertLineLoop);
	}
	
	/// <summary>
	/// Sets the loop.
	/// </summary>
	/// <param name="isLoop">If set to <c>true</c> is loop.</param>
	public void		SetLoop(bool isLoop)
	{
		this.isLoop	=	isLoop;
		// Turning the loop off leaves the tail's cached segment toward the head untouched.
		if((isLoop) && (tail != null) && (head != null))
		{
			tail.OnChangeNext(head);
			head.OnChangePrev(tail);
		}
	}

	/// <summary>
	/// Sets whether each node use isAutoDestruct.
	/// </summary>
	/// <param name="isAutoDestruct">If set to <c>true</c> each node auto desroy when overlapped by move.</param>
	public void		SetAutoDestruct(bool isAutoDestruct)
	{
		for(int i=0;i<nodes.count;i++)
		{
			nodes.buffer[i].isAutoDestruct	=	isAutoDestruct;
		}
	}

	/// <summary>
	/// Gets the prev node.
	/// </summary>
	/// <returns>The previous node.</returns>
	/// <param name="refNode">Reference node.</param>
	public BrokenLineNode2D		GetPrevNode(BrokenLineNode2D refNode)
	{
		if(nodes.Contains(refNode))
		{
			int index	=	nodes.IndexOf(refNode);
			return		GetPrevNode(index);
		}
		return null;
	}
	
	/// <summary>
	/// Gets the previous node.
	/// </summary>
	/// <returns>The previous node.</returns>
	/// <param name="index">Index.</param>
	public BrokenLineNode2D		GetPrevNode(int index)
	{
		// Index 0 wraps to the tail only on a loop. On an open line it gives null.
		index--;
		if(index >= 0)				return	nodes.buffer[index];
		if(isLoop && tail != null)	return	tail;
		return null;
	}

	/// <summary>
	/// Gets the next node.
	/// </summary>
	/// <returns>The next node.</returns>
	/// <param name="refNode">Reference node.</param>
	public BrokenLineNode2D		GetNextNode(BrokenLineNode2D refNode)
	{
		if(nodes.Contains(refNode))
		{
			int index	=	nodes.IndexOf(refNode);
			return		GetNextNode(index);
		}
		return null;
	}

	/// <summary>
	/// Gets the next node.
	/// </summary>
	/// <returns>The next node.</returns>
	/// <param name="index">Index.</param>
	public BrokenLineNode2D		GetNextNode(int index)
	{
		// Past the end, a loop wraps to the head. An open line gives null.
		index++;
		if(index < nodes.count)		return	nodes.buffer[index];
		if(isLoop && head != null)	return	head;
		return null;
	}

	/// <summary>
	/// Gets the point.
	/// </summary>
	/// <returns>The point.</returns>
	/// <param name="prevNode">Previous node.</param>
	/// <param name="nextNode">Next node.</param>
	/// <param name="ratio">Ratio.</param>
	public BrokenLinePoint2D		GetPoint(BrokenLineNode2D prevNode, BrokenLineNode2D nextNode, float ratio)
	{
		if(!nodes.Contains(prevNode))	return null;
		if(!nodes.Contains(nextNode))	return null;
		// Only an adjacent pair in line order is accepted. A reversed pair gives null.
		if(!IsDirectionalConnected(prevNode,nextNode))	return null;

		BrokenLinePoint2D	p		=	new BrokenLinePoint2D();
		// Ratio is not clamped here. For example, 0.25 between (0,0) and (4,0) gives (1,0).
		p.position					=	Vector2.Lerp(prevNode.position, nextNode.position, ratio);
		return p;
	}

	/// <summary>
	/// Moves in line.
	/// </summary>
	/// <param name="diff">how far you want to move.</param>
	/// <param name="pos">Start Position</param>
	/// <param name="pointData">Point data that output.</param>
	/// <param name="prevNode">Previous node.</param>
	/// <param name="nextNode">Next node.</param>
	/// <param name="localDist">Local distance.</param>
	public bool		Move(float diff, Vector2 pos, out BrokenLinePoint2D pointData, ref BrokenLineNode2D prevNode, ref BrokenLineNode2D nextNode, ref float localDist)
	{
		// prevNode, nextNode and localDist carry the traveller's state between calls. localDist is
		// the distance from prevNode along the current segment.
		pointData	=	new BrokenLinePoint2D();
		float ratio	=	0f;

		bool hasArrived	=	true;

		// Initialization
		if(!nodes.Contains(prevNode) || !nodes.Contains(nextNode) || !IsDirectionalConnected(prevNode,nextNode))
		{
			// Get nearest segment
			float distToSeg;
			// A stale or missing segment is found again from pos, so the first call can pass
			// nulls.
			if(!GetNearestNodes(pos,out prevNode,out nextNode,out ratio,out distToSeg))
			{
				return false;
			}
			// Recalculation
			localDist = ratio * prevNode.lineLengthToNext;
		}
		// Add diff to local distance
		localDist			+=	diff;
		// Steps back one segment at a time. For example, localDist -1 with a previous segment of
		// length 3 becomes 2 on that segment.
		while(localDist < 0)
		{
			// Find if prevNode.prevNode exists
			BrokenLineNode2D newPrevNode	=	GetPrevNode(prevNode);
			// At an open start the traveller is clamped to the segment start and false is
			// returned.
			if(newPrevNode == null)
			{
				localDist				=	0;
				hasArrived				=	false;
				break;
			}

			// Destroy nextNode if needed
			if(nextNode.isAutoDestruct)	RemoveNode(nextNode);
			
			// Move forward 1 line.
			nextNode		=	prevNode;
			prevNode		=	newPrevNode;
			localDist		+=	prevNode.lineLengthToNext;
		}
		// Leftover distance spills onto the following segments. For example, 7 on a segment of
		// length 5 becomes 2 on the next one.
		while(localDist > prevNode.lineLengthToNext)
		{
			// Find if nextNode.nextode exists
			BrokenLineNode2D newNextNode	=	GetNextNode(nextNode);
			if(newNextNode == null)
			{
				localDist				=	prevNode.lineLengthToNext;
				hasArrived				=	false;
				break;
			}
			
			// The length is subtracted before RemoveNode, because removing prevNode rechains its
			// neighbour.
			localDist				-=	prevNode.lineLengthToNext;
			// Destroy prevNode if needed
			if(prevNode.isAutoDestruct)	RemoveNode(prevNode);
			
			// Move forward 1 line.
			prevNode		=	nextNode;
			nextNode		=	newNextNode;
		}

		// With a single node or a zero-length segment the length is 0. The division then gives NaN
		// or infinity rather than an exception.
		ratio	=	Mathf.Clamp01(localDist / prevNode.lineLengthToNext);
		pointData	=	GetPoint(prevNode,nextNode,ratio);

		return hasArrived;
	}
	
	/// <summary>
	/// Gets the nearest node pair.
	/// </summary>
	/// <returns><c>true</c>, if nearest nodes was gotten, <c>false</c> otherwise.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="prevNode">Previous node.</param>
	/// <param name="nextNode">Next node.</param>
	/// <param name="ratio">Ratio.</param>
	public bool		GetNearestNodes(Vector2 pos, out BrokenLineNode2D prevNode, out BrokenLineNode2D nextNode, out float ratio, out float distToSeg)
	{
		prevNode	=	null;
		nextNode	=	null;
		ratio		=	0f;
		distToSeg	=	0f;

		// No line, then return false
		if(nodes.count == 0)	return false;

		// With one node both ends are that node and the ratio is 0.
		if (nodes.count == 1)
		{
			// only 1 node, special case
			prevNode	=	nodes.buffer[0];
			nextNode	=	nodes.buffer[0];
			ratio		=	0;
			distToSeg	=	Vector2.Distance(pos, nodes.buffer[0].position);
		}
		else
		{
			// get nearest node pair that contains this nearest node
			int nearestNodeIndex	=	GetNearestNodeIndex(pos);

			BrokenLineNode2D refNode		=	nodes.buffer[nearestNodeIndex];
			BrokenLineNode2D prevRefNode	=	GetPrevNode(nearestNodeIndex);
			BrokenLineNode2D nextRefNode	=	GetNextNode(nearestNodeIndex);

			if((prevRefNode != null) && (nextRefNode != null))
			{
				// try ratio that is most closest to 0~1
				float ratio1, ratio2;
				float dist1	=	MathUtil.SqrDistanceToSegment(pos,prevRefNode.position,refNode.position,out ratio1);
				float dist2	=	MathUtil.SqrDistanceToSegment(pos,refNode.position,nextRefNode.position,out ratio2);
				// The segment whose projection lands inside 0..1 wins. If both or neither land
				// inside, the smaller squared distance wins.
				if(IsRatioValid(ratio1) == IsRatioValid(ratio2))
				{
					if(dist1 < dist2)
					{
						prevNode	=	prevRefNode;
						nextNode	=	refNode;
						distToSeg	=	Mathf.Sqrt(dist1);
						ratio		=	Mathf.Clamp01(ratio1);
					}
					else
					{
						prevNode	=	refNode;
						nextNode	=	nextRefNode;
						distToSeg	=	Mathf.Sqrt(dist2);
						ratio		=	Mathf.Clamp01(ratio2);
					}
				}
				else if(IsRatioValid(ratio1))
				{
					prevNode	=	prevRefNode;
					nextNode	=	refNode;
					distToSeg	=	Mathf.Sqrt(dist1);
					ratio		=	Mathf.Clamp01(ratio1);
				}
				else // ratio2
				{
					prevNode	=	refNode;
					nextNode	=	nextRefNode;
					distToSeg	=	Mathf.Sqrt(dist2);
					ratio		=	Mathf.Clamp01(ratio2);
				}
				return true;
			}
			if(prevRefNode != null)
			{
				prevNode	=	prevRefNode;
				nextNode	=	refNode;
				// At an open end only one segment exists. This ratio is left unclamped.
				float dist	=	MathUtil.SqrDistanceToSegment(pos,prevNode.position,nextNode.position,out ratio);
				distToSeg	=	Mathf.Sqrt(dist);
				return true;
			}
			if(nextRefNode != null)
			{
				prevNode	=	refNode;
				nextNode	=	nextRefNode;
				float dist	=	MathUtil.SqrDistanceToSegment(pos,prevNode.position,nextNode.position,out ratio);
				distToSeg	=	Mathf.Sqrt(dist);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Transforms the line.
	/// </summary>
	/// <param name="pivot">only position of this node is not changed.</param>
	/// <param name="targetPosition">where you want to move the each node.</param>
	/// <param name="targetTangent">target tangent.</param>
	public void		TransformLine(BrokenLineNode2D pivot, Vector2 targetPosition, Vector2 targetTangent)
	{
		// Temporary GameObjects apply the rigid transform. Node positions are made relative to the
		// pivot, then the root is moved and rotated onto the target.
		GameObject		root		=	new GameObject();
		Transform		rootT		=	root.transform;
		rootT.position				=	pivot.position.ToVector3();
		// The up hint is Vector3.forward, so nodes lying in the XY plane rotate only about Z.
		rootT.rotation				=	Quaternion.LookRotation(pivot.tangent.ToVector3(),Vector3.forward);

		List<GameObject>	nodeObjList	=	new List<GameObject>();

		for(int i=0;i<nodes.count;i++)
		{
			BrokenLineNode2D	node	=	nodes.buffer[i];
			GameObject			nodeObj	=	new GameObject();
			Transform			nodeT	=	nodeObj.transform;
			nodeT.position				=	node.position.ToVector3();
			nodeT.rotation				=	Quaternion.LookRotation(node.tangent.ToVector3(),Vector3.forward);
			nodeT.parent				=	rootT;
			nodeObjList.Add(nodeObj);
		}
		
		rootT.position					=	targetPosition.ToVector3();	
		rootT.rotation					=	Quaternion.LookRotation(targetTangent.ToVector3(),Vector3.forward);

		for(int i=0;i<nodes.count;i++)
		{
			Transform					nodeObjT	=	nodeObjList[i].transform;
			nodes.buffer[i].position		=	nodeObjT.position.ToVector2();
			nodes.buffer[i].tangent			=	nodeObjT.forward.ToVector2();
			// DestroyImmediate removes the helper objects in the same frame, so none are left in
			// the scene.
			GameObject.DestroyImmediate(nodeObjList[i]);
		}
		nodeObjList.Clear();
		GameObject.DestroyImmediate(root);

		// Rechains everything, so the tangents read above are recomputed from positions.
		Recalculate();
	}

	/// <summary>
	/// Gets the reshuffled line.
	/// </summary>
	/// <returns>The reshuffled line.</returns>
	/// <param name="newHead">New head.</param>
	public BrokenLine2D		GetReshuffledLine(BrokenLineNode2D newHead)
	{
		if(!nodes.Contains(newHead))	return null;

		return	GetReshuffledLine(nodes.IndexOf(newHead));
	}

	/// <summary>
	/// Gets the reshuffled line.
	/// </summary>
	/// <returns>The reshuffled line.</returns>
	/// <param name="newHeadIndex">New head index.</param>
	public BrokenLine2D		GetReshuffledLine(int newHeadIndex)
	{
		// Works on a clone, so this line is never reordered.
		BrokenLine2D		newLine			=	Clone() as BrokenLine2D;
		BrokenLineNode2D	newHead			=	newLine.head;
		BrokenLineNode2D	newTail			=	newLine.tail;
		// The old head and tail are saved before rotating, because the open-line case must join
		// them.
		BrokenLineNode2D	firstNode		=	newLine.nodes.buffer[newHeadIndex];
		
		// Preprocess
		if(newLine.head == firstNode)
		{
			return newLine;
		}
		
		// Swap Head & Tail Connection
		newLine.nodes.AddRange(newLine.nodes.GetRange(0,newHeadIndex));
		newLine.nodes.RemoveRange(0,newHeadIndex);
		// An open line gains a real segment from old tail to old head. A loop already has it.
		if(!(newLine.isLoop))
		{
			newTail.OnChangeNext(newHead);
			newHead.OnChangePrev(newTail);
		}

		return newLine;
	}

	/// <summary>
	/// Gets the sub line.
	/// </summary>
	/// <returns>The sub line.</returns>
	/// <param name="newHead">New head.</param>
	public BrokenLine2D		GetSubLine(BrokenLineNode2D newHead)
	{
		if(!nodes.Contains(newHead))	return null;
		
		return	GetSubLine(nodes.IndexOf(newHead));
	}
	
	/// <summary>
	/// Gets the sub line.
	/// </summary>
	/// <returns>The sub line.</returns>
	/// <param name="newHeadIndex">New head index.</param>
	public BrokenLine2D		GetSubLine(int newHeadIndex)
	{
		BrokenLine2D		newLine			=	Clone() as BrokenLine2D;
		
		// Drops nodes before the index and keeps the rest through the tail.
		newLine.nodes.RemoveRange(0,newHeadIndex);

		if(newLine.isLoop)
		{
			newLine.tail.OnChangeNext(newLine.head);
			newLine.head.OnChangePrev(newLine.tail);
		}
		
		return newLine;
	}

	/// <summary>
	/// Gets the sub line.
	/// </summary>
	/// <returns>The sub line.</returns>
	/// <param name="head">Head.</param>
	/// <param name="length">Length.</param>
	public BrokenLine2D		GetSubLine(BrokenLineNode2D newHead, int length)
	{
		if(!nodes.Contains(newHead))	return null;

		return	GetSubLine(nodes.IndexOf(newHead),length);
	}

	/// <summary>
	/// Gets the sub line.
	/// </summary>
	/// <returns>The sub line.</returns>
	/// <param name="head">Head.</param>
	/// <param name="length">Length.</param>
	public BrokenLine2D		GetSubLine(int newHeadIndex, int length)
	{
		// Length counts nodes. A loop can wrap past the tail, and an open line cannot.
		if(isLoop)
		{
			if(length >= nodes.count)
			{
				return	GetReshuffledLine(newHeadIndex);
			}
		}
		else
		{
			if(length >= (nodes.count-newHeadIndex))
			{
				return	GetSubLine(newHeadIndex);
			}
		}
		BrokenLine2D		newLine			=	GetReshuffledLine(newHeadIndex);
		
		// Cut off the rest
		newLine.nodes.RemoveRange(length,newLine.nodes.count-length);
		if((newLine.isLoop) && (newLine.tail != null) && (newLine.head != null))
		{
			newLine.tail.OnChangeNext(newLine.head);
			newLine.head.OnChangePrev(newLine.tail);
		}
		
		return newLine;
	}

	/// <summary>
	/// Recalculate the connections of all the nodes.
	/// </summary>
	public void		Recalculate()
	{
		// The tail's segment is recomputed only on a loop. On an open line its cached values stay
		// as they were.
		for(int i=0;i<nodes.count-1;i++)
		{
			nodes.buffer[i  ].OnChangeNext(nodes.buffer[i+1]);
			nodes.buffer[i+1].OnChangePrev(nodes.buffer[i  ]);
		}
		if(isLoop)
		{
			tail.OnChangeNext(head);
			head.OnChangePrev(tail);
		}
	}
	
	/// <summary>
	/// Determines whether the nodes is directional-connected
	/// </summary>
	/// <returns><c>true</c> if directional-connected; otherwise, <c>false</c>.</returns>
	/// <param name="prevNode">Previous node.</param>
	/// <param name="nextNode">Next node.</param>
	public bool		IsDirectionalConnected(BrokenLineNode2D prevNode, BrokenLineNode2D nextNode)
	{
		return GetNextNode(prevNode) == nextNode;
	}

	// distance between ratio & pos
	int		GetNearestNodeIndex(Vector2 pos)
	{		
		// Ties keep the earliest index, and an empty list gives 0.
		int nodeIndex	=	0;
		float distance	=	float.MaxValue;
		for(int i=0;i<nodes.count;i++)
		{
			float dist	=	Vector2.Distance(pos,nodes.buffer[i].position);
			if(dist < distance)
			{
				distance		=	dist;
				nodeIndex		=	i;
			}
		}
		return		nodeIndex;
	}

	bool	IsRatioValid(float ratio)
	{
		return	(ratio >= 0) && (ratio <= 1.0f);
	}
}
}
