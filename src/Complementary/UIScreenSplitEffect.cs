/*
 * Plays a two-stage particle effect on a 2D UI layer, driven by one shared timer. Play starts the
 * blue and orange helpers and enters attach mode. While in attach mode, Update pins the blue,
 * orange and green helpers each frame to the on-screen position of a dragon transform as seen by
 * the gameplay camera. When the prewarm time ends, OnPrewarmEnd builds a random three-node Bezier
 * curve for blue and for orange, starts green, and restarts the timer for the flight. During the
 * flight OnMoveUpdate eases both particles along their curves, and OnMoveEnd snaps them to their
 * fixed end points.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class UIScreenSplitEffect : UIScreen
    {
        public SplitEffectParticleHelper blueParticle;
        public SplitEffectParticleHelper orangeParticle;
        public SplitEffectParticleHelper greenParticle;
        public Vector3 blueEndPoint;
        public Vector3 orangeEndPoint;

        /// <summary>
        /// One timer serves both stages, and each Start call supplies that stage's duration and
        /// callbacks. Play starts the prewarm stage, and OnPrewarmEnd starts the move stage with an
        /// update callback.
        /// </summary>
        private GeneralTimer effectTimer = new GeneralTimer(true);
        //粒子正式飞行前的最后阶段  需要始终追踪主角位置
        private float prewarmTime = 2.7f;
        /// <summary>
        /// Duration of the curved flight. OnMoveUpdate eases its rate with QuadOut, so the
        /// particles slow down as they near their end points.
        /// </summary>
        private float moveTime = 2.5f;

        private Transform dragonTrans;
        /// <summary>
        /// While true, Update overwrites the particle positions every frame. OnPrewarmEnd clears it
        /// before the curve tween begins, so tracking does not fight the flight.
        /// </summary>
        private bool isInAttachMode = false;

        private BezierCurvePoint3D bluePointData = new BezierCurvePoint3D();
        private BezierCurvePoint3D orangePointData = new BezierCurvePoint3D();
        private BezierCurve3D blueCurve = new BezierCurve3D();
        private BezierCurve3D orangeCurve = new BezierCurve3D();
        /// <summary>
        /// Scratch buffer reused by every SetRandomCurve call: start, random midpoint, end.
        /// </summary>
        private Vector3[] points = new Vector3[3];

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                blueParticle.InitOnce();
                orangeParticle.InitOnce();
                greenParticle.InitOnce();
            }
            base.InitOnce();
        }

        public override void Init()
        {
            blueParticle.Init();
            orangeParticle.Init();
            greenParticle.Init();
            base.Init();
        }

        protected override void Update()
        {
            if (isInAttachMode)
            {
                // The dragon's world position is projected to screen space through the gameplay
                // camera and then mapped back into UI2D world space at this screen's depth. This
                // puts the particles over the dragon on the UI layer even though the dragon is
                // rendered by another camera.
                Vector3 screenDragonPos = StageController.Instance.GetCameraSystemController().GameplayCamera.WorldToScreenPoint(dragonTrans.position);
                Vector3 worldDragonPos = UIManagerBase.ScreenToWorld(UIType.UI2D, screenDragonPos.ToVector2(), transform.position.z);
                blueParticle.transform.position = worldDragonPos;
                orangeParticle.transform.position = worldDragonPos;
                greenParticle.transform.position = worldDragonPos;
            }
            base.Update();
        }

        public void Play(Transform dragon)
        {
            // Local positions are zeroed before playing, so the particles start at this screen's
            // origin until the first attach-mode Update moves them. Green is neither reset nor
            // played here; it starts only when the flight begins.
            blueParticle.transform.localPosition = Vector3.zero;
            orangeParticle.transform.localPosition = Vector3.zero;
            blueParticle.Play();
            orangeParticle.Play();
            dragonTrans = dragon;
            isInAttachMode = true;
            effectTimer.Start(prewarmTime, OnPrewarmEnd);
        }

        void OnPrewarmEnd(GeneralTimer timer)
        {
            isInAttachMode = false;
            // The curves start from the local positions that attach mode left behind, so each
            // flight begins where the particle sits over the dragon.
            SetRandomCurve(blueCurve, blueParticle.transform.localPosition, blueEndPoint);
            SetRandomCurve(orangeCurve, orangeParticle.transform.localPosition, orangeEndPoint);
            // Restarting the shared timer switches it from the prewarm stage to the move stage.
            effectTimer.Start(moveTime, OnMoveEnd, OnMoveUpdate);
            greenParticle.Play();
        }

        void OnMoveUpdate(GeneralTimer timer)
        {
            // Both curves are sampled at the same eased rate, so blue and orange leave and arrive
            // together.
            blueCurve.RefGetPoint(bluePointData, timer.GetEaseRate(TweenType.QuadOut));
            orangeCurve.RefGetPoint(orangePointData, timer.GetEaseRate(TweenType.QuadOut));
            blueParticle.transform.localPosition = bluePointData.position;
            orangeParticle.transform.localPosition = orangePointData.position;
        }

        void OnMoveEnd(GeneralTimer timer)
        {
            // Snaps to the exact end points, which covers the case where the last update rate
            // stopped short of 1.
            blueParticle.transform.localPosition = blueEndPoint;
            orangeParticle.transform.localPosition = orangeEndPoint;
        }

        public void Reset()
        {
            blueParticle.Stop();
            orangeParticle.Stop();
            effectTimer.Reset();
            isInAttachMode = false;
        }

        /// <summary>
        /// Builds an open curve start → mid → end, replacing the node list on each call. The end
        /// tangents point along their adjacent segment, and the middle tangent points along the
        /// chord from start to end; inTangent mirrors outTangent so the curve passes through each
        /// node smoothly. For example, with start (0,0,0) and end (100,0,0), the midpoint is
        /// (50,-r,0) and its tangent is (1,0,0).
        /// </summary>
        private void SetRandomCurve(BezierCurve3D curve, Vector3 start, Vector3 end)
        {
            points[0] = start;
            points[2] = end;
            // Only points[1] is written. Start and end are passed by reference but are only read.
            GetRandomMidPoint(ref points[1], ref start, ref end, 20f, 90f);

            curve.nodes = new System.Collections.Generic.List<BezierCurveNode3D>(3);
            for (int i = 0; i < points.Length; ++i)
            {
                var node = new BezierCurveNode3D();
                node.arcStep = 0.1f;
                node.position = points[i];
                Vector3 tangent = Vector3.zero;
                if (i == 0)
                {
                    tangent = (points[i + 1] - points[i]).normalized;
                }
                else if (i == points.Length - 1)
                {
                    tangent = (points[i] - points[i - 1]).normalized;
                }
                else
                {
                    tangent = (points[i + 1] - points[i - 1]).normalized;
                }
                node.outTangent = tangent;
                node.inTangent = -tangent;
                node.up = Vector3.forward;
                curve.AppendNode(node);
            }
            curve.Recalculate(true);
        }

        /// <summary>
        /// Offsets the midpoint of the segment by a random distance in [minRadius, maxRadius] along
        /// the direction rotated a quarter turn in the XY plane, since (x,y) maps to (y,-x). For
        /// start (0,0,0) and end (100,0,0), the direction is (1,0,0), the offset axis is (0,-1,0),
        /// and the result is (50,-r,0). If start equals end, the normalized direction is zero and
        /// the result is the start point.
        /// </summary>
        private void GetRandomMidPoint(ref Vector3 result, ref Vector3 start, ref Vector3 end, float minRadius, float maxRadius)
        {
            var direction = (end - start).normalized;
            result = (start + end) * 0.5f + new Vector3(direction.y, -direction.x, 0) * Random.Range(minRadius, maxRadius);
        }
    }
}
