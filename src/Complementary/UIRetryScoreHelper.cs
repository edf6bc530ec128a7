/*
 * Shows a number as two stacked text meshes, a foreground copy and a background copy, and animates
 * it. TweenScore starts a timer whose update callback writes in-between values through SetScore
 * and whose finish callback writes the exact target. TweenColor and Punch drive tween components
 * that InitOnce fetches or adds onto the two labels. InitOnce must therefore run before Init or
 * any tween call, and Cleanup resets the timer so a running score tween stops.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIRetryScoreHelper : MonoBehaviourBase
    {
        //!PUBLIC REFERENCES
        public TextMesh fgText;
        public TextMesh bgText;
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
        private int currentScore;
        private int tweenStartScore;
        private int tweenEndScore;
        private GeneralTimer tweenScoreTimer = new GeneralTimer(true);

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
            // Zero-duration tweens snap the foreground back to normalColor and both labels back to
            // normalScale on each Init, which undoes earlier TweenColor or Punch effects.
            fgTextTweenColor.Tween(normalColor, 0f, TweenType.Linear);
            fgTextTweenScale.Tween(normalScale, 0f, TweenType.Linear);
            bgTextTweenScale.Tween(normalScale, 0f, TweenType.Linear);
            base.Init();
        }

        #endregion

        public override void Cleanup()
        {
            tweenScoreTimer.Reset();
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

        public void SetScore(int score)
        {
            // Skips the string build and text writes when the value has not changed, since the
            // timer update calls this on every tick. currentScore starts at 0, so SetScore(0) on a
            // fresh helper leaves the label text as it was set in the scene.
            if (currentScore != score)
            {
                currentScore = score;
                string scoreText = score.ToString();
                fgText.text = scoreText;
                bgText.text = scoreText;
            }
        }

        public void TweenScore(int targetScore, float time)
        {
            // The tween starts from whatever is displayed now. For example, with 0 shown and a
            // target of 350, the update writes values computed from 0, 350 and the timer's rate,
            // then the finish callback writes exactly 350.
            tweenStartScore = currentScore;
            tweenEndScore = targetScore;
            tweenScoreTimer.Start(time, TweenScoreFinish, TweenScoreUpdate, null, null);
        }

        private void TweenScoreUpdate(GeneralTimer timer)
        {
            SetScore(MathUtil.GetNumberFromRatio(tweenStartScore, tweenEndScore, timer.Rate));
        }

        private void TweenScoreFinish(GeneralTimer timer)
        {
            SetScore(tweenEndScore);
        }

        public void TweenColor(float time)
        {
            fgTextTweenColor.Tween(targetColor, time, TweenType.Linear);
        }

        public void Punch()
        {
            bgTextTweenScale.Punch(normalScale, punchScale, 0.1f, 0.2f, TweenType.QuadOut, TweenType.QuadOut);
            fgTextTweenScale.Punch(fadeScale, punchScale, 0.1f, 1f, TweenType.QuadOut, TweenType.Linear);
            fgTextTweenAlpha.Punch(0f, 1f, 0.1f, 1f, TweenType.QuadOut, TweenType.QuadOut);
        }
    }
}
