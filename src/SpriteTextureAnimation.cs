/*
 * Plays a texture sequence on the renderer's material by swapping _MainTex every movieSpeed
 * seconds inside a coroutine, and fires any callback registered for a frame. Frames are loaded
 * from Resources under pathName, either in Initialize or ahead of time through the Cache Textures
 * context menu. Initialize must run before Play, PlayOnce or Update do anything, and
 * SetFrameCallback needs the dictionary that Initialize creates. In looping mode the coroutine
 * sets restartAnimation when it finishes, and Update then starts it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SpriteTextureAnimation : MonoBehaviour 
{
	public UnityEngine.Object[] movieFrame;
	public float movieSpeed = 0.1f;
		
	public bool PlayAutomatically = true;
	public bool UseCache = false;
		
	private bool restartAnimation;
	private Texture holder;
		
	public string pathName;
		
	private bool _initialized;
	public bool DebugMode;

	[ContextMenu("Cache Textures")]
	public void DoCache()
	{
		movieFrame = Resources.LoadAll(pathName, typeof(Texture));
	}
		
	IEnumerator PlayThisMovie()
	{
		// Frames start at index 1, so with five frames only indices 1 to 4 are shown.
		for(int i = 1; i < movieFrame.GetLength(0); i++)
		{
			holder = movieFrame[i] as Texture;
			
			// replace current frame
			renderer.material.SetTexture("_MainTex", holder);
			
			// notify callback
			if(frameCallbackDict.ContainsKey(i))
			{
				frameCallbackDict[i]();
			}
			
			yield return new WaitForSeconds(movieSpeed);
		}
		restartAnimation = true;
	}
	IEnumerator PlayThisMovieOnce()
	{
		for(int i = 1; i < movieFrame.GetLength(0); i++)
		{
			holder = movieFrame[i] as Texture;
			
			// replace current frame
			renderer.material.SetTexture("_MainTex", holder);
			
			// notify callback
			if(frameCallbackDict.ContainsKey(i))
			{
				frameCallbackDict[i]();
			}
			
			yield return new WaitForSeconds(movieSpeed);
		}
	}
		
	void Start()
	{
		if(DebugMode) Initialize();
	}
		
	public void Initialize()
	{ 
		// Re-initialising drops callbacks registered earlier, so they must be set again after
		// Initialize.
		if(frameCallbackDict == null)
		{
			frameCallbackDict = new Dictionary<int, Action>();
		}
		else
		{
			// prevent condition for multiple callbacks from executing
			frameCallbackDict.Clear();
		}
		if(movieFrame == null && UseCache == false)
		{
			movieFrame = Resources.LoadAll(pathName, typeof(Texture));
		}
		
		if(PlayAutomatically)
		{
			StartCoroutine(PlayThisMovie());
		}
			
		_initialized = true;
	}
		
	Dictionary<int, Action> frameCallbackDict;
	public void SetFrameCallback(int frameNumber, Action frameCallback)
	{
		frameCallbackDict[frameNumber] = frameCallback;
	}
		
	void Update()
	{
		if(!_initialized)
		{
			return;
		}
		if(restartAnimation)
		{
			restartAnimation = false;
			StartCoroutine(PlayThisMovie());
		}
	}
		
	public void Play()
	{
		if(!_initialized)
		{
			return;
		}
		// Stopping all coroutines first keeps two sequences from swapping textures at the same
		// time.
		StopAllCoroutines();
		StartCoroutine(PlayThisMovie());
	}
		
	public void PlayOnce()
	{
		if(!_initialized)
		{
			return;
		}
		StopAllCoroutines();
		StartCoroutine(PlayThisMovieOnce());
	}
		
	void OnDestroy()
	{
		// Destroys the per-object material instance that renderer.material created.
		DestroyImmediate(renderer.material);
	}
}
