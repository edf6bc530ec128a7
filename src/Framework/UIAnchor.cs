/*
 * Shifts the object's x position once at init, according to its anchor settings.
 */
using UnityEngine;

namespace TelmeLor.Framework
{
	public class UIAnchor : MonoBehaviourBase
	{
		public AnchorType anchorType;
		public AnchorDirectionType anchorDirectionType;
		public Vector3 targetPos;
		
		public bool autoApply = true;

		public override void InitOnce ()
		{
			if (!isInitOnceDone) {
				targetPos = transform.position;
				
				// Reads UIManagerBase's static screen-width values, so those must be set before
				// InitOnce runs. With autoApply off, the result is only stored in targetPos.
				targetPos.x = UIManagerBase.AdjustUIPosX (targetPos.x, anchorType, anchorDirectionType);
				
				if (autoApply) {
					transform.position = targetPos;
				}
			}
			
			base.InitOnce ();
		}
		
		public override void Init ()
		{
			base.Init ();
		}
		
		public override void Cleanup ()
		{
			base.Cleanup ();
		}
	}
}
