/*
 * A direct button whose background cross-fade is driven by a UIImageFade. Gaining focus stops the
 * fade and pins the material to the focus texture at ratio zero, and losing focus restarts the
 * fade.
 */
using UnityEngine;
namespace TelmeLor.Complementary
{
		public class UIButtonImageFade : UIButtonDirect
		{
				public UIImageFade imageFade;
		
				public UIButtonImageFade ()
				{
				}
		
				public override void InitOnce ()
				{
						if (!isInitOnceDone) {
								if (imageFade != null) {
										imageFade.InitOnce ();
								}
						}
			
						base.InitOnce ();
				}
		
				protected override void UpdateBackgroundTex ()
				{
						// Nothing happens while disabled or without an imageFade, and focus with
						// no focusTex also changes nothing.
						if (imageFade != null && isEnabled) { 
								if (isFocus && focusTex != null) {
										imageFade.Stop ();
										_mat.SetTexture ("_FromTex", focusTex);
										_mat.SetFloat ("_Ratio", 0);
								} else if (!isFocus) {
										imageFade.Play ();
								}
						}
				}
		}
}
