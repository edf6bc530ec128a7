using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

public class DrawCallTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		DebugWindow.Instance.InitOnce();
	}
	
	// Update is called once per frame
	void Update () {
	
		if (UniInput.GetButton(UniButtonCode.DPadUp))
		{
			// Holding D-pad up adds a new cube every frame.
			GameObject.CreatePrimitive(PrimitiveType.Cube);
		}
		
	}
}
