/*
 * Spins the object around its own Y axis at angToRot degrees per second.
 */
using UnityEngine;

public class RotateByAngle : MonoBehaviour 
{
	public float angToRot;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
		// Rotate in inspector
		transform.Rotate( new Vector3(0,1,0), angToRot*Time.deltaTime );
	}
}
