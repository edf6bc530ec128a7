/*
 * Full-screen viewer for one gallery image. One finger drags the image, two fingers pinch-zoom it,
 * a double tap toggles between fit and fill, and a single tap toggles the bar. The image is
 * rotated to follow the device orientation. Init stores the image size and derives the UI width
 * from the fixed 1080 height. SetOrientation then computes the zoom limits and recentres the
 * image. Each Update runs the pinch or the drag, then checks the orientation; a change redoes the
 * layout and drops touch focus. Move and Scale clamp every position and scale change.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class UIScreenUnlockableDisplay : UIScreen
	{
		public Transform bgTrans;
		public Renderer bgRend;
		public UITweenAlpha barTweenAlpha;
		public UIButton backButton;

		public TextMesh titleText;
		private bool isShowBar = true;

		private TouchEventDispatcher touchDispatcher = new TouchEventDispatcher();

		private GeneralTimer doubleTapTimer = new GeneralTimer();

		/// <summary>
		/// touchFocus tracks a one-finger drag and doubleTouchFocus a pinch; the pinch flag is only
		/// set while touchFocus is already true.
		/// </summary>
		private bool touchFocus;
		private bool doubleTouchFocus;
		private int focusFingerId;
		private int focusFingerId2;
		/// <summary>
		/// The image position minus the finger's world position at grab time, so the grabbed point
		/// stays under the finger.
		/// </summary>
		private Vector3 transOffset;
		/// <summary>
		/// Screen-pixel distance between the two fingers when the pinch began.
		/// </summary>
		private float startRotScaleDist;

		private Camera uiCam;


		private Vector3 baseScale = Vector3.one;
		private float originWidth;
		private float originHeight;
		private float pixelWidth;
		private float pixelHeight;
		private float imageRatio;
		private bool isLandscape;
		private float scaleFactor = 1;
		/// <summary>
		/// The scale when the pinch began; the pinch multiplies it by the finger-distance ratio.
		/// </summary>
		private float baseScaleFactor = 1;
		private float minScaleFactor;
		private float maxScaleFactor;
		private float uiScreenWidth;
		/// <summary>
		/// The UI height is fixed at 1080. Init sets the width from the screen ratio, for example
		/// 1080 × 16/9 = 1920.
		/// </summary>
		private float uiScreenHeight = 1080;

		private Vector3 touchPosV3 = Vector3.zero;
		/// <summary>
		/// Converts the pixel slack computed in Move before it is compared with bgTrans.position.
		/// </summary>
		private float ui2DFactor = 0.0018518518f;

		private int lineIndex;

		private DeviceOrientation prevDeviceOrientation;
		private ScreenOrientation prevScreenOrientation;

		private Quaternion q0 = Quaternion.Euler (new Vector3(0,0,0));
		private Quaternion q90 = Quaternion.Euler (new Vector3(0,0,90));
		private Quaternion q180 = Quaternion.Euler (new Vector3(0,0,180));
		private Quaternion q270 = Quaternion.Euler (new Vector3(0,0,270));

		public void Init(Texture2D tex, int width, int height, int lineIndex, string title)
		{
			this.lineIndex = lineIndex;
			titleText.text = title;

			bgRend.material.mainTexture = tex;
			originWidth = width;
			originHeight = height;

			// bgRend keeps the texture's pixel size, while Scale changes only bgTrans.
			bgRend.transform.localScale = new Vector3 (tex.width, tex.height, 1);

			uiScreenWidth = uiScreenHeight * MainController.Instance.screenRatio;

			// This must run first, because SetOrientation reads prevDeviceOrientation.
			SetDefaultDeviceOrientation ();
			SetOrientation ();

		}

		private void SetDefaultDeviceOrientation()
		{
			prevScreenOrientation = Screen.orientation;
			prevDeviceOrientation = Input.deviceOrientation;

			// Face-up, face-down and unknown give no direction, so one is inferred: Landscape or
			// LandscapeLeft screens map to LandscapeLeft, and every other screen orientation maps
			// to LandscapeRight.
			if (prevDeviceOrientation == DeviceOrientation.FaceDown || prevDeviceOrientation == DeviceOrientation.FaceUp || prevDeviceOrientation == DeviceOrientation.Unknown)
			{
				if (prevScreenOrientation == ScreenOrientation.Landscape || prevScreenOrientation == ScreenOrientation.LandscapeLeft) 
				{
					prevDeviceOrientation = DeviceOrientation.LandscapeLeft;
				} 
				else 
				{
					prevDeviceOrientation = DeviceOrientation.LandscapeRight;
				}
			}
		}

		private void UpdateDeviceOrientation()
		{
			ScreenOrientation newScreenOrientation = Screen.orientation;
			DeviceOrientation newDeviceOrientation = Input.deviceOrientation;

			// Falling back to the last orientation means laying the device flat does not trigger a
			// relayout.
			if(newDeviceOrientation == DeviceOrientation.FaceDown || newDeviceOrientation == DeviceOrientation.FaceUp || newDeviceOrientation == DeviceOrientation.Unknown)
			{
				newDeviceOrientation = prevDeviceOrientation;
			}

			if (newDeviceOrientation != prevDeviceOrientation || newScreenOrientation != prevScreenOrientation) 
			{
				prevScreenOrientation = newScreenOrientation;
				prevDeviceOrientation = newDeviceOrientation;
				SetOrientation ();

				// Touch focus is dropped because the drag offset and zoom limits no longer match
				// the new layout.
				doubleTouchFocus = false;
				touchFocus = false;
			}
		}

		private void SetOrientation()
		{
			// A portrait device shows the image rotated by 90° or 270°, so its width and height
			// swap.
			if (prevDeviceOrientation == DeviceOrientation.Portrait || prevDeviceOrientation == DeviceOrientation.PortraitUpsideDown)
			{
				pixelWidth = originHeight;
				pixelHeight = originWidth;
			} 
			else
			{
				pixelWidth = originWidth;
				pixelHeight = originHeight;
			}



			// The rotation depends on both the screen and the device orientation; for each device
			// case, the two tables differ by 180°.
			if (Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeLeft) 
			{
				switch (prevDeviceOrientation) 
				{
				case DeviceOrientation.LandscapeLeft:
					bgTrans.rotation = q0;
					break;

				case DeviceOrientation.LandscapeRight:
					bgTrans.rotation = q180;
					break;

				case DeviceOrientation.Portrait:
					bgTrans.rotation = q90;
					break;

				case DeviceOrientation.PortraitUpsideDown:
					bgTrans.rotation = q270;
					break;
				}
			} 
			else 
			{
				switch (prevDeviceOrientation) 
				{
				case DeviceOrientation.LandscapeLeft:
					bgTrans.rotation = q180;
					break;

				case DeviceOrientation.LandscapeRight:
					bgTrans.rotation = q0;
					break;

				case DeviceOrientation.Portrait:
					bgTrans.rotation = q270;
					break;

				case DeviceOrientation.PortraitUpsideDown:
					bgTrans.rotation = q90;
					break;
				}
			}

			imageRatio = pixelWidth / pixelHeight;

			// For a 4000×1000 image on a 1920×1080 UI, the ratio 4 exceeds 1.78, so min =
			// 1920/4000 = 0.48 fits the whole image and max = 1080/1000 = 1.08 fills the screen.
			// For a 1000×2000 image, min = 1080/2000 = 0.54 and max = 1920/1000 = 1.92.
			isLandscape = imageRatio > MainController.Instance.screenRatio;

			if (isLandscape)
			{
				minScaleFactor = uiScreenWidth / pixelWidth;
				maxScaleFactor = uiScreenHeight / pixelHeight;
			}
			else
			{
				minScaleFactor = uiScreenHeight / pixelHeight;
				maxScaleFactor = uiScreenWidth / pixelWidth;
			}

			ResetBg (minScaleFactor);


		}
			
		private void ResetBg(float scale)
		{
			// The centred target lies inside any clamp range, so moving before scaling still ends
			// up centred.
			Move (new Vector3 (0, UIManagerBase.uiYOffset, 0));
			Scale (scale);
		}




		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
				// The UI camera is fetched once and used by GetTouchWorldPos.
				uiCam = SingletonBase<UIManagerGame>.Instance.GetUICamara (uiType);
			}

			base.InitOnce ();
		}

		public override void Init()
		{
			// Cleanup removes exactly these handlers and unregisters the dispatcher.
			touchDispatcher.onTouchDownEvent += OnTouchDown;
			touchDispatcher.onTapEvent += OnTap;
			UniInput.RegisterTouchListener(touchDispatcher);

			base.Init ();
		}

		public override void Cleanup ()
		{
			touchDispatcher.onTouchDownEvent -= OnTouchDown;
			touchDispatcher.onTapEvent -= OnTap;
			UniInput.UnregisterTouchListener(touchDispatcher);

			doubleTapTimer.Reset ();
			base.Cleanup ();
		}

		protected override void OnDestroy ()
		{
			DestroyImmediate (bgRend.material);


			base.OnDestroy ();
		}



		protected override void Update ()
		{
			// The pinch takes precedence; the drag runs only without a pinch.
			if (doubleTouchFocus) 
			{
				OnRotScale (UniInput.Touches);
			}
			else if (touchFocus) 
			{
				OnTrans (UniInput.GetTouchFromFingerId (focusFingerId));
			}

			UpdateDeviceOrientation ();

			base.Update ();
		}

		protected override void OnBack ()
		{
			SingletonBase<UIManagerGame>.Instance.HideUI (this);
			SingletonBase<UIManagerGame>.Instance.ShowUI (UIScreenType.UnlockableScreen, (obj) =>
				{
					UIScreenUnlockable screen = obj as UIScreenUnlockable;
					screen.SetTopLine (lineIndex);
				});
			base.OnBack ();
		}

		private void OnTouchDown(UniTouch touch)
		{
				// The first finger starts a drag. A different second finger starts a pinch only
				// while the first is still on screen. Further fingers are ignored during a pinch.
				if (!touchFocus) 
				{
					TouchFocusOn (touch);
				} 
				else
				{
				// touch focus has existed
					if (!doubleTouchFocus
						&& touch.fingerId != focusFingerId 
						&& UniInput.GetTouchFromFingerId(focusFingerId).IsOnScreen) 
					{
						DoubleTouchFocusOn (touch);
					}
				}
		}

		private void OnTap(UniTouch touch)
		{
				if (doubleTapTimer.IsStarted) 
				{
					// A second tap within 0.2 s toggles the zoom: above min goes back to min,
					// otherwise it goes to max. The reset cancels the pending SwitchShowBar, so a
					// double tap never toggles the bar.
					ResetBg (scaleFactor > minScaleFactor ? minScaleFactor : maxScaleFactor);

					doubleTapTimer.Reset ();
				} 
				else
				{
					// A single tap toggles the bar only after 0.2 s pass with no second tap.
					doubleTapTimer.Start (0.2f, SwitchShowBar);
				}
		}

		private void SwitchShowBar(GeneralTimer timer)
		{
			isShowBar = !isShowBar;
			barTweenAlpha.Tween(isShowBar ? 1 : 0, 0.3f, TweenType.QuadOut);
			// The back button is disabled while the bar is hidden.
			backButton.SetEnable(isShowBar);
		}

		private void TouchFocusOn(UniTouch touch)
		{
			touchFocus = true;
			focusFingerId = touch.fingerId;
			transOffset = bgTrans.position - GetTouchWorldPos (touch);
		}

		private void DoubleTouchFocusOn(UniTouch touch)
		{
			doubleTouchFocus = true;
			focusFingerId2 = touch.fingerId;

			//to get work of next scale
			baseScaleFactor = scaleFactor;

			// This is the screen-space distance between the two fingers at the moment the pinch
			// starts.
			startRotScaleDist = Vector2.Distance (UniInput.GetTouchFromFingerId (focusFingerId).position,touch.position);
		}

		private void OnTrans(UniTouch touch)
		{
			// touch has been released manually too
			if (doubleTouchFocus) 
			{
				return;
			}

			if (touchFocus && focusFingerId == touch.fingerId) 
			{				
				// UniInput touch has been released auto
				if(!touch.IsOnScreen)
				{
					touchFocus = false;
				}
				else
				{
					Move (GetTouchWorldPos (touch) + transOffset);
				}
			}
		}

		private void Move(Vector3 targetPos)
		{
			// The slack is half the gap between screen size and scaled image size. At the fit
			// scale 0.48 for 4000 px, |1920 − 1920| gives 0, so the image cannot move sideways. At
			// 1.08, |1920 − 4320| × 0.5 = 1200 before the factor. Abs lets a smaller-than-screen
			// image move within its gap.
			float limX = Mathf.Abs(uiScreenWidth - pixelWidth * scaleFactor)*.5f*ui2DFactor;

			float limY = Mathf.Abs (uiScreenHeight - pixelHeight * scaleFactor) * .5f * ui2DFactor;


			targetPos.x = Mathf.Clamp (targetPos.x, -limX, limX);
			// The vertical range is centred on the UI's Y offset rather than on 0.
			targetPos.y = Mathf.Clamp (targetPos.y, UIManagerBase.uiYOffset - limY, UIManagerBase.uiYOffset + limY);

			// Only x and y are driven by input; depth is kept.
			targetPos.z = bgTrans.position.z;

			bgTrans.position = targetPos;
		}

		private void OnRotScale(LazyList<UniTouch> touches)
		{
			if(!doubleTouchFocus)
			{
				return;
			}

			UniTouch f1 = UniTouch.GetInvalidTouch ();
			UniTouch f2 = UniTouch.GetInvalidTouch ();

			// The loop finds each focused finger by id, and either one may be missing.
			for (int idx = 0; idx < touches.count; idx++) 
			{
				if (touches.buffer [idx].fingerId == focusFingerId) 
				{
					f1 = touches.buffer [idx];
				}
				else if (touches.buffer [idx].fingerId == focusFingerId2) 
				{
					f2 = touches.buffer [idx];
				}
			}

			if(f1.IsOnScreen && f2.IsOnScreen)
			{
				// For example, fingers starting 200 px apart at base scale 0.5 and now 300 px
				// apart give 0.75 before clamping. Move then re-clamps the position for the new
				// limits.
				Scale (Vector2.Distance (f1.position, f2.position) / startRotScaleDist * baseScaleFactor);

				Move (bgTrans.position);
			}
			else if(f1.IsOnScreen)
			{
				transOffset = bgTrans.position - GetTouchWorldPos (f1);
				doubleTouchFocus = false;
			}
			else if(f2.IsOnScreen)
			{
				transOffset = bgTrans.position - GetTouchWorldPos (f2);
				// The second finger becomes the drag finger, so OnTrans follows it.
				focusFingerId = focusFingerId2;
				doubleTouchFocus = false;
			}
			else
			{
				doubleTouchFocus = false;
				touchFocus = false;
			}
		}

		private void Scale(float targetScaleFactor)
		{
			// The clamp keeps every zoom between the fit-whole scale and the fill-screen scale.
			scaleFactor = Mathf.Clamp (targetScaleFactor, minScaleFactor, maxScaleFactor);

			Vector3 newScale = baseScale * scaleFactor;
			newScale.z = baseScale.z;
			bgTrans.localScale = newScale;
		}

		private Vector3 GetTouchWorldPos(UniTouch touch)
		{
			// Only x and y are copied, so the z passed to ScreenToWorldPoint stays 0.
			touchPosV3.x = touch.position.x;
			touchPosV3.y = touch.position.y;

			return uiCam.ScreenToWorldPoint (touchPosV3);
		}
	}
}
