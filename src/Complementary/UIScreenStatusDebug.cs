/*
 * Debug overlay screen that, while isShow is set, rewrites its text meshes every frame from the
 * score manager, the status manager and the debug window. Init makes it visible, and Update
 * refreshes only the score, the combo coefficients, the multiplier, the overall combo and the FPS.
 */
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary
{
    public class UIScreenStatusDebug : UIScreen
    {
        public GameObject visualRoot;
        public TextMesh scoreText;
        public TextMesh highScoreText;
        public TextMesh livesText;
        public TextMesh comboText;
        public TextMesh muliplierText;
        public TextMesh currentComboText;
        public TextMesh stageText;
        public TextMesh obstacleText;
        public TextMesh obstacleGenText;
        public TextMesh obstacleNoText;
        public TextMesh obstacleSpeedText;
        public TextMesh chapterText;
        public TextMesh phaseText;
        public TextMesh posNegComboText;
        public TextMesh fpsText;

        public bool isShow;
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
            }

            base.InitOnce();
        }

        public override void Init()
        {
            // Init always shows the overlay, setting both the flag that gates Update and the
            // visual root.
            isShow = true;

            visualRoot.SetActive(true);

            base.Init();
        }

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

        protected override void Update()
        {
            if (isShow)
            {
                // The cast truncates the score, so 1234.9 shows as 1234.
                scoreText.text = ((int)StatusManager.Score).ToString();

                // Cleared each frame and rebuilt below, so the list never accumulates across
                // frames.
                comboText.text = string.Empty;

                for (int i = 0; i < SingletonMonoBase<ScoreManager>.Instance.GetGameCoefficients().Count; i++)
                {
                    GameCoefficientHolder gameCoefficient = SingletonMonoBase<ScoreManager>.Instance.GetGameCoefficients()[i];
                    // Adds one line per coefficient, for example its name followed by " Instance
                    // No : 3" and a newline.
                    comboText.text += gameCoefficient.name + " Instance No : " + gameCoefficient.currentInstanceNo + "\n";
                }

                muliplierText.text = SingletonMonoBase<ScoreManager>.Instance.Multiplier.ToString();
                // OverallCombo is truncated to an integer the same way as the score.
                currentComboText.text = ((int)SingletonMonoBase<ScoreManager>.Instance.OverallCombo).ToString();
                // The FPS text and its colour are copied as they are from the DebugWindow
                // singleton instance.
                fpsText.text = SingletonMonoBase<DebugWindow>.Instance.sFPS;
                fpsText.color = SingletonMonoBase<DebugWindow>.Instance.fpsColor;
            }
            base.Update();
        }

        public void SetChapter(string chapterName)
        {
        }

        public void SetStage(string stageName)
        {
        }

        public void SetObstacle(string obstacleName, float obstacleNo, float obstacleGen, float obstacleSpeed)
        {
        }

        public void SetObstacle(string obstacleName)
        {
        }

        public void SetPhase(int phase)
        {
        }

        public void SetPosNegCombo(int posCombo, int negCombo)
        {
        }

        public void Reset()
        {
        }
    }
}
