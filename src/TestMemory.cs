/*
 * Instantiates a new copy of testObj each time the Cross button is pressed, and logs each one.
 */
using UnityEngine;
using TelmeLor.Framework;

public class TestMemory : MonoBehaviour {

	public GameObject testObj;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	void Update()
	{
		if(UniInput.GetButtonDown(UniButtonCode.Cross))
		{
			Instantiate(testObj);
			DebugConsole.Log("instantiated");
		}
	}
}
