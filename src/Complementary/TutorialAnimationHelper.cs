/*
 * Drives tutorial visuals built from AnimatedTexture sprites: two stick indicators shown with a
 * body, and a separate dragon. Stick clip names are "Blue" or "Orange" followed by the
 * StickAnimation name. For example, PlayBlueStickAnimation(StickAnimation.FullUp) plays
 * "BlueFullUp". ActivateBody and the dragon methods switch between the two groups so only one is
 * shown.
 */
using UnityEngine;
using TelmeLor;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class TutorialAnimationHelper : MonoBehaviourBase 
    {
        public AnimatedTexture BlueStick;
        public AnimatedTexture OrangeStick;
        public GameObject Body;

        public AnimatedTexture Dragon;

        /// <summary>
        /// The value names are part of the clip names, so renaming a value means renaming its Blue
        /// and Orange clips too.
        /// </summary>
        public enum StickAnimation
        {
            GreenDown,
            GreenUp,
            FullDown,
            FullUp,
            DownMiddle,
            MiddleDown,
            UpMiddle,
            MiddleUp,
            Inactive,
            PushOut
        };

        public void PlayBlueStickAnimation(StickAnimation animToPlay)
        {
            BlueStick.Play("Blue" + animToPlay.ToString());
        }

        public void PlayOrangeStickAnimation(StickAnimation animToPlay)
        {
            OrangeStick.Play("Orange" + animToPlay.ToString());
        }

        public void ActivateBody()
        {
            // Hides the dragon first so it never shows together with the body.
            Dragon.gameObject.SetActive(false);

            Body.gameObject.SetActive(true);
            BlueStick.gameObject.SetActive(true);
            OrangeStick.gameObject.SetActive(true);
        }

        public void DeactivateBody()
        {
            Body.gameObject.SetActive(false);
            BlueStick.gameObject.SetActive(false);
            OrangeStick.gameObject.SetActive(false);
        }

        public void PlayDragonBasic()
        {
            // Hides the body and sticks before the dragon is shown.
            DeactivateBody();

            Dragon.gameObject.SetActive(true);

            Dragon.Play("DragonBasic");
        }

        public void PlayDragonMirror()
        {
            DeactivateBody();

            Dragon.gameObject.SetActive(true);

            Dragon.Play("DragonMirror");
        }

        /// <summary>
        /// Only hides the dragon; the body is not shown again until ActivateBody is called.
        /// </summary>
        public void StopDragonAnimations()
        {
            Dragon.gameObject.SetActive(false);
        }
    }
}
