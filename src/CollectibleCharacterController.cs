/*
 * Drives a character that drifts along an endlessly extended random Bezier path. It can be
 * switched to moving a separate follow target along that path, and it finally flies a one-off
 * blend-in curve before destroying itself. Each mode only sets lerpTarget, and Update then turns
 * the object and eases its localPosition toward lerpTarget at lerpSpeed. randomMoveCurve and the
 * walker state (pointData, prevNode, nextNode, localDist) are shared by all three modes, so the
 * blend-in curve starts from wherever the last walk left pointData. Three GeneralTimer instances
 * ramp lerpSpeed, cycle the animation speed and run the blend-in.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor
{
    namespace Complementary
    {
        public class CollectibleCharacterController : MonoBehaviourBase
        {
            /// <summary>
            /// Point in the parent's space that Update eases localPosition toward; in follow mode
            /// and during blend-in it is assigned followTarget's world position.
            /// </summary>
            protected Vector3 lerpTarget = new Vector3(0, 0, 0);
            protected float offsetFromTarget = 3f;
            protected float lerpSpeed = 3.0f;

            /// <summary>
            /// Radius for new path nodes in random mode; followRadius replaces it in follow mode.
            /// </summary>
            private float normalRadius = 6.0f;
            private float followRadius = 3.0f;

            /// <summary>
            /// Target values for the lerpSpeed ramp: random mode eases to 3 over 2 seconds, and
            /// follow mode climbs from 0 to 60 over 10 seconds.
            /// </summary>
            private float normalLerpSpeed = 3.0f;
            private float followLerpSpeed = 60.0f;

            /// <summary>
            /// Endpoints of the lerpSpeed ramp that timer is currently running.
            /// </summary>
            private float startLerpSpeed;
            private float endLerpSpeed;

            /// <summary>
            /// Animation playback speed is picked at random in this range and eased in over
            /// animSpeedLerpTime seconds. It is then held for a random wait between minAnimWaitTime
            /// and maxAnimWaitTime before the next pick.
            /// </summary>
            private float minAnimSpeed = 0.8f;
            private float maxAnimSpeed = 1.2f;

            private float minAnimWaitTime = 1.0f;
            private float maxAnimWaitTime = 3.0f;

            private float animSpeedLerpTime = 1.0f;

            private float startAnimSpeed;
            private float endAnimSpeed;

            /// <summary>
            /// Base distance from the origin for new path nodes; AppendRandomMoveCurve scales it by
            /// a random factor between 1 and radiusRandomRange.
            /// </summary>
            protected float movementRadius = 6.0f;

            /// <summary>
            /// Mode flags: each Init method turns one on and the other two off, Reset clears all of
            /// them, and Update moves the object only while one is set.
            /// </summary>
            protected bool isRandomLocalMoveOn;

            protected bool isFollowMoveOn;

            protected bool isBlendInMoveOn;

            /// <summary>
            /// Object moved in follow mode and during blend-in; its localPosition becomes its
            /// captured start position plus the current curve point.
            /// </summary>
            protected Transform followTarget;
            protected Vector3 followTargetInitLocalPos;

            private GeneralTimer timer = new GeneralTimer();
            private GeneralTimer animTimer = new GeneralTimer();

            /// <summary>
            /// Distance travelled along the curve per second; at 60 frames per second one step is
            /// 12 / 60 = 0.2 units.
            /// </summary>
            protected float randomMoveSpeed = 12.0f;

            /// <summary>
            /// Path sampled in every mode: it is grown node by node in random and follow modes, and
            /// replaced by a five-node curve for blend-in.
            /// </summary>
            protected BezierCurve3D randomMoveCurve;

            public float radiusRandomRange = 3.0f;
            GeneralTimer randomMoveTimer;

            /// <summary>
            /// Walker state passed by ref to randomMoveCurve.Move: the segment between prevNode and
            /// nextNode and the distance travelled along it.
            /// </summary>
            protected BezierCurveNode3D prevNode;
            protected BezierCurveNode3D nextNode;
            protected float localDist;

            /// <summary>
            /// Most recently sampled point; its position is the walk's output and the start of the
            /// blend-in curve.
            /// </summary>
            protected BezierCurvePoint3D pointData = new BezierCurvePoint3D();

            GeneralTimer blendInTimer = new GeneralTimer();

            /// <summary>
            /// Scratch control points for the blend-in curve: start, random point, middle, random
            /// point, end.
            /// </summary>
            Vector3[] points = new Vector3[5];

            /// <summary>
            /// First state of the legacy Animation component, whose normalizedSpeed animTimer
            /// drives.
            /// </summary>
            AnimationState animState;

            public override void InitOnce()
            {
                if (!isInitOnceDone)
                {
                    randomMoveCurve = new BezierCurve3D();

                    // Takes only the first state the Animation component enumerates; animState
                    // stays null if there is none.
                    foreach (AnimationState state in animation)
                    {
                        animState = state;
                        break;
                    }
                }

                base.InitOnce();

            }

            /// <summary>
            /// Stops the three timers but leaves the mode flags as they are.
            /// </summary>
            public override void Cleanup()
            {
                timer.Reset();
                animTimer.Reset();

                blendInTimer.Reset();

                base.Cleanup();
            }


            public void InitRandomMove()
            {
                InitRandomMoveCurve();

                isRandomLocalMoveOn = true;
                isFollowMoveOn = false;
                isBlendInMoveOn = false;

                movementRadius = normalRadius;


                // Ramps from the current speed, so switching back from follow mode (60) eases down
                // to 3 over 2 seconds instead of snapping.
                StartLerpSpeedLerp(lerpSpeed, normalLerpSpeed, 2.0f);
                // Starts the repeating cycle of animation speed changes on animTimer.
                StartAnimSpeedLerp(animTimer);
            }

            public void InitFollowMove(Transform target)
            {
                // Keeps the existing curve and walker, so the follow path continues from where the
                // random walk left off.
                followTarget = target;
                // Captured once; each frame the curve offset is added to this base, so the target
                // wanders around its starting local position.
                followTargetInitLocalPos = followTarget.localPosition;


                isRandomLocalMoveOn = false;
                isFollowMoveOn = true;
                isBlendInMoveOn = false;

                // Nodes appended after this use the tighter radius, 3 to 9 units with the default
                // radiusRandomRange of 3.
                movementRadius = followRadius;

                // Starts from 0, so the character first lags and then closes in on the follow
                // target over 10 seconds.
                StartLerpSpeedLerp(0, followLerpSpeed, 10.0f);
            }

            public void InitBlendInMove(Transform target, float time)
            {
                isBlendInMoveOn = true;
                isFollowMoveOn = false;
                isRandomLocalMoveOn = false;

                // Relies on followTarget and followTargetInitLocalPos from an earlier
                // InitFollowMove, since the curve end and every sampled point are taken relative
                // to them.
                PrepareBlendInCurve(target, time);
            }


            /// <summary>
            /// Halts movement in Update; the timers keep running, including the animation speed
            /// cycle and any blend-in.
            /// </summary>
            public void Reset()
            {
                isBlendInMoveOn = false;
                isFollowMoveOn = false;
                isRandomLocalMoveOn = false;

            }


            void Update()
            {
                if (isRandomLocalMoveOn)
                {
                    // Passes the previous target in as the walker's reference position and takes
                    // back the next point on the path.
                    lerpTarget = GetLerpTargetFromRandomLocalMove(lerpTarget);
                }
                else if (isFollowMoveOn)
                {
                    
                    // A destroyed or unset target ends follow mode; the object then stops moving
                    // unless another mode is switched on.
                    if (followTarget != null)
                    {
                        // Moves the target object itself, then chases its world position, so the
                        // character trails the target rather than the raw curve point.
                        followTarget.localPosition = followTargetInitLocalPos + GetLerpTargetFromRandomLocalMove(lerpTarget);
                        lerpTarget = followTarget.position;
                    }
                    else
                    {
                        isFollowMoveOn = false;
                    }

                }

                if (isRandomLocalMoveOn || isFollowMoveOn || isBlendInMoveOn)
                {
                    //local를 쓰면 상위 transform os스케일 회전에 따라 달라짐.
                    Vector3 targetPos;
                    Quaternion lookRotation = transform.localRotation;
                    // Vector from the target to the current position, so the forward axis ends up
                    // pointing away from the target.
                    Vector3 localTargetDiff = -new Vector3(lerpTarget.x, lerpTarget.y, lerpTarget.z) + transform.localPosition;

                    // Skips the look rotation when closer than 0.1 units (0.01 squared), where the
                    // direction is tiny or zero and LookRotation has nothing usable to aim at.
                    if (localTargetDiff.sqrMagnitude > 0.01f)
                    {
                        lookRotation = Quaternion.LookRotation(localTargetDiff);
                    }

                    // Keeps the current roll (z Euler angle) and takes only pitch and yaw from the
                    // look rotation.
                    Vector3 lookEuler = lookRotation.eulerAngles;
                    transform.localRotation = Quaternion.Euler(lookEuler.x, lookEuler.y, transform.localEulerAngles.z);

                    targetPos = new Vector3(lerpTarget.x, lerpTarget.y, lerpTarget.z);

                    Vector3 prevPos = transform.localPosition;
                    // Frame-rate dependent easing: each frame closes Time.deltaTime * lerpSpeed of
                    // the remaining gap, so at lerpSpeed 3 and 60 fps that is 5 percent.
                    transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos,
                                                           Time.deltaTime * lerpSpeed);
                }

            }

            private void PrepareBlendInCurve(Transform target, float time)
            {
                // Starts where the last walk left off, in the same offset space as the follow
                // target.
                Vector3 start = pointData.position;
                // Halfway from a zero offset to the end, then lifted 12 units along the target's
                // up axis so the flight arcs instead of going straight.
                Vector3 middle = -followTargetInitLocalPos * 0.5f + target.up * 12.0f;
                // An offset of minus the initial local position puts followTarget at its parent's
                // origin when the curve ends.
                Vector3 end = -followTargetInitLocalPos;

                // With range 3 and factor 3, the middle point shifts by up to 9 units in x and in
                // y.
                SetBlendInRandomCurve(start, end, middle, 3.0f, 3.0f);

                // time is the length of the whole flight: the update callback samples the curve
                // and the finish callback destroys the object.
                blendInTimer.Start(time, OnBlendInTimerFinish, OnBlendInTimerUpdate);
            }


            public void SetBlendInRandomCurve(Vector3 start, Vector3 end, Vector3 middle, float range, float middleFactor)
            {
                // Only x and y are jittered, matching AddRandomPointToList, which also keeps each
                // inserted point at a fixed z.
                middle += new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0) * middleFactor;
                SystemUtil.Copy(ref start, ref points[0]);

                AddRandomPointToList(ref start, ref middle, range, 1);

                SystemUtil.Copy(ref middle, ref points[2]);

                AddRandomPointToList(ref middle, ref end, range, 3);

                SystemUtil.Copy(ref end, ref points[4]);

                // A fresh node list replaces the walk's nodes entirely.
                randomMoveCurve.nodes = new List<BezierCurveNode3D>(points.Length);

                for (int i = 0; i < points.Length; i++)
                {
                    BezierCurveNode3D node = new BezierCurveNode3D();

                    node.arcStep = 0.1f;
                    node.position = points[i];
                    Vector3 tangent = Vector3.zero;

                    // End nodes take the direction to their only neighbour, while inner nodes use
                    // the direction from the previous to the next point, which smooths each joint.
                    if (i == 0)
                    {
                        tangent = (points[i + 1] - points[i]).normalized;
                    }
                    else if (i == (points.Length - 1))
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
                     

                    randomMoveCurve.AppendNode(node);
                }

                randomMoveCurve.Recalculate();
            }

            /// <summary>
            /// Writes one random point into points[baseIndex], placed in the middle third of the
            /// start-to-end segment and pushed sideways.
            /// </summary>
            private void AddRandomPointToList(ref Vector3 start, ref Vector3 end, float range, int baseIndex)
            {
                Vector3 length = (end - start).normalized;
                float dist = Vector3.Distance(end, start);

                // Example: start (0,0,0) and end (9,0,0) give a gap of 3, so the base point lands
                // at an x between 3 and 6.
                float gap = dist / 3.0f;
                Vector3 basePos = start + length * Random.Range(gap, gap * 2.0f);

                for (int i = 0; i < 1; i++)
                {
                    if (i > 0)
                    {
                        length = (end - points[i - 1 + baseIndex]).normalized;
                        dist = Vector3.Distance(end, points[i - 1 + baseIndex]);

                        gap = dist / (1 + 2 - i);
                        basePos = points[i - 1 + baseIndex] + length * Random.Range(gap, gap * 2.0f);
                    }


                    // Sideways direction perpendicular to the segment, spun to a random angle
                    // around it. It is zero when the segment runs along the z axis, which leaves
                    // the point on the segment.
                    Vector3 offset = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), length) * Vector3.Cross(length, Vector3.forward);
                    Vector3 finalPos = basePos + offset * Random.Range(0, range);

                    // Flattens the point to the start's z, so only the x and y of the sideways
                    // push remain.
                    finalPos.z = start.z;

                    points[i + baseIndex] = finalPos;
                }
            }

            private void StartLerpSpeedLerp(float start, float end, float time)
            {
                // Records the ramp ends that OnLerpTimerUpdate blends by the timer's Rate, which
                // Mathf.Lerp clamps to 0..1.
                startLerpSpeed = start;
                endLerpSpeed = end;
                timer.Start(time, OnLerpTimerFinish, OnLerpTimerUpdate);
            }

            private void OnBlendInTimerUpdate(GeneralTimer t)
            {
                if(followTarget != null)
                {
                    // Samples the blend-in curve at the timer's Rate; if followTarget is gone
                    // nothing moves and lerpTarget keeps its last value.
                    randomMoveCurve.RefGetPoint(pointData, t.Rate);

                    followTarget.localPosition = followTargetInitLocalPos + pointData.position;
                    lerpTarget = followTarget.position;
                }
            }

            private void OnBlendInTimerFinish(GeneralTimer t)
            {
                if(followTarget != null)
                {
                    // Snaps to the curve's tail, so the final position does not depend on the rate
                    // of the last update.
                    followTarget.localPosition = followTargetInitLocalPos + randomMoveCurve.tail.position;
                    lerpTarget = followTarget.position;
                }

                // Ends the blend-in by destroying this object; Unity removes it after the current
                // frame.
                Destroy(gameObject);
            }


            private void OnLerpTimerUpdate(GeneralTimer t)
            {
                lerpSpeed = Mathf.Lerp(startLerpSpeed, endLerpSpeed, t.Rate);
            }

            private void OnLerpTimerFinish(GeneralTimer t)
            {
                // Sets the exact end value, since the last update may fall short of rate 1.
                lerpSpeed = endLerpSpeed;
            }

            private void StartAnimSpeedLerp(GeneralTimer t)
            {
                // Eases from the current speed, so consecutive picks join without a jump.
                startAnimSpeed = animState.normalizedSpeed;
                endAnimSpeed = Random.Range(minAnimSpeed, maxAnimSpeed);
                
                t.Start(animSpeedLerpTime, OnAnimTimerFinish, OnAnimTimerUpdate);
            }

            private void OnAnimTimerUpdate(GeneralTimer t)
            {
                animState.normalizedSpeed = Mathf.Lerp(startAnimSpeed, endAnimSpeed, t.Rate);
            }

            private void OnAnimTimerFinish(GeneralTimer t)
            {
                animState.normalizedSpeed = endAnimSpeed;
                
                // Waits a random 1 to 3 seconds with StartAnimSpeedLerp as the finish callback, so
                // the pick, ease and wait cycle repeats on the same timer.
                t.Start(Random.Range(minAnimWaitTime, maxAnimWaitTime), StartAnimSpeedLerp);
            }


            protected virtual Vector3 GetLerpTargetFromRandomLocalMove(Vector3 pos)
            {

                // Whenever fewer than three nodes remain, one random node is appended past the
                // tail along its out tangent. Blend-in skips this so its fixed five-node curve is
                // not extended.
                if (!isBlendInMoveOn && randomMoveCurve.nodes.Count < 3)
                {
                    AppendRandomMoveCurve(randomMoveCurve.tail.position, randomMoveCurve.tail.outTangent, 45.0f);
                }

                float moveDist = randomMoveSpeed * Time.deltaTime;

                // Advances moveDist along the curve from the given position and updates the walker
                // state by ref; pointData receives the new point.
                bool result = randomMoveCurve.Move(moveDist, pos, ref pointData, ref prevNode, ref nextNode, ref localDist);

                
                randomMoveCurve.DebugDraw();


                return pointData.position;
            }

            protected void InitRandomMoveCurve()
            {
                randomMoveCurve.nodes.Clear();
                // A zero start has no direction to normalize in RandomHemispherePoint, so it is
                // replaced with a unit x offset.
                if (lerpTarget == Vector3.zero)
                {
                    lerpTarget = new Vector3(1.0f, 0.0f, 0);
                }

                Vector3 endPoint = RandomHemispherePoint(lerpTarget, movementRadius);


                BezierCurveNode3D node = new BezierCurveNode3D();

                node.position = lerpTarget;
                node.outTangent = (endPoint - lerpTarget).normalized;
                node.inTangent = -node.outTangent;
                node.arcStep = 0.1f;
                // up is the radial direction from the origin, as it is for every random node.
                node.up = lerpTarget;
                node.isAutoDestruct = true;
                randomMoveCurve.AppendNode(node);

                BezierCurveNode3D endNode = new BezierCurveNode3D();

                endNode.position = endPoint;
                // The end tangent carries the start heading over onto the sphere at the end point,
                // turned by up to 45 degrees.
                endNode.outTangent = GetRandomSphereTangent(node.outTangent, endPoint.normalized, 45.0f);
                endNode.inTangent = -endNode.outTangent;
                endNode.arcStep = 0.1f;
                endNode.up = endPoint;
                endNode.isAutoDestruct = true;
                randomMoveCurve.AppendNode(endNode);

                // Resets the walker to the start of the first segment and samples it at distance
                // 0, so pointData holds a valid point before the first Move.
                prevNode = randomMoveCurve.head;
                nextNode = randomMoveCurve.GetNextNode(0);
                localDist = 0.0f;

                randomMoveCurve.RefGetPoint(pointData, prevNode, nextNode, localDist);
            }

            protected void AppendRandomMoveCurve(Vector3 lastPos, Vector3 lastOutTangent, float tangentAngleRange)
            {
                BezierCurveNode3D endNode = new BezierCurveNode3D();

                // With the defaults, random mode gives a distance of 6 to 18 units and follow mode
                // 3 to 9.
                endNode.position = RandomQuadrantspherePoint(lastPos, lastOutTangent, movementRadius * Random.Range(1.0f , radiusRandomRange));
                endNode.outTangent = GetRandomSphereTangent(lastOutTangent, endNode.position.normalized, tangentAngleRange);
                endNode.inTangent = -endNode.outTangent;
                endNode.arcStep = 0.1f;
                endNode.up = endNode.position;
                endNode.isAutoDestruct = true;
                randomMoveCurve.AppendNode(endNode);
            }


            /// <summary>
            /// Blends a random direction perpendicular to basePoint with basePoint itself by an
            /// angle from 0 to 90 degrees, so the result lies on basePoint's side, scaled by
            /// radius. For basePoint (1,0,0) the perpendicular starts as (0,-1,0), and an angle of
            /// 90 degrees returns (radius,0,0).
            /// </summary>
            protected Vector3 RandomHemispherePoint(Vector3 basePoint, float radius)
            {
                basePoint.Normalize();

                Vector3 normal = Vector3.Cross(basePoint, Vector3.forward);
                normal = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), basePoint) * normal;

                float rotation = Random.Range(0.0f, Mathf.PI / 2.0f);

                return (normal * Mathf.Cos(rotation) + basePoint * Mathf.Sin(rotation)) * radius;
            }

            protected Vector3 RandomQuadrantspherePoint(Vector3 basePoint, Vector3 baseTanget, float radius)
            {
                basePoint.Normalize();

                // The part of baseTanget perpendicular to basePoint, which is the current heading
                // along the sphere's surface.
                Vector3 normal = Vector3.Cross(Vector3.Cross(basePoint, baseTanget), basePoint);

                // Swings basePoint by up to 90 degrees either way around that heading, sweeping it
                // sideways.
                Vector3 join = Quaternion.AngleAxis(Random.Range(-90.0f, 90.0f), normal) * basePoint;


                float rotation = Random.Range(0.0f, Mathf.PI / 2.0f);

                // The cosine weight on the heading is never negative, so new points lie ahead of
                // the current heading rather than behind it.
                return (normal * Mathf.Cos(rotation) + join * Mathf.Sin(rotation)) * radius;
            }

            protected Vector3 GetRandomSphereTangent(Vector3 inTangent, Vector3 normal, float range)
            {
                // Projects inTangent onto the plane perpendicular to normal, then turns it by a
                // random angle within plus or minus range around normal, which keeps it tangent to
                // the sphere.
                return Quaternion.AngleAxis(Random.Range(-range, range), normal) * Vector3.Cross(normal, Vector3.Cross(inTangent, normal));
            }
        }
    }
}
