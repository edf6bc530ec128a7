// Stand-in for the Standard Assets image effects FastBloom, Vignetting and MotionBlur: behaviours that only keep their values.
using UnityEngine;

public class FastBloom : MonoBehaviour
{
	public float intensity;
	public float threshhold;
	public float blurSize;
	public int blurIterations;
}

public class Vignetting : MonoBehaviour
{
	public float intensity;
}

public class MotionBlur : MonoBehaviour
{
}
