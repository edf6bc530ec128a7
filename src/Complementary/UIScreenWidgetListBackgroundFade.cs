/*
 * Widget list whose background texture follows the focused widget. backgroundTexs is indexed by
 * focusIndex, set instantly on init and cross-faded through UITextureFade on each focus change.
 */
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class UIScreenWidgetListBackgroundFade : UIScreenWidgetList
    {
        public Texture2D[] backgroundTexs;
        public Renderer backgroundRend;
        public float backgroundSwitchTime;
        public Shader mixShader;
        protected UITextureFade textureFade = new UITextureFade();

        public override void InitOnce ()
        {
            if (!isInitOnceDone)
            {
                textureFade.InitOnce(backgroundRend.material, mixShader, 1024, 512);
            }

            base.InitOnce();
        }

        public override void Init()
        {
            textureFade.Init();
            // Runs before base.Init resets focusIndex to 0, so it shows the texture for whatever
            // index was left from earlier.
            textureFade.Set(backgroundTexs[focusIndex]);
            
            base.Init();
        }

        public override void Cleanup()
        {
            textureFade.Cleanup();

            base.Cleanup ();
        }

        public override void OnFocusChange()
        {
            // Cross-fades over backgroundSwitchTime; OnInitFocusChange uses Set instead, so an
            // initial focus appears without a fade.
            textureFade.Fade(backgroundTexs[focusIndex], backgroundSwitchTime);

            base.OnFocusChange();
        }

        public override void OnInitFocusChange ()
        {
            textureFade.Set(backgroundTexs[focusIndex]);

            base.OnInitFocusChange();
        }

        protected override void OnDestroy ()
        {
            textureFade.OnDestroy();

            base.OnDestroy ();
        }
    }
}
