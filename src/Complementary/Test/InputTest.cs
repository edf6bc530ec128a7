using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary.Test
{
public class InputTest : MonoBehaviour
{
	public AnimationCurve curve;
	
	// Use this for initialization
	void Start ()
	{
		DebugWindow.Instance.InitOnce();
		
		// The data centre is set up before all data is loaded.
		GameDataCenter.InitOnce();
		GameDataCenter.LoadAll();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
}
}
