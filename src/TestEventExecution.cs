/*
 * Logs each Unity lifecycle callback it receives (Awake, OnEnable, Start, OnDisable, OnDestroy and
 * application quit), so their order can be seen in the console.
 */
using UnityEngine;

public class TestEventExecution : MonoBehaviour {

	// Use this for initialization
	void Awake () 
	{
		Debug.Log("(TestEventExecution) Awake");
	}
	
	void Start () 
	{
		Debug.Log("(TestEventExecution) Start");
	}

	void OnEnable()
	{
		Debug.Log("(TestEventExecution) OnEnable");
	}

	void OnDisable()
	{
		Debug.Log("(TestEventExecution) OnDisable");
	}

	void OnDestroy()
	{
		Debug.Log("(TestEventExecution) OnDestroy");
	}

	void OnApplicationQuit()
	{
		Debug.Log("(TestEventExecution) OnApplicationQuit");
	}

	// Update is called once per frame
	void Update () {
	
	}
}
