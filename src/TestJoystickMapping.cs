/*
 * Logs every positive or negative axis reading and every button press for each connected joystick,
 * using Unity's named axes and KeyCode values.
 */
using UnityEngine;

public class TestJoystickMapping : MonoBehaviour 
{
	int numberOfJoysticks;
	string name = "Joystick";
	
	// Use this for initialization
	void Start () {
		numberOfJoysticks = Input.GetJoystickNames().Length;
		Debug.Log("Number of Joysticks : "+numberOfJoysticks);
	}
	
	// Update is called once per frame
	void Update () {
		for(int i=0;i<numberOfJoysticks;i++){
			// The first joystick uses the unnumbered prefix, so index 1 gives "Joystick1".
			if(i>0) name = "Joystick"+i;
			
			// axes 0-9
			for(int j=0;j<10;j++){
				string axis = name+"Axis"+j;
				if(Input.GetAxis(axis)>0.0f) Debug.Log(axis+"+");
				if(Input.GetAxis(axis)<0.0f) Debug.Log(axis+"-");
			}
			
			// buttons 0-19
			for(int j=0;j<20;j++){
				string key = name+"Button"+j;
				// Builds KeyCode names such as Joystick1Button5. The axis names above must exist
				// in the Input Manager, or GetAxis throws.
				KeyCode kc = (KeyCode) System.Enum.Parse(typeof(KeyCode), key);
				if(Input.GetKeyDown(kc)) Debug.Log(kc);
			}
		}
	}
}
