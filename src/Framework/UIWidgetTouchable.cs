/*
 * Widget that registers itself with UniInput as a touch listener on its own collider. A 2D
 * collider is registered through the 2D UI camera, and a 3D collider through the 3D UI camera with
 * raycastRange. Init registers and Cleanup unregisters according to colliderType, so colliderType
 * must not change between the two calls. The touch callbacks are empty hooks for subclasses.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public class UIWidgetTouchable : UIWidget, ITouchable
	{
		[SerializeField]
		protected UIType colliderType;
		[SerializeField]
		protected float raycastRange = 100;
		[SerializeField]
		protected bool consumeTouch = true;
		
		public override void InitOnce ()
		{
			if(!isInitOnceDone)
			{
				// The first InitOnce registers the touch listener through Init.
				Init();
			}
			
			base.InitOnce ();
		}
		
		public override void Init ()
		{
			if(colliderType == UIType.UI2D)
			{
				UniInput.RegisterTouchListener(this, collider2D, UIManagerBase.uiCamera2D, consumeTouch);
			}
			else
			{
				UniInput.RegisterTouchListener(this, collider, UIManagerBase.uiCamera3D, raycastRange, consumeTouch);
			}
			
			base.Init ();
		}
		
		public override void Cleanup ()
		{
			if(colliderType == UIType.UI2D)
			{
				UniInput.UnregisterTouchListener(this, collider2D, UIManagerBase.uiCamera2D);
			}
			else
			{
				UniInput.UnregisterTouchListener(this, collider, UIManagerBase.uiCamera3D);
			}
			
			base.Cleanup ();
		}

		protected override void Awake () {
			base.Awake ();
		}
		
		protected override void Start () {
			base.Start();
		}
		
		protected override void Update () {
			base.Update();
		}

		public virtual void OnTouch (UniTouch touch)
		{
		}
		
		public virtual void OnTouchDown (UniTouch touch)
		{
		}
		
		public virtual void OnTouchUp (UniTouch touch)
		{
		}
		
		public virtual void OnTouchIn (UniTouch touch)
		{
		}
		
		public virtual void OnTouchOut (UniTouch touch)
		{
		}
		
		public virtual void OnTap (UniTouch touch)
		{
		}
		
		public virtual void OnFlick (FlickInfo flickInfo)
		{
		}
	}
}
