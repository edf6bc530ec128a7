/*
 * Moves a trail-rendered object at a fixed speed along a randomized Bezier path from a start
 * point, through a jittered middle point, to an end point. The path points are laid out as start,
 * midPointNum random points, middle, midPointNum random points, end. Move builds the curve and
 * starts the motion, and Update advances along it each frame. When the curve is used up, Update
 * waits for the trail's lifetime, then cleans up and despawns through RecycleManager; hasDespawned
 * stops this and ForceDespawn from despawning twice. A second timer lerps the trail's tint from
 * startColor to endColor over lerpTime.
 */
using TelmeLor.Framework;
using UnityEngine;

namespace TelmeLor.Complementary {
	public class CollectibleTrail: MonoBehaviourBase {
		BezierCurve3D curve;
		BezierCurveNode3D prevNode;
		BezierCurveNode3D nextNode;
		BezierCurvePoint3D pointData;
		float localDist;
		float speed;

		TrailRenderer trailRend;
		GeneralTimer timer;
		float duration;

		bool isMoving = false;
		public bool isMoveEnd = false;
		public bool hasDespawned = false;

		int midPointNum = 2;
		Vector3[] points;
		int pointCount;

		Color startColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		Color endColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		float lerpTime = 1f;
		GeneralTimer colorTimer;

		public override void InitOnce() {
			if(!isInitOnceDone) {
				curve = new BezierCurve3D();

				// With the default of 2 this gives 7 points: start, 2 random, middle, 2 random,
				// end.
				int count = 2 * midPointNum + 3;
				// The array only grows. A smaller count reuses the existing array, and pointCount
				// limits how much of it is used.
				if(points == null || count > pointCount) {
					pointCount = count;
					points = new Vector3[pointCount];
				} else {
					pointCount = count;
				}
				
				// The curve gets exactly one node per path point, and Move fills them in.
				curve.nodes.Clear();
				for(int i = 0; i < pointCount; i++) {
					curve.nodes.Add(new BezierCurveNode3D());
				}
				
				timer = new GeneralTimer();
				colorTimer = new GeneralTimer();
				pointData = new BezierCurvePoint3D();

				trailRend = GetComponent<TrailRenderer>();
			}

			base.InitOnce();
		}

		/// <summary>
		/// Needs InitOnce to have created the curve. It rebuilds the points and nodes only when the
		/// count actually changes.
		/// </summary>
		public void SetMidpointNum(int num) {
			if(num != midPointNum) {
				midPointNum = num;

				int count = 2 * midPointNum + 3;
				if(points == null || count > pointCount) {
					pointCount = count;
					points = new Vector3[pointCount];
				} else {
					pointCount = count;
				}

				curve.nodes.Clear();
				for(int i = 0; i < pointCount; i++) {
					curve.nodes.Add(new BezierCurveNode3D());
				}
			}
		}

		public override void Init() {
			isMoving = false;
			isMoveEnd = false;
			hasDespawned = false;
			base.Init();
		}

		public override void Cleanup() {
			timer.Reset();
			colorTimer.Reset();
			isMoving = false;
			isMoveEnd = false;
			// Zeroing the lifetime and disabling the renderer means a recycled instance shows no
			// old trail.
			trailRend.time = 0f;
			trailRend.enabled = false;
			base.Cleanup();
		}

		protected override void Awake() {
			base.Awake();
		}

		// Use this for initialization
		protected override void Start() {
			base.Start();
		}
		
		// Update is called once per frame
		protected virtual void Update() {
			if(isMoving) {
				// The distance covered this frame: a speed of 5 with a frame time of 0.02 s moves
				// 0.1 along the curve.
				float gap = speed * Time.deltaTime;
				bool success = curve.Move(gap, this.transform.position, ref pointData, ref prevNode, ref nextNode, ref localDist);
				if(!success) {
					isMoving = false;
					isMoveEnd = true;
					// Waits for the trail's own lifetime before despawning, so the trail can
					// shrink away.
					timer.Start(trailRend.time, delegate(GeneralTimer obj) {
						Cleanup();
						hasDespawned = true;
						RecycleManager.Despawn(gameObject);
					});
				} else {
					this.transform.position = pointData.position;
				}
				
				curve.DebugDraw();
			}
		}

		public void ForceDespawn() {
			// Update's timer sets the same flag, so whichever path runs first wins.
			if(!hasDespawned) {
				Cleanup();
				hasDespawned = true;
				RecycleManager.Despawn(gameObject);
			}
		}

		public void Move(Vector3 start, Vector3 end, Vector3 middle, float range, float speed, float middleFactor, float minTime, float maxTime) {
			this.transform.position = start;
			this.speed = speed;

			// The middle point is moved randomly in x and y by up to range, scaled by
			// middleFactor; z is kept.
			middle = middle + (new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0)) * middleFactor;

			SystemUtil.Copy(ref start, ref points[0]);
			AddRandomPointToList(ref start, ref middle, range, 1);
			// The middle sits at index midPointNum + 1, and the end at 2 * midPointNum + 2, which
			// is pointCount - 1.
			SystemUtil.Copy(ref middle, ref points[midPointNum + 1]);
			AddRandomPointToList(ref middle, ref end, range, midPointNum + 2);
			SystemUtil.Copy(ref end, ref points[2 * midPointNum + 2]);
			
			for(int i = 0; i < pointCount; i++) {
				curve.nodes[i].arcStep = 0.1f;
				curve.nodes[i].position = points[i];
				Vector3 tangent = Vector3.zero;
				// The end points use a one-sided difference and the inner points a central one.
				// Every tangent is normalized, and the in tangent mirrors the out tangent.
				if(i == 0) {
					tangent = (points[i + 1] - points[i]).normalized;
				} else if(i == pointCount - 1) {
					tangent = (points[i] - points[i - 1]).normalized;
				} else {
					tangent = (points[i + 1] - points[i - 1]).normalized;
				}
				curve.nodes[i].outTangent = tangent;
				curve.nodes[i].inTangent = -tangent;
				curve.nodes[i].up = Vector3.forward;
			}
			
			curve.Recalculate(true);

			// Motion restarts from the curve's head, with no distance covered yet.
			prevNode = curve.head;
			nextNode = curve.GetNextNode(0);
			localDist = 0f;
			curve.RefGetPoint(pointData, prevNode, nextNode, 0f);
			trailRend.enabled = true;
			trailRend.time = Random.Range(minTime, maxTime);
			// The width is random between 0.04 and 0.08 and is the same at both ends.
			trailRend.startWidth = Random.Range(0.04f, 0.08f);
			trailRend.endWidth = trailRend.startWidth;
			colorTimer.Start(lerpTime, delegate(GeneralTimer timer0) { // end
				trailRend.material.color = endColor;
			}, delegate(GeneralTimer timer1) { // update
				// Each update sets the tint color from the timer's progress rate. The end callback
				// above sets material.color instead.
				trailRend.material.SetColor("_TintColor", Color.Lerp(startColor, endColor, timer1.Rate));
			});
			isMoving = true;
		}

		public void SetColorParam(Color startColor, Color endColor, float lerpTime) {
			this.startColor = startColor;
			this.endColor = endColor;
			this.lerpTime = lerpTime;
		}

		/// <summary>
		/// Fills midPointNum entries from baseIndex. Each point steps from the previous one toward
		/// end by one to two times the remaining distance divided by the remaining segments, then
		/// moves sideways at random.
		/// </summary>
		void AddRandomPointToList(ref Vector3 start, ref Vector3 end, float range, int baseIndex) {
			Vector3 dir = (end - start).normalized;
			float totalDist = Vector3.Distance(end, start);
			// For example, with a distance of 8 and midPointNum 2 the average is 2, so the first
			// step lands 2 to 4 units along dir.
			float averageDist = totalDist / (midPointNum + 2);
			Vector3 stepPoint = start + dir * Random.Range(averageDist, averageDist * 2f);
			for(int index = 0; index < midPointNum; index++) {// exclusive from last(end) point
				if(index > 0) {
					dir = (end - points[index - 1 + baseIndex]).normalized;
					totalDist = Vector3.Distance(end, points[index - 1 + baseIndex]);
					// The divisor shrinks as points are placed, so later steps share out what is
					// left of the distance.
					averageDist = totalDist / (midPointNum - index + 2);
					stepPoint = points[index - 1 + baseIndex] + dir * Random.Range(averageDist, averageDist * 2f);
				}
				// The cross product with forward is perpendicular to dir, and it is then spun
				// around dir by a random angle.
				Vector3 normalVec = Quaternion.AngleAxis(Random.Range(0f, 360f), dir) * Vector3.Cross(dir, Vector3.forward);
				Vector3 newPoint = stepPoint + normalVec * Random.Range(0f, range);
				// Flattened to the start point's depth.
				newPoint.z = start.z;
				points[index + baseIndex] = newPoint;
			}
		}

		protected override void OnDestroy() {
			DestroyImmediate(trailRend.material);
			base.OnDestroy();
		}
	}
}
