using UnityEngine;

public class ExampleFullScreenPlayback : MonoBehaviour
{
	
	/// <summary>
	/// Path of the movie to play; not read by any shown method.
	/// </summary>
	public string MoviePath;
	public RenderTexture renderTexture;

	
	public bool Initialized = false;
	
	// Use this for initialization
	void Initialize ()
	{
        
	}

	private void OnPostRender ()
	{
		
	}
	
	public void PlayMovie ()
	{
        
	}
	
	public void StopMovie ()
	{
        
	}

	/// <summary>
	/// Always returns false.
	/// </summary>
	public bool IsPlaying ()
	{
		return false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
    
}
