/*
 * Switches this object's material "_Ratio" between 1 and 0 each frame: one touch or Triangle sets
 * 1, two touches or Square set 0, and each button press is logged.
 */
using UnityEngine;

using TelmeLor.Framework;

public class TestGreen : MonoBehaviour 
{
	private Material _mat;
	
	void Awake()
	{
		_mat = renderer.material;
	}
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
		if (UniInput.TouchCount == 1)
		{
			_mat.SetFloat("_Ratio", 1f);
		}
		
		if (UniInput.TouchCount == 2)
		{
			_mat.SetFloat("_Ratio", 0f);
		}
		
		if (UniInput.GetButtonDown(UniButtonCode.Triangle))
		{
			Debug.Log("Triangle");
			_mat.SetFloat("_Ratio", 1f);
		}
		
		if (UniInput.GetButtonDown(UniButtonCode.Square))
		{
			Debug.Log("Square");
			_mat.SetFloat("_Ratio", 0f);
		}
	}
}
