/*
 * Shows a minutes and seconds timer on two TextMeshes; the other overrides only pass through to
 * the base screen.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class UIScreenDragonMode : UIScreen
    {

        public TextMesh Minutes;
        public TextMesh Seconds;


        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {

            }

            base.InitOnce();
        }

        /// <summary>
        /// Fractions are truncated and seconds below 10 are zero-padded, e.g. 125.7 gives 2 and 05.
        /// </summary>
        public void SetTime(float seconds)
        {
            int mins = (int)(seconds / 60);
            int secs = (int)(seconds - (mins * 60));

            Minutes.text = mins.ToString();

            if (secs < 10)
            {
                Seconds.text = "0" + secs.ToString();
            }
            else
            {
                Seconds.text = secs.ToString();
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Cleanup()
        {

            base.Cleanup();
        }
    }
}
