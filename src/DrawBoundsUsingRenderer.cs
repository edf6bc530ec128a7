/*
 * Computes one bounding box that covers this object's renderer and the renderers below it,
 * skipping any renderer on an object that has a ParticleSystem. It then places the object along z
 * so that a given start point sits at the box's near edge. InitializeBounds runs its work only
 * once, guarded by a flag, and SetStartPosition calls it before moving. The start and end getters
 * keep x and y from the stored start and derive z from the current transform, plus or minus half
 * the box depth.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent (typeof(MeshRenderer))]
public class DrawBoundsUsingRenderer : MonoBehaviour {
	
	private Bounds totalBounds;
	
	private Vector3 _startPosition;
	private Vector3 _endPosition;
	
	private bool _boundsInitialized;
	
	List<Renderer> outputAvoid = new List<Renderer> ();
	
	private Vector3 tempPosition;
	
	public SimpleRotationalScript RotationalScriptCached;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	public void InitializeBounds()
	{
		if (_boundsInitialized)
			return;
		
		// Seeds the box with this object's own renderer; GetComponentsInChildren also returns that
		// renderer, which is why the loop below skips it.
		totalBounds = renderer.bounds;
		
		// Calculate bounds.
		doAvoidance (gameObject);
		
		for(int i = 0; i < outputAvoid.Count; i++)
		{
			if(outputAvoid[i] != renderer)
				totalBounds.Encapsulate (outputAvoid[i].bounds);
		}

		_boundsInitialized = true;

		// Reuses an existing SimpleRotationalScript on the object, or adds one if none is present.
		RotationalScriptCached = gameObject.GetComponent<SimpleRotationalScript>();

		if (RotationalScriptCached == null)
		{
			RotationalScriptCached = gameObject.AddComponent<SimpleRotationalScript>();
		}
	}
	
	// Collects child renderers, skipping particle systems.
	void doAvoidance(GameObject go)
	{
		Renderer[] r = go.GetComponentsInChildren<Renderer>();
		for(int i = 0; i < r.GetLength(0); i++)
		{
			if(r[i].gameObject.GetComponent<ParticleSystem>() == null)
				outputAvoid.Add(r[i] as Renderer);
		}
		r = null;
	}
	
	public void SetStartPosition(Vector3 startPosition)
	{
		InitializeBounds();
		
		_startPosition = startPosition;
		tempPosition.x = startPosition.x;
		tempPosition.y = startPosition.y;
		// Offsets by half the depth so the near face lands on the start point. Example: start z 10
		// and depth 4 put the object at z 12, after which GetStartPosition gives z 10 and
		// GetEndPosition gives z 14.
		tempPosition.z = startPosition.z + (totalBounds.size.z/2);	
		
		transform.position = tempPosition;
	}
	
	public Vector3 GetEndPosition()
	{
		tempPosition.x = _startPosition.x;
		tempPosition.y = _startPosition.y;
		tempPosition.z = transform.position.z + (totalBounds.size.z/2);
			
		return tempPosition;
	}
	
	public Vector3 GetStartPosition()
	{
		tempPosition.x = _startPosition.x;
		tempPosition.y = _startPosition.y;
		tempPosition.z = transform.position.z - (totalBounds.size.z/2);
			
		return tempPosition;
	}
	
	public float GetApproximateRadius()
	{
		// Half the box height stands in for a radius.
		return ((totalBounds.size.y)/2);
	}
	
	public float GetApproximateLength()
	{
		return ((totalBounds.size.z)/2);
	}
}
