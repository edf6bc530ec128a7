/*
 * Animates a row of dots and an end circle as a progress bar. InitOnce replaces each placeholder
 * child of dotsGroup with a prefab dot and sorts the dots by local x. A threshold of Lerp(minX,
 * maxX, lightRatio) decides which dots are lit, and GainCollectible and LoseCollectible move it
 * while lightTimer switches one dot per tick. Move slides the bar root toward centerPoint,
 * shortens the dots along x and brightens dots from the tail end, while ResetMove puts the bar
 * back. The four-argument Init must run before Init(), Move, ResetMove or Cleanup, because it sets
 * the head and tail that they read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class CollectibleBar : MonoBehaviourBase
	{
		public Transform dotsGroup;
		public GameObject dotPrefab;
	    public CollectibleCircle circle;
	    
	    /// <summary>
	    /// Holds the dots in ascending baseLocalX order, so the last entry becomes tailPoint.
	    /// </summary>
	    [HideInInspector] public List<CollectibleDot> dots;
	    
	    /// <summary>
	    /// These bounds are read again from the first and last dots before each threshold test,
	    /// because Move tweens the dot positions and old bounds would put the threshold in the
	    /// wrong place.
	    /// </summary>
	    private float minX;
	    private float maxX;
		
		/// <summary>
		/// Sets the range for the random delay between chain steps in GainCollectible,
		/// LoseCollectible, RefreshBright and StartSetGreen, with a new value picked at each step.
		/// </summary>
		private float lightMinIntervalTime = 0.001f;
		private float lightMaxIntervalTime = 0.002f;
		
		private Transform headPoint;
		private Transform tailPoint;
		private Transform centerPoint;
		
		private Vector3 tailPointPos;
		private Vector3 headPointPos;
		
		public Vector3 TailPointPos
		{
			get { return tailPointPos; }
		}
		
		private float baseXLength;

		private float lightRatio = 0f;
		private float moveRatio = 0f;
		private bool isBlinking = false;
		/// <summary>
		/// Holds the index of the dot most recently lit by the current light chain; -1 makes the
		/// chain start at dot 0.
		/// </summary>
		private int currentLightIndex = -1;
		/// <summary>
		/// Holds the highest index of a lit dot, or -1 when none is lit; both the dimming chain and
		/// GetEndLightPos read it.
		/// </summary>
		private int endLightIndex = -1;
		/// <summary>
		/// Marks the next dot for the brighten chain, which walks down from the tail;
		/// endBrightIndex keeps the lowest index brightened so far.
		/// </summary>
		private int currentBrightIndex = 0;
		private int endBrightIndex = 0;
		private int greenIndex = 0;

		/// <summary>
		/// One timer is shared by the light, bright and green chains, and each step restarts it
		/// with a callback for the next step.
		/// </summary>
		private GeneralTimer lightTimer;

		private bool isReverse;
		
		public override void InitOnce()
		{
			if (!isInitOnceDone)
			{
				circle.InitOnce();
				
				// The children are collected first because new dots are parented to dotsGroup
				// inside the loop, and iterating the transform directly would also reach those
				// clones.
				List<Transform> dotTransforms = new List<Transform>();
				foreach (Transform dotTran in dotsGroup)
				{
					dotTransforms.Add(dotTran);
				}
				dots = new List<CollectibleDot>();
				foreach (Transform tmpTrans in dotTransforms)
				{
					GameObject dispDot = MonoBehaviour.Instantiate(dotPrefab) as GameObject;
					Transform dispTrans = dispDot.transform;
					dispTrans.parent = dotsGroup;
					dispTrans.localPosition = tmpTrans.localPosition;
					dispTrans.localRotation = tmpTrans.localRotation;
					dispTrans.localScale = tmpTrans.localScale;

					CollectibleDot dotCollectible = dispDot.GetComponent<CollectibleDot>();
					dotCollectible.InitOnce();
					// baseLocalX keeps the unscaled x, which Move scales and Cleanup restores.
					dotCollectible.baseLocalX = dispTrans.localPosition.x;
					dots.Add(dotCollectible);
					tmpTrans.gameObject.SetActive(false);
				}

				dots.Sort(
					(CollectibleDot x, CollectibleDot y) => { return x.baseLocalX.CompareTo(y.baseLocalX); }
				);
				
				minX = dots[0].transform.localPosition.x;
				maxX = dots[dots.Count - 1].transform.localPosition.x;
				
				lightTimer = new GeneralTimer();
				
				Init();
			}
			
			base.InitOnce();
		}
		
		public override void Init()
		{
			lightRatio = 0f;
			moveRatio = 0f;
			currentLightIndex = -1;
			endLightIndex = -1;
			currentBrightIndex = dots.Count - 1;
			endBrightIndex = dots.Count - 1;
			isBlinking = false;
			
			// headPoint and tailPoint are assigned only by the four-argument Init, so the call
			// from InitOnce caches nothing yet.
			if (tailPoint != null)
			{
				tailPointPos = tailPoint.position;
			}
			if (headPoint != null)
			{
				headPointPos = headPoint.position;
			}

			base.Init();
		}

		public void Init(Color dotColor, Color greenColor, Transform centerPoint, bool isReverse)
		{
			foreach (var dot in dots)
			{
				dot.Init(dotColor, greenColor);
			}
			circle.Init(dotColor, greenColor);
			
			headPoint = transform;
			tailPoint = dots[dots.Count - 1].transform;
			// Gives the rest length of the bar in the horizontal plane; Move divides by it, so the
			// root and the last dot must differ in x or z.
			baseXLength = GetXZDistance(headPoint.position, tailPoint.position);

			this.centerPoint = centerPoint;
			this.isReverse = isReverse;
		}
		
		public override void Cleanup()
		{
			if (gameObject != null)
			{
				transform.position = headPointPos;

				// Points the bar's forward along the horizontal perpendicular of the root-to-tail
				// direction, negated when isReverse; Move and ResetMove use the same formula.
				transform.rotation = Quaternion.LookRotation((isReverse ? -1 : 1) * Vector3.Cross(tailPointPos - transform.position, Vector3.up), Vector3.up);
			}
			lightTimer.Reset();
			foreach (var dot in dots)
			{
				Vector3 tmp = dot.transform.localPosition;
				tmp.x = dot.baseLocalX;
				if (dot.gameObject != null)
				{
					dot.transform.localPosition = tmp;
				}
				dot.Cleanup();
			}
			circle.Cleanup();
			base.Cleanup();
		}

		public void Reset()
		{
			lightTimer.Reset();
			foreach (var dot in dots)
			{
				dot.Reset();
			}
			circle.Reset();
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
			// The circle blinks only while the bar is fully lit and unmoved, and leaving that
			// state ends the blink with one white flash; isBlinking stops either change from
			// repeating every frame.
			if (lightRatio == 1 && moveRatio == 0)
			{
				if (!isBlinking)
				{
					circle.StartBlink(0.3f);
					isBlinking = true;
				}
			}
			else
			{
				if (isBlinking)
				{
					circle.PunchAndFlashWhite(0.3f);
					isBlinking = false;
				}
			}
		}
		
		/// <summary>
		/// Lights or dims one dot per call, then schedules itself again through lightTimer. With
		/// five dots at x 0 to 4 and lightRatio 0.5 (threshold 2), increasing lights dots 0, 1 and
		/// 2; dot 3 fails the test, its index step is undone and the chain stops.
		/// </summary>
		public void RefreshLight(bool isIncrease, float minIntTime, float maxIntTime)
		{
			minX = dots[0].transform.localPosition.x;
			maxX = dots[dots.Count - 1].transform.localPosition.x;
			float intervalTime = UnityEngine.Random.Range(minIntTime, maxIntTime);
			if (isIncrease)
			{
				// Lighting never passes endBrightIndex, so dots already brightened are not lit
				// again.
				if (currentLightIndex < Mathf.Min(dots.Count - 1, endBrightIndex))
				{
					currentLightIndex++;
					endLightIndex = Mathf.Max(endLightIndex, currentLightIndex);
					if (dots[currentLightIndex].transform.localPosition.x <= Mathf.Lerp(minX, maxX, lightRatio))
					{
						dots[currentLightIndex].LightOn(0.6f);
						lightTimer.Start(intervalTime, (obj) => {
							RefreshLight(isIncrease, minIntTime, maxIntTime);
						});
					}
					else
					{
						currentLightIndex--;
						endLightIndex--;
					}
				}
			}
			else
			{
				// Dimming walks down from endLightIndex and stops at the first dot under the
				// threshold, or when no lit dot is left.
				if (endLightIndex >= 0)
				{
					if (dots[endLightIndex].transform.localPosition.x >= Mathf.Lerp(minX, maxX, lightRatio))
					{
						dots[endLightIndex].LightOff(0.4f);
						endLightIndex--;
						lightTimer.Start(intervalTime, (obj) => {
							RefreshLight(isIncrease, minIntTime, maxIntTime);
						});
					}
				}
			}
		}

		public void ResetLight(float ratio)
		{
			lightRatio = Mathf.Clamp01(ratio);
			minX = dots[0].transform.localPosition.x;
			maxX = dots[dots.Count - 1].transform.localPosition.x;
			foreach (var dot in dots)
			{
				if (dot.transform.localPosition.x <= Mathf.Lerp(minX, maxX, lightRatio))
				{
					dot.LightOn(0.4f);
				}
				else
				{
					dot.LightOff(0.4f);
				}
			}
		}
		
		/// <summary>
		/// The threshold Lerp(maxX, minX, moveRatio) sweeps from the tail toward the head as
		/// moveRatio grows. With x from 0 to 4 and moveRatio 0.25, dots at x 3 and above are
		/// brightened, and each one also lowers endLightIndex and endBrightIndex.
		/// </summary>
		public void RefreshBright()
		{
			minX = dots[0].transform.localPosition.x;
			maxX = dots[dots.Count - 1].transform.localPosition.x;
			float intervalTime = UnityEngine.Random.Range(lightMinIntervalTime, lightMaxIntervalTime);
			if (currentBrightIndex >= 0)
			{
				if (dots[currentBrightIndex].transform.localPosition.x >= Mathf.Lerp(maxX, minX, moveRatio))
				{
					dots[currentBrightIndex].Bright(0.6f);
					currentBrightIndex--;
					endLightIndex--;
					endBrightIndex = Mathf.Min(endBrightIndex, currentBrightIndex);
					lightTimer.Start(intervalTime, (obj) => {
						RefreshBright();
					});
				}
			}
		}
		
		/// <summary>
		/// Turns the dots green from index 0 upward, one per timer step, and the circle with them.
		/// </summary>
		public void StartSetGreen()
		{
			greenIndex = -1;
			SetGreen(lightMinIntervalTime, lightMaxIntervalTime);
			circle.SetGreen(0.8f);
		}

		public void SetGreen(float minIntTime, float maxIntTime)
		{
			float intervalTime = UnityEngine.Random.Range(minIntTime, maxIntTime);
			if (greenIndex < dots.Count - 1)
			{
				greenIndex++;
				dots[greenIndex].Green(0.6f);
				lightTimer.Start(intervalTime, (obj) => {
					SetGreen(minIntTime, maxIntTime);
				});
			}
		}
		
		/// <summary>
		/// World positions are saved before the root moves and restored after it, so each dot
		/// starts its tween to the scaled x from where it appeared. For example, with a baseXLength
		/// of 10 and a current length of 6, a dot with baseLocalX 5 goes to local x 3.
		/// </summary>
		public void Move(float ratio)
		{
			moveRatio = Mathf.Clamp01(ratio);
			
			Vector3 circlePos = circle.transform.position;
			foreach (var dot in dots)
			{
				dot.tmpPos = dot.transform.position;
			}
			
			transform.position = Vector3.Lerp(headPointPos, centerPoint.position, moveRatio);
			transform.rotation = Quaternion.LookRotation((isReverse ? -1 : 1) * Vector3.Cross(tailPointPos - transform.position, Vector3.up), Vector3.up);
			
			float curXLength = GetXZDistance(transform.position, tailPointPos);
			
			foreach (var dot in dots)
			{
				dot.transform.position = dot.tmpPos;
				
				Vector3 localPos = dot.transform.localPosition;
				localPos.x = dot.baseLocalX * curXLength / baseXLength;
				
				dot.TweenLocalPos(localPos, 0.3f);
			}
			circle.transform.position = circlePos;
			circle.TweenLocalPos(0.3f);
			
			circle.PunchAndFlashWhite(0.8f);
			// Restarts the bright chain at the lowest index already brightened.
			currentBrightIndex = endBrightIndex;
			RefreshBright();
		}
		
		/// <summary>
		/// ResetLight replaces the 1 - moveRatio value with the clamped ratio argument, and
		/// endLightIndex is then rebuilt as the highest dot under that threshold, or -1.
		/// </summary>
		public void ResetMove(float ratio)
		{
			lightRatio = 1f - moveRatio;
			moveRatio = 0f;
			currentLightIndex = -1;
			endLightIndex = dots.Count - 1;
			currentBrightIndex = dots.Count - 1;
			endBrightIndex = dots.Count - 1;
			
			Vector3 circlePos = circle.transform.position;
			foreach (var dot in dots)
			{
				dot.tmpPos = dot.transform.position;
			}
			
			transform.position = Vector3.Lerp(headPointPos, centerPoint.position, moveRatio);
			transform.rotation = Quaternion.LookRotation((isReverse ? -1 : 1) * Vector3.Cross(tailPointPos - transform.position, Vector3.up), Vector3.up);
			
			float curXLength = GetXZDistance(transform.position, tailPointPos);
			
			foreach (var dot in dots)
			{
				dot.transform.position = dot.tmpPos;
				
				Vector3 localPos = dot.transform.localPosition;
				localPos.x = dot.baseLocalX * curXLength / baseXLength;
				
				dot.TweenLocalPos(localPos, 0.3f);
			}
			circle.transform.position = circlePos;
			circle.TweenLocalPos(0.3f);
			
			ResetLight(ratio);
			endLightIndex = -1;
			for (int i = 0; i < dots.Count; i++)
			{
				if (dots[i].transform.localPosition.x <= Mathf.Lerp(minX, maxX, lightRatio))
				{
					endLightIndex = i;
				}
			}
		}

		/// <summary>
		/// Only an equal or higher ratio restarts the light chain from dot 0; a lower ratio just
		/// stores lightRatio.
		/// </summary>
		public void GainCollectible(float ratio)
		{
			float presetLightRatio = lightRatio;
			lightRatio = Mathf.Clamp01(ratio);
			currentLightIndex = -1;
			if (lightRatio >= presetLightRatio)
			{
				RefreshLight(true, lightMinIntervalTime, lightMaxIntervalTime);

				if (!isBlinking)
				{
					circle.PunchAndFlashWhite(0.8f);
				}
			}
		}

		/// <summary>
		/// An equal ratio still gives the grey flash but starts no dimming, while a higher ratio
		/// only stores lightRatio.
		/// </summary>
		public void LoseCollectible(float ratio)
		{
			float presetLightRatio = lightRatio;
			lightRatio = Mathf.Clamp01(ratio);
			currentLightIndex = -1;
			if (lightRatio <= presetLightRatio)
			{
				if (lightRatio < presetLightRatio)
				{
					RefreshLight(false, lightMinIntervalTime, lightMaxIntervalTime);
				}

				if (!isBlinking)
				{
					circle.PunchAndFlashGrey(0.8f);
				}
			}
		}
		
		private float GetXZDistance(Vector3 v1, Vector3 v2)
		{
			v1.y = 0f;
			v2.y = 0f;
			return Vector3.Distance(v1, v2);
		}

		/// <summary>
		/// Returns the world position of the highest lit dot, or Vector3.zero when none is lit.
		/// </summary>
		public Vector3 GetEndLightPos()
		{
			if (endLightIndex >= 0)
			{
				return dots[endLightIndex].transform.position;
			}
			return Vector3.zero;
		}
	}
}
