/*
 * Animates a localized text label with no number, using the same effects as the score helper.
 * InitOnce fetches or adds scale, color and alpha tween components onto the foreground and
 * background labels. Init snaps them back to normal color and scale, and TweenColor and Punch play
 * the highlight effects, so InitOnce has to run before any of the others.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIRetryTextHelper : MonoBehaviourBase
    {
        //!PUBLIC REFERENCES
        public LocalizedText fgText;
        public LocalizedText bgText;
        public Color normalColor;
        public Color targetColor;
        public Vector3 normalScale;
        public Vector3 punchScale;
        public Vector3 fadeScale;

        //!PRIVATE VARIABLES
        private UITweenScale fgTextTweenScale;
        private UITweenColor fgTextTweenColor;
        private UITweenAlpha fgTextTweenAlpha;
        private UITweenScale bgTextTweenScale;

        #region INIT

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                fgTextTweenScale = fgText.GetOrAddComponent<UITweenScale>();
                fgTextTweenColor = fgText.GetOrAddComponent<UITweenColor>();
                fgTextTweenAlpha = fgText.GetOrAddComponent<UITweenAlpha>();
                bgTextTweenScale = bgText.GetOrAddComponent<UITweenScale>();
            }

            base.InitOnce();
        }

        public override void Init()
        {
            // Zero-length tweens restore normalColor on the foreground and normalScale on both
            // labels, clearing any earlier Punch or TweenColor result.
            fgTextTweenColor.Tween(normalColor, 0f, TweenType.Linear);
            fgTextTweenScale.Tween(normalScale, 0f, TweenType.Linear);
            bgTextTweenScale.Tween(normalScale, 0f, TweenType.Linear);
            base.Init();
        }

        #endregion

        public override void Cleanup()
        {
            base.Cleanup();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected virtual void Update()
        {
        }

        public void TweenColor(float time)
        {
            fgTextTweenColor.Tween(targetColor, time, TweenType.Linear);
        }

        public void Punch()
        {
            // The background scale gets normalScale and punchScale, and the foreground gets
            // fadeScale and punchScale plus an alpha punch between 0 and 1. The foreground is
            // therefore the only label whose opacity changes.
            bgTextTweenScale.Punch(normalScale, punchScale, 0.1f, 0.2f, TweenType.QuadOut, TweenType.QuadOut);
            fgTextTweenScale.Punch(fadeScale, punchScale, 0.1f, 1f, TweenType.QuadOut, TweenType.Linear);
            fgTextTweenAlpha.Punch(0f, 1f, 0.1f, 1f, TweenType.QuadOut, TweenType.QuadOut);
        }
    }
}
