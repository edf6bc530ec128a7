using UnityEngine;
using TelmeLor.Framework;

public class CreditsTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
		// Credits are initialised before they are printed, once at start.
		CreditsManager.Init();
		CreditsManager.PrintCredits();
		
		
	}
	// Update is called once per frame
	void Update () {
	
	}
}
