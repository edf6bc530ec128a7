/*
 * Reports how far the left or right analog stick of the current controller is pushed, read fresh
 * on every call, so Update, Reset and Pause do not affect the value.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class InputValueTargetMagnitude : InputValueBase<float>
    {
        private bool _isLeft;

        public InputValueTargetMagnitude(bool isLeft) {
            _isLeft = isLeft;
        }

        protected override object GetValue() {
            return GetValueFloat();
        }

        public override float GetValueFloat() {
            return _isLeft ? TelmeLor.Framework.UniInput.GetLStick(TelmeLor.Framework.UniInput.currentControllerID).magnitude : TelmeLor.Framework.UniInput.GetRStick(TelmeLor.Framework.UniInput.currentControllerID).magnitude;
        }
    }
}
