/*
 * Builds the UI camera rig and holds static camera and screen-width values that the rest of the UI
 * reads. InitOnce runs CreateUIRoot once, creating a root raised by uiYOffset that holds 2D and 3D
 * sub-roots, each with its own camera, plus a clearing camera. The static camera properties are
 * assigned there, so ScreenToWorld, WorldToScreen and GetUICamara need InitOnce to have run first.
 * AdjustUIPosX reads the static screenWidthOffset and screenWidthRatio, which are set outside this
 * class.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public class UIManagerBase
	{
		protected GameObject uiRoot;
		
		protected GameObject uiRoot2D;
		protected GameObject uiRoot3D;

		/// <summary>
		/// Layer masks built from named layers; the 2D and 3D cameras each draw only their own
		/// layer.
		/// </summary>
		protected LayerMask ui2DLayer = 1 << LayerMask.NameToLayer ("UI2D");
		protected LayerMask ui3DLayer = 1 << LayerMask.NameToLayer ("UI3D");
		
		/// <summary>
		/// The y position given to the root, which offsets every camera and sub-root placed under
		/// it.
		/// </summary>
		public static float uiYOffset = 1000;

		public static Camera uiCamera2D {
			get;
			protected set;
		}
		
		public static Camera uiCamera3D {
			get;
			protected set;
		}
		
		public static Camera uiCameraClear {
			get;
			protected set;
		}
		
		private bool _isInitOnceDone;
		
		protected bool isInitOnceDone {
			get {
				return _isInitOnceDone;
			}
		}
		
		public static float screenWidth;
		public static float screenWidthRatio;
		public static float screenWidthOffset;

		public virtual void InitOnce ()
		{
			if (!isInitOnceDone) {
				_isInitOnceDone = true;
				
				CreateUIRoot ();
			}
		}
		
		private void CreateUIRoot ()
		{
			uiRoot = new GameObject ("UIRoot");
			uiRoot.transform.position = new Vector3 (0, uiYOffset, 0);
			
			uiRoot2D = new GameObject ("UIRoot2D");
			uiRoot2D.transform.parent = uiRoot.transform;
			uiRoot2D.transform.localPosition = Vector3.zero;
			
			uiRoot2D.AddComponent <UIRoot2D> ();

			GameObject cameraPreUI2D = new GameObject ("CameraUI2D");
			cameraPreUI2D.transform.parent = uiRoot2D.transform;
			cameraPreUI2D.transform.localPosition = Vector3.zero;
			
			uiCamera2D = cameraPreUI2D.AddComponent <Camera> ();

			// defualt setting of cameraPreUI2D should be rarely modified
			uiCamera2D.clearFlags = CameraClearFlags.Depth;
			uiCamera2D.cullingMask = ui2DLayer;
			uiCamera2D.isOrthoGraphic = true;
			uiCamera2D.orthographicSize = 1.0f;
			
			// A near plane of -1 lets the orthographic 2D camera draw widgets lying slightly
			// behind its own z.
			uiCamera2D.nearClipPlane = -1;
			uiCamera2D.farClipPlane = 100.0f;
			// Camera depth sets the draw order. The clear camera (0) draws first, then the 3D
			// camera (100), then the 2D camera (200) on top. The Depth clear flags keep the colour
			// already drawn beneath.
			uiCamera2D.depth = 200;
				
			// ----------------------------
			
			uiRoot3D = new GameObject ("UIRoot3D");
			uiRoot3D.transform.parent = uiRoot.transform;
			uiRoot3D.transform.localPosition = Vector3.zero;
			
			GameObject cameraPreUI3D = new GameObject ("CameraUI3D");
			cameraPreUI3D.transform.parent = uiRoot3D.transform;
			cameraPreUI3D.transform.localPosition = new Vector3 (0, 0, 0);

			uiCamera3D = cameraPreUI3D.AddComponent <Camera> ();
			
			// defualt setting of cameraPreUI3D should be rarely modified
			uiCamera3D.clearFlags = CameraClearFlags.Depth;
			uiCamera3D.cullingMask = ui3DLayer;
			uiCamera3D.isOrthoGraphic = false;
			
			uiCamera3D.nearClipPlane = 0.3f;
			uiCamera3D.farClipPlane = 100.0f;
			uiCamera3D.depth = 100;
			
			// ----------------------------
			
			GameObject cameraUIClear = new GameObject ("CameraUIClear");
			cameraUIClear.transform.parent = uiRoot.transform;
			cameraUIClear.transform.localPosition = Vector3.zero;
			
			uiCameraClear = cameraUIClear.AddComponent <Camera> ();
			
			// defualt setting of uiCameraClear should be rarely modified
			uiCameraClear.clearFlags = CameraClearFlags.SolidColor;
			uiCameraClear.backgroundColor = Color.black;
			// A culling mask of 0 draws no objects, so this camera only fills the screen with
			// black beneath the UI cameras.
			uiCameraClear.cullingMask = 0;
			uiCameraClear.isOrthoGraphic = true;
			uiCameraClear.orthographicSize = 1.0f;
			
			uiCameraClear.nearClipPlane = -1.0f;
			uiCameraClear.farClipPlane = 1.0f;
			
			uiCameraClear.depth = 0;
		}
		
		public Camera GetUICamara (UIType type)
		{
			if (type == UIType.UI2D) {
				return uiCamera2D;
			} else if (type == UIType.UI3D) {
				return uiCamera3D;
			}
			
			// Any type other than UI2D or UI3D gets null; uiCameraClear is never returned here.
			return null;
		}
		
		public static Vector3 ScreenToWorld (UIType type, Vector2 screenPos, float z)
		{
			if (type == UIType.UI2D) {
				return uiCamera2D.ScreenToWorldPoint (screenPos.ToVector3 (z));
			} else {
				// Any type other than UI2D uses the 3D camera.
				return uiCamera3D.ScreenToWorldPoint (screenPos.ToVector3 (z));
			}
		}
		
		public static Vector3 WorldToScreen (UIType type, Vector3 worldPos)
		{
			if (type == UIType.UI2D) {
				return uiCamera2D.WorldToScreenPoint (worldPos);
			} else {
				return uiCamera3D.WorldToScreenPoint (worldPos);
			}
		}
		
		public static float AdjustUIPosX (float x, AnchorType anchorType, AnchorDirectionType anchorDirectionType)
		{
			switch (anchorType) {
			// Pixel anchors shift x by a fixed offset. With screenWidthOffset 80, x -300 anchored
			// Left becomes -220, and x 300 anchored Right becomes 220. Other directions leave x
			// unchanged.
			case AnchorType.Pixel:
				switch (anchorDirectionType) {
				case AnchorDirectionType.Left:
					x += UIManagerBase.screenWidthOffset;
					break;
				case AnchorDirectionType.Right:
					x -= UIManagerBase.screenWidthOffset;
					break;
				}
				break;
			case AnchorType.Ratio:
				// Ratio anchors scale x instead: with screenWidthRatio 1.2, x 100 becomes 120.
				x *= UIManagerBase.screenWidthRatio;
				break;
			}
			
			return x;
		}
	}
}
