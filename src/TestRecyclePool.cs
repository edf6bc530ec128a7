/*
 * Exercises RecycleManager from the keyboard. Q spawns and queues an instance, R despawns the
 * oldest queued one, and D destroys the prefab's pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TelmeLor.Framework;

public class TestRecyclePool : MonoBehaviour 
{
	public GameObject testPrefab;

	private Queue<GameObject> testObjs;

	// Use this for initialization
	void Start () 
	{
		testObjs = new Queue<GameObject>();
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Q))
		{
			testObjs.Enqueue(RecycleManager.Spawn(testPrefab));
		}
		// The count check keeps Dequeue from throwing on an empty queue.
		if(Input.GetKeyDown(KeyCode.R) && testObjs.Count > 0)
		{
			RecycleManager.Despawn(testObjs.Dequeue());
		}
		if(Input.GetKeyDown(KeyCode.D))
		{
			RecycleManager.DestroyPool(testPrefab);
		}
	}
}
