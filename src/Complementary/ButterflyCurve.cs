/*
 * Moves its object from its start position to exitObj along a randomized 3D Bezier curve. InitOnce
 * creates the curve and fixes the node count at steps + 2. Init, called from Start, lays out nodes
 * from the current position to exitObj, jitters each inner node sideways, sets tangents,
 * recalculates the curve and primes the traversal state. Update then advances along the curve at
 * speed units per second, carrying prevNode, nextNode and localDist between frames by ref.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
public class ButterflyCurve : MonoBehaviourBase
{
	public GameObject exitObj;
	
	private float speed = 10;
	
	BezierCurve3D curve;
	
	BezierCurveNode3D prevNode;
	BezierCurveNode3D nextNode;
	
	BezierCurvePoint3D pointData;
	
	float localDist;
	
	public int steps;
	
	int numberOfPoints;
	
	public int range;
	
	Vector3 startPos;
	
	Vector3 endPos;
	
	Vector3 refDirection;
		
	float dist;
	
	float stepDist;
	
	GameObject testObj;
	
	public override void InitOnce()
	{
		if (!base.isInitOnceDone)
		{
			curve = new BezierCurve3D();
			
			
			pointData = new BezierCurvePoint3D();
			
			// Two extra nodes hold the fixed start and end; steps = 3 gives 5 nodes.
			numberOfPoints = steps + 2;
		}
		
		base.InitOnce();
	}
	
	public override void Init()
	{
		testObj = new GameObject();
		
		// Without exitObj, Init returns before building any node or calling base.Init.
		if (exitObj == null)
		{
			return;
		}

		startPos = transform.position;
		
		endPos = exitObj.transform.position;
		
		dist = (endPos - startPos).magnitude;
		
		// The distance is divided by the node count, not the segment count: dist 50 with 5 nodes
		// gives stepDist 10, so before jitter the inner nodes step 10 units at a time from
		// startPos.
		stepDist = dist / numberOfPoints;
		
		refDirection = (endPos - startPos).normalized;
		
		for (int i = 0; i < numberOfPoints; i++)
		{
			BezierCurveNode3D node = new BezierCurveNode3D();
			node.up = Vector3.up;
			node.arcStep = .1f;
			
			if (i == 0)
			{
				node.position = startPos;
			}
			else if (i == numberOfPoints - 1)
			{
				node.position = endPos;				
			}
			else
			{
				// Each inner node starts from the previous node's jittered position, not from
				// startPos, so sideways offsets accumulate along the chain.
				testObj.transform.position = curve.nodes[i-1].position + refDirection * stepDist;
				
				//Random position
				float randomAngle = UnityEngine.Random.Range(0, Mathf.PI * 2);
				// Both bounds are ints, so this returns a whole number from 0 to range - 1, and
				// its square root is the offset radius; range = 16 gives at most sqrt(15), about
				// 3.87 units, and range 0 or 1 gives no offset.
				float randomRange = UnityEngine.Random.Range(0, range);
				
				Vector3 pos = new Vector3();
                pos.x = Mathf.Sqrt(randomRange) * Mathf.Cos(randomAngle);
                pos.y = Mathf.Sqrt(randomRange) * Mathf.Sin(randomAngle);
                pos.z = 0;

				// testObj is never rotated or scaled, so TransformPoint just adds pos to its
				// position, giving an offset in the world XY plane.
				testObj.transform.position = testObj.transform.TransformPoint(pos);

				node.position = testObj.transform.position;
			
			}
			
			curve.nodes.Add(node);
		}
		
		DebugConsole.Log("Number of nodes : " + curve.nodes.Count);
		
		
		// End nodes aim their tangents along their single neighbour, while inner nodes use the
		// direction from the previous to the next node; inTangent is always the negation of
		// outTangent.
		for (int i = 0; i < curve.nodes.Count; i++)
		{
			if (i == 0)
			{
				curve.nodes[i].outTangent = (curve.nodes[i+1].position - curve.nodes[i].position).normalized;
				
				curve.nodes[i].inTangent = (curve.nodes[i].position - curve.nodes[i+1].position).normalized;
			}
			else if (i == curve.nodes.Count - 1)
			{
				curve.nodes[i].outTangent = (curve.nodes[i].position - curve.nodes[i-1].position).normalized;
				
				curve.nodes[i].inTangent = (curve.nodes[i-1].position - curve.nodes[i].position).normalized;
			}
			else
			{
				curve.nodes[i].outTangent = (curve.nodes[i+1].position - curve.nodes[i-1].position).normalized;
				
				curve.nodes[i].inTangent = (curve.nodes[i-1].position - curve.nodes[i+1].position).normalized;
			}
		}
		
		curve.Recalculate(true);
		
		// Traversal starts on the segment after the head node at zero distance into it, and
		// pointData is filled for that starting point.
		this.prevNode = curve.head;
		this.nextNode = curve.GetNextNode(0);
		this.localDist =0.0f;
		curve.RefGetPoint(pointData, prevNode, nextNode, localDist);
		
		
		base.Init();
	}
	
	public override void Cleanup()
	{
		base.Cleanup();
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		
		Init();
	}
	
	protected virtual void Update()
	{
		// The object faces exitObj every frame, but its position changes only when Move returns
		// true.
		gameObject.transform.LookAt(exitObj.transform);
		
		// With speed 10 at 60 fps this asks Move for about 0.167 units per frame.
		float spf = (this.speed * Time.deltaTime);
		if(curve.Move(spf, transform.position, ref pointData, ref prevNode, ref nextNode, ref localDist)) 
		{
			transform.position = pointData.position;
		}
		
		curve.DebugDraw();
	
	}
}
}
