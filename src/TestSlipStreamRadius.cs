using UnityEngine;

public class TestSlipStreamRadius : MonoBehaviour 
{
	public GameObject testObj;
	/// <summary>
	/// Integer division gives 40 before conversion to float.
	/// </summary>
	private float radius = 1000/25;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if((testObj.transform.position - transform.position).magnitude < radius)
		{
			DebugConsole.Log("Within the radius");
		}
	}
}
