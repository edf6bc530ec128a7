/*
 * A basic button that adds the menu select sound. On a button event it plays once if any action's
 * buttons were pressed on the current controller; on a touch it plays once per matching action,
 * before the base handler runs.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
		public class UIButtonDirect : UIButtonBasic
		{
				public UIButtonDirect ()
				{
				}

				public override void InitOnce ()
				{
						if (!isInitOnceDone) {
						}
			
						base.InitOnce ();
				}
		
				protected override void ProcessButtonEvent ()
				{
						for (int i = 0; i < actions.Length; i++) {
								UIAction action = actions [i];
								if (UniInput.GetButtonDownAny (UniInput.currentControllerID, action.buttons)) {
										AudioManager.PlayMenuSelectSound ();
										break;
								}
						}
			
						base.ProcessButtonEvent ();
				}
		
				protected override void ProcessTouchEvent (TouchEventType type)
				{
						for (int i = 0; i < actions.Length; i++) {
								if (actions [i].touchEventType == type) {
										AudioManager.PlayMenuSelectSound ();
								}
						}
			
						base.ProcessTouchEvent (type);
				}
		}
}
