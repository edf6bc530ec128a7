using UnityEngine;

public class AddSlowMovement : MonoBehaviour 
{
    public float moveSpeed;

	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
        transform.Translate(transform.forward * moveSpeed * Time.deltaTime, Space.World);
	}

    /// <summary>
    /// Same step as Update with a caller-supplied delta; Update still moves the object as well.
    /// </summary>
    public void ManualUpdate(float deltaTime)
    {
        transform.Translate(transform.forward * moveSpeed * deltaTime, Space.World);
    }
}
