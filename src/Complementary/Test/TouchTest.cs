/*
 * Touch listener for testing. On Start it opens the debug window and registers itself with
 * UniInput in one of three ways chosen by type: as a global foreground listener, as a global
 * background listener, or as a 3D collider target seen through the main camera. Every ITouchable
 * callback is empty.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary.Test
{
public class TouchTest : MonoBehaviour, ITouchable
{
	public TouchableObjectType type = TouchableObjectType.GlobalForeground;
	
	public bool consume = false;

	public int order;
	
	// Use this for initialization
	void Start ()
	{
		DebugWindow.Instance.InitOnce();
		
		// The collider case passes 100 where the global cases pass order, and any other type value
		// registers nothing.
		switch(type)
		{
			case 	TouchableObjectType.GlobalForeground :
					UniInput.RegisterTouchListener(this, true, this.order, consume);
					break;
			case	TouchableObjectType.GlobalBackground :
					UniInput.RegisterTouchListener(this, false, order, consume);
					break;
			case 	TouchableObjectType.ColliderObject3D :
					UniInput.RegisterTouchListener(this, this.collider, Camera.main, 100, consume);
					break;	
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void OnTouch (UniTouch touch)
	{
	}

	public void OnTouchDown (UniTouch touch)
	{
	}

	public void OnTouchUp (UniTouch touch)
	{
	}

	public void OnTouchIn (UniTouch touch)
	{
	}

	public void OnTouchOut (UniTouch touch)
	{
	}

	public void OnTap (UniTouch touch)
	{
	}

	public void OnFlick (FlickInfo flickInfo)
	{
	}


	
}
}
