/*
 * Moves a player avatar toward an input-derived target on an ellipse in its local XY plane,
 * measures its speed, and manages evolution visuals: model level, active trail group, trail tint
 * and a ratio on glow-fade materials. InitOnce gathers fade-shader materials and trail renderer
 * data from children, resets evolution, then calls Init. When input is on and the game is not
 * paused, Update turns and lerps the transform toward the target and fires the swoosh and
 * quick-animation hooks on fast moves. Level changes raise flags that DoEndEvolutionCallBack
 * reports and clears. Subclasses supply the input, model, sound and animation hooks. Cleanup
 * destroys the gathered materials and drops references.
 */
using UnityEngine;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary {
   /// <summary>
   /// The empty virtual members are what subclasses fill in: the input source, model switching,
   /// swoosh sound and quick animations.
   /// </summary>
   public class PlayerController : MonoBehaviourBase {

        /// <summary>
        /// None is 0 and Level1 is 1, so the callbacks' (int)level - 1 turns Level1 into 0 and None
        /// into -1.
        /// </summary>
        public enum ModelLevels
        {
            None,
            Level1,
            Level2,
            Level3,
            Level4,
            Level5,
            Level6,
        }
        /// <summary>
        /// Level0 takes value 1, so (int)level - 1 gives Level1 → 1, Level6 → 6 and None → -1.
        /// handleTrailEvolution has no case for Level0 or Level7, so those levels only switch every
        /// group off.
        /// </summary>
        public enum TrailLevels
        {
            None,
            Level0,
            Level1,
            Level2,
            Level3,
            Level4,
            Level5,
            Level6,
            Level7,
        }

		//animation
		public AnimationClip[] MobileNotTouchingAnimations;
        public AnimationClip[] MobileHitAnimations;
		public AnimationClip[] MobileCelebrateAnimations;
		public AnimationClip[] MobileTogetherCelebrate;

	    public AnimationClip[] Level1Animations;
	    public AnimationClip[] Level2Animations;
	    public AnimationClip[] Level3Animations;
	    public AnimationClip[] MobileQuickUpAnimations;
        public AnimationClip[] MobileQuickDownAnimations;
	    /// <summary>
	    /// Set to Level1Animations in InitOnce.
	    /// </summary>
	    protected AnimationClip[] NormalCycleAnimations;

		// evolution stuffs
		public ModelLevels CurrentModelLevels;
		
		/// <summary>
		/// Materials from child renderers, inactive ones included, whose shader is one of the two
		/// fade shaders. Renderer.material hands back a per-renderer instance, and Cleanup destroys
		/// these.
		/// </summary>
		private List<Material> colorChangeMaterials;
		
		public ModelLevels CurrentModelLevel;
		public ModelLevels PreviousModelLevel;

		public TrailLevels CurrentTrailLevel;
		public TrailLevels PreviousTrailLevel;
	    
		/// <summary>
		/// One group of objects per trail level. UpdateEvolutions or UpdateFishEvolutions fills
		/// them, and handleTrailEvolution turns on at most one group at a time.
		/// </summary>
		public GameObject[] trailLevel1;
	    public GameObject[] trailLevel2;
	    public GameObject[] trailLevel3;
	    public GameObject[] trailLevel4;
	    public GameObject[] trailLevel5;
	    public GameObject[] trailLevel6;
        
        public TextMesh MultiplierText;
        public UITweenScale MultiplierTextTweenRef;
        public float MultiplierTextPunchMax;
        private Vector3 _multiplierTextOriginalScale;

        public GeneralTimer MultiplierTimer;

        public AnimatedTexture MultiplierAnimation;

		protected Vector3 lerpTarget;
		/// <summary>
		/// Gates all movement in Update and the target rebuild.
		/// </summary>
		[SerializeField] protected	bool 	_inputOn;
		public bool DebugMode;
		protected bool _randomLocalMoveOn;
		[SerializeField] protected	Animation animationComponent;
		/// <summary>
		/// Distance in the XY plane from the current local position to the target, measured before
		/// this frame's lerp.
		/// </summary>
		protected float movementMag;
		/// <summary>
		/// Speed threshold in units per second. Above it, the swoosh and quick-animation hooks fire
		/// on every such frame.
		/// </summary>
		public float RapidMovementMax;
	    public GameObject generalModel;
	    /// <summary>
	    /// Holds speed at 0 for 0.5 s after Init, through _startSpeedCalculation.
	    /// </summary>
	    private GeneralTimer _initialSpeedWaitTimer;
        private bool _startSpeedCalculation;

        /// <summary>
        /// Squashes the movement ellipse vertically. With 0.9 and mag 10, a straight-right input
        /// lands at (10,0) and a straight-up input at (0,9).
        /// </summary>
        protected float ellipseRatio = 0.9f;
        [SerializeField]
        protected float movementRadius = 10f;
        /// <summary>
        /// Lerp factor per second. At 60 fps, 0.0167 * 25 ≈ 0.42 of the remaining gap closes each
        /// frame.
        /// </summary>
        protected float lerpSpeed = 25;
        [SerializeField]
        protected float offsetFromTarget = 3f;
        protected float randomMoveSpeed = 12;
        /// <summary>
        /// Upper multiplier for new random-curve nodes. With 3, a node sits between 1 and 3 times
        /// movementRadius from the origin.
        /// </summary>
        public float radiusRandomRange = 3f;
	    /// <summary>
	    /// Curve state that Move reads and updates by ref from frame to frame.
	    /// </summary>
	    protected BezierCurve3D randomMoveCurve;
	    private GeneralTimer randomMoveTimer;
	    protected BezierCurveNode3D prevNode;
	    protected BezierCurveNode3D nextNode;
	    protected float localDist;
        protected BezierCurvePoint3D pointData = new BezierCurvePoint3D();

        /// <summary>
        /// Roots whose TrailRenderers InitOnce records. ActivateAllTrails and DeactivateAllTrails
        /// toggle them.
        /// </summary>
        public GameObject[] localTrail;
        private bool _trailsActive;
        public float _rim;
        private Shader glowDiffuseBird;
        private Shader glowDiffuseFish;

        /// <summary>
        /// 14 units/s gives 0.5, and 28 or more gives 1.
        /// </summary>
        public float speedRatio {get {return Mathf.Clamp01(speed / 28f);} }
        /// <summary>
        /// Maps local y from -movementRadius..movementRadius onto 0..1. y = 0 gives 0.5, and
        /// anything at or beyond the radius clamps.
        /// </summary>
        public float heightRatio { get { return Mathf.Clamp01(transform.localPosition.y / movementRadius * .5f + .5f); } }

		public override void InitOnce()
		{
			if(!isInitOnceDone)
			{
			    NormalCycleAnimations = Level1Animations;
                randomMoveCurve = new BezierCurve3D();
                randomMoveTimer = new GeneralTimer();
				MeshRenderer[] meshRendererListInParent = gameObject.GetComponentsInChildren<MeshRenderer>(true);
				SkinnedMeshRenderer[] skinnedMeshRendererListInParent = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

				colorChangeMaterials = new List<Material>();
				
				foreach (var v in meshRendererListInParent)
				{
					// Only these two fade shaders take the colour ratios set by SetRedRatio and
					// SetGreenRatio.
					if (v.material.shader.name.Equals("TelmeLor/GlowDiffuseBirdFade") || v.material.shader.name.Equals("TelmeLor/GlowDiffuseFishFade"))
					{
						colorChangeMaterials.Add(v.material);
					}	
				}
				
				foreach (var v in skinnedMeshRendererListInParent)
				{
					if (v.material.shader.name.Equals("TelmeLor/GlowDiffuseBirdFade") || v.material.shader.name.Equals("TelmeLor/GlowDiffuseFishFade"))
					{
						colorChangeMaterials.Add(v.material);
					}	
				}


                // Only trails whose material has _TintColor are recorded. Others are never tinted,
                // cleared or reset by this class.
                allTrailsInfo = new List<TrailInfo>();
                foreach (var v in localTrail)
				{
					TrailRenderer [] trailChildren = v.GetComponentsInChildren<TrailRenderer>(true);
					foreach(var c in trailChildren)
					{
						TrailInfo _trailInfo =  new TrailInfo();
						_trailInfo.trailRenderer = c;
						_trailInfo.material = c.renderer.material;
						// Saved so ResetTrail can restore the trail length after ClearTrail sets
						// it to 0.
						_trailInfo.initialTime = c.time;
						
						if(_trailInfo.material.HasProperty("_TintColor"))
						{
							_trailInfo.tintColor = _trailInfo.material.GetColor("_TintColor");
							allTrailsInfo.Add(_trailInfo);
						}
						else
						{
						}
					}
					
				}
                MultiplierTimer = new GeneralTimer();
                // Needs MultiplierText assigned in the Inspector.
                _multiplierTextOriginalScale = MultiplierText.gameObject.transform.localScale;
				
				// Model level is set to Level1, but handleModelEvolution runs only if the current
				// level differs from Level1.
				ResetEvolution();


                // Must exist before Init, which starts it.
                _initialSpeedWaitTimer = new GeneralTimer();
                
				Init();

			}

			base.InitOnce();
		}

        /// <summary>
        /// Writes _RedRatio, while SetGreenRatio writes _Ratio, on every gathered fade material.
        /// </summary>
        public void SetRedRatio(float ratio)
        {
            for (int i = 0; i < colorChangeMaterials.Count; i++)
            {
                colorChangeMaterials[i].SetFloat("_RedRatio", ratio);
            }
        }
		
		public void SetGreenRatio(float ratio)
		{
			for (int i = 0; i < colorChangeMaterials.Count; i++)
			{
				colorChangeMaterials[i].SetFloat("_Ratio", ratio);
			}
		}
		public Color greenTrailColor;
		
		/// <summary>
		/// Keeps repeated green or normal calls from rewriting the colours. Normal restores each
		/// tint captured in InitOnce.
		/// </summary>
		private bool isTrailGreen;
		public void ChangeTrailsToGreen()
		{

			if(!isTrailGreen)
			{
				isTrailGreen = true;
				for(int i = 0; i < allTrailsInfo.Count; i++)
				{
					allTrailsInfo[i].material.SetColor("_TintColor", greenTrailColor);
				}
			}
		}
		
		public void ChangeTrailsToNormal()
		{
			if(isTrailGreen)
			{
				isTrailGreen = false;
				for(int i = 0; i < allTrailsInfo.Count; i++)
				{
					allTrailsInfo[i].material.SetColor("_TintColor", allTrailsInfo[i].tintColor);
				}
			}
		}


		/// <summary>
		/// Clears both flags afterwards, so DoEndEvolutionCallBack never reports the reset.
		/// </summary>
		public void ResetEvolution()
		{
			ChangeModelEvolution(ModelLevels.Level1);
			ChangeTrailEvolution(TrailLevels.None);
			_trailChanged = false;
			_modelChanged = false;
		}
		
		public void ChangeTrailEvolution(TrailLevels newLevel, System.Action<int, int> onTrailChange = null)
		{
			// Same level means nothing is deactivated, no callback runs and no change is flagged.
			if(CurrentTrailLevel == newLevel)
				return;
			
			PreviousTrailLevel = CurrentTrailLevel;
			
			CurrentTrailLevel = newLevel;

            // Runs after Current and Previous are updated, so the callback sees the new pair.
            handleTrailEvolution(newLevel, onTrailChange);
			_trailChanged = true;

			
		}


        /// <summary>
        /// Turns off every group, then turns on the one for newLevel and reports (Current - 1,
        /// Previous - 1). From None to Level2 the callback gets (2, -1).
        /// </summary>
        private void handleTrailEvolution(TrailLevels newLevel, System.Action<int, int> onTrailChange = null)
        {
            DeactivateAllTrailEvolutions();
            switch(newLevel)
            {
                case TrailLevels.Level1:
                    activateTrails(trailLevel1);
                    if(onTrailChange != null)
                    {
                        onTrailChange((((int)CurrentTrailLevel -1)),(((int)PreviousTrailLevel - 1)));
                    }
                    break;
                case TrailLevels.Level2:
                    activateTrails(trailLevel2);
                    if(onTrailChange != null)
                    {
						onTrailChange((((int)CurrentTrailLevel -1)),(((int)PreviousTrailLevel - 1)));
                    }
                    break;
                case TrailLevels.Level3:
                    activateTrails(trailLevel3);
                    if(onTrailChange != null)
                    {
						onTrailChange((((int)CurrentTrailLevel -1)),(((int)PreviousTrailLevel - 1)));
                    }
                break;
                case TrailLevels.Level4:
                    activateTrails(trailLevel4);
                    if(onTrailChange != null)
                    {
						onTrailChange((((int)CurrentTrailLevel -1)),(((int)PreviousTrailLevel - 1)));
                    }
                    break;
                case TrailLevels.Level5:
                    activateTrails(trailLevel5);
                    if(onTrailChange != null)
                    {
						onTrailChange((((int)CurrentTrailLevel -1)),(((int)PreviousTrailLevel - 1)));
                    }
                    break;
                case TrailLevels.Level6:
                    activateTrails(trailLevel6);
                    if(onTrailChange != null)
                    {
						onTrailChange((((int)CurrentTrailLevel -1)),(((int)PreviousTrailLevel - 1)));
                    }
                    break;
            }
        }
		
		public void ChangeModelEvolution(ModelLevels newLevel , System.Action<int, int> onModelChange = null)
		{
			// None skips the equality check, handleModelEvolution and the change flag. It still
			// shifts Current into Previous, even when already None.
			if (newLevel == ModelLevels.None)
			{
				PreviousModelLevel = CurrentModelLevel;
				CurrentModelLevel = newLevel;
				return;
			}
				
			if(CurrentModelLevel == newLevel)
				return;
			
			PreviousModelLevel = CurrentModelLevel;

			CurrentModelLevel = newLevel;
			
            handleModelEvolution(newLevel, onModelChange);
			_modelChanged = true;
		}

        /// <summary>
        /// Empty here. Subclasses override it to swap the model for newLevel.
        /// </summary>
        public virtual void handleModelEvolution(ModelLevels newLevel , System.Action<int, int> onModelChange = null)
        {
            
        }

        private bool _trailChanged;
        private bool _modelChanged;

        /// <summary>
        /// Reports at most one pending change per call, and a model change wins. Level1 → Level3
        /// reports (2, 0, -1, -1). When that report goes out, a pending trail change is dropped.
        /// With a null callback, only the model flag clears, so a trail change is reported on the
        /// next call.
        /// </summary>
        public void DoEndEvolutionCallBack(System.Action<int, int, int, int> onEvolutionChange)
        {

            if (_modelChanged)
            {

                if (onEvolutionChange != null)
                {
                    onEvolutionChange((((int)CurrentModelLevel - 1)), (((int)PreviousModelLevel - 1)), -1, -1);
                    if (_trailChanged)
                    {
                        _trailChanged = false;
                    }
                }
				
                _modelChanged = false;
                return;
            }
            else if(_trailChanged)
            {
                if (onEvolutionChange != null)
                {
                    onEvolutionChange(-1, -1, (((int)CurrentTrailLevel - 1)), (((int)PreviousTrailLevel - 1)));
                }
                _trailChanged = false;
                return;
            }
        }

	    /// <summary>
	    /// Only Level1, Level3 and Level5 map to clip sets. Every other level returns null.
	    /// </summary>
	    protected AnimationClip[] GetCurrentLevelAnimationClips()
	    {
            switch (CurrentModelLevel)
	        {
                case ModelLevels.Level1:
	                return Level1Animations;
                case ModelLevels.Level3:
	                return Level2Animations;
                case ModelLevels.Level5:
	                return Level3Animations;
	        }
	        return null;
	    }
		
		protected void activateTrails(GameObject[] newTrails)
		{
			for(int i = 0 ; i < newTrails.GetLength(0); i++)
			{
				newTrails[i].SetActive(true);
			}
		}
		
		protected void deactivateTrails(GameObject[] newTrails)
		{
			for(int i = 0 ; i < newTrails.GetLength(0); i++)
			{
				newTrails[i].SetActive(false);
			}
		}
		
		/// <summary>
		/// Inspector context-menu entry. It refills each group from generalModel through
		/// GetAllChildrenWithNameContaining with the "phase N" labels.
		/// </summary>
		[ContextMenu("Update Bird Evolutions")]
		public void UpdateEvolutions()
		{
			trailLevel1 = generalModel.GetAllChildrenWithNameContaining("phase 1");
			trailLevel2 = generalModel.GetAllChildrenWithNameContaining("phase 2");
			trailLevel3 = generalModel.GetAllChildrenWithNameContaining("phase 3");
			trailLevel4 = generalModel.GetAllChildrenWithNameContaining("phase 4");
			trailLevel5 = generalModel.GetAllChildrenWithNameContaining("phase 5");
			trailLevel6 = generalModel.GetAllChildrenWithNameContaining("phase 6");
		}
		
		/// <summary>
		/// Same as UpdateEvolutions, using the "fhase N" labels.
		/// </summary>
		[ContextMenu("Update Fish Evolutions")]
		public void UpdateFishEvolutions()
		{
			trailLevel1 = generalModel.GetAllChildrenWithNameContaining("fhase 1");
			trailLevel2 = generalModel.GetAllChildrenWithNameContaining("fhase 2");
			trailLevel3 = generalModel.GetAllChildrenWithNameContaining("fhase 3");
			trailLevel4 = generalModel.GetAllChildrenWithNameContaining("fhase 4");
			trailLevel5 = generalModel.GetAllChildrenWithNameContaining("fhase 5");
			trailLevel6 = generalModel.GetAllChildrenWithNameContaining("fhase 6");
		}
		
		public void ActivateAllTrailEvolutions()
		{
			activateTrails(trailLevel1);
			activateTrails(trailLevel2);
			activateTrails(trailLevel3);
			activateTrails(trailLevel4);
			activateTrails(trailLevel5);
			activateTrails(trailLevel6);
		}
		public void DeactivateAllTrailEvolutions()
		{
			deactivateTrails(trailLevel1);
			deactivateTrails(trailLevel2);
			deactivateTrails(trailLevel3);
			deactivateTrails(trailLevel4);
			deactivateTrails(trailLevel5);
			deactivateTrails(trailLevel6);
		}
		
		[ContextMenu ("Activate All Evolutions")]
		public void ActivateAllEvolutions()
		{
			ActivateAllTrailEvolutions();
		}
        public void PlayCircleEffect()
        {
			// Stopping first makes Play restart the animation from its start, even when it is
			// already running.
			MultiplierAnimation.Stop("FeedBackAnimation");
            MultiplierAnimation.Play("FeedBackAnimation");
        }
        public void StopCircleEffect()
        {
			MultiplierAnimation.Stop("FeedBackAnimation");
        }
        private void deactivateMultiplierAnimation()
        {
            MultiplierAnimation.gameObject.SetActive(false);
        }
        /// <summary>
        /// After the punch timer, shrinks x and z to 0 over 0.2 s while keeping y, then hides the
        /// text.
        /// </summary>
        private void onMultiplierTextPunchEnd(GeneralTimer obj)
        {
            MultiplierTextTweenRef.Tween(new Vector3(0, MultiplierText.gameObject.transform.localScale.y, 0), 0.2f, TweenType.QuadOut, onMultiplierTextTweenEnd);
        }
        private void onMultiplierTextTweenEnd(UITweenBase obj)
        {
            MultiplierText.gameObject.SetActive(false);
        }

		/// <summary>
		/// Local units moved per second in the last input frame. It stays 0 until the 0.5 s wait
		/// ends.
		/// </summary>
		private float speed;

		public void ActivateAllTrails()
		{
            _trailsActive = true;
			for(int i = 0; i < localTrail.GetLength(0); i++)
			{
			    localTrail[i].gameObject.SetActive(true);
            }
		}
		public void DeactivateAllTrails()
		{
            _trailsActive = false;
			for(int i = 0; i < localTrail.GetLength(0); i++)
			{
			    localTrail[i].gameObject.SetActive(false);
            }
		}

		public void TurnOffInput()
		{
			_inputOn = false;
		}

		public void TurnOnInput()
		{
			_inputOn = true;
		}

		/// <summary>
		/// The curve is rebuilt only on an off → on change, starting from the current lerpTarget.
		/// </summary>
		public void SetRandomLocalMove(bool isOn)
		{
			if(_randomLocalMoveOn != isOn)
			{
				if (isOn)
				{
					InitRandomMoveCurve();
				}
				_randomLocalMoveOn = isOn;
			}
		}

		/// <summary>
		/// Angle between the input target and up: under 60° is Up, under 120° is Middle, anything
		/// else is Down. A target of (1,0,0) is 90° and gives Middle.
		/// </summary>
		public virtual SectorPositionType GetPositionType()
		{
            float angle = Vector3.Angle(GetLerpTargetFromInput(), Vector3.up);
			if(angle < 60)
			{
				return SectorPositionType.Up;
			}
			else if(angle < 120)
			{
				return SectorPositionType.Middle;
			}
			return SectorPositionType.Down;
		}

		/// <summary>
		/// Requires InitOnce to have created _initialSpeedWaitTimer. Restarts the 0.5 s wait, so
		/// speed reads 0 again after each Init.
		/// </summary>
		public override void Init()
		{
			StopAllCoroutines();
			movementMag = 0f;
			_inputOn = true;
			_randomLocalMoveOn = false;
            speed = 0f;

            _initialSpeedWaitTimer.Start(.5f, onSpeedWaitEnd);
            _startSpeedCalculation = false;
			base.Init();
		}

        private void onSpeedWaitEnd(GeneralTimer obj)
        {
            _startSpeedCalculation = true;
        }

		public void InitTrails()
		{
			StopCircleEffect();
			ResetTrail();
		}

		/// <summary>
		/// Destroys the trail and fade material instances, resets evolution, input and timers, and
		/// nulls the clip arrays, trail groups and model references before the base cleanup.
		/// </summary>
		public override void Cleanup()
		{
			foreach(var t in allTrailsInfo)
			{
				DestroyImmediate(t.material);
			}
			ResetEvolution();
			
			_inputOn = true;
			_randomLocalMoveOn = false;
            randomMoveTimer.Reset();
            MultiplierTimer.Reset();
			Destroy(MultiplierAnimation);
			MultiplierAnimation = null;
			for(int i = 0; i < localTrail.GetLength(0); i++)
			{
			   localTrail[i] = null;
            }
            for (int i = 0; i < colorChangeMaterials.Count; i++)
            {
                DestroyImmediate(colorChangeMaterials[i]);
            }
            colorChangeMaterials.Clear();
            colorChangeMaterials.TrimExcess();
            trailLevel1 = null;
		    trailLevel2 = null;
		    trailLevel3 = null;
		    trailLevel4 = null;
		    trailLevel5 = null;
		    trailLevel6 = null;
			MobileCelebrateAnimations = null;
            MobileHitAnimations = null;
			MobileCelebrateAnimations = null;
            Level1Animations = null;
	        Level2Animations = null;
	        Level3Animations = null;
	        MobileQuickUpAnimations = null;
            MobileQuickDownAnimations = null;
		    NormalCycleAnimations = null;

			MobileNotTouchingAnimations = null;

		animationComponent = null;
		generalModel = null;
			_initialSpeedWaitTimer.Reset();
			_startSpeedCalculation = false;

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
		
		private Quaternion _tempLookRotation;
        private Vector3 _tempRotationVector;
		private Vector3 _tempOldLocalPosition;
		protected virtual void Update()
		{
			// Pausing freezes movement unless DebugMode is set.
			if (!DebugMode && SingletonMonoBase<MainController>.Instance.IsPaused())
			{
				return;
			}
			
			float dt = Time.deltaTime;

            if(_inputOn)
			{
				float mag = 0f;
				lerpTarget = GetLerpTargetFromInput();
				// Input magnitude scaled by the radius and kept in 5..radius. With radius 10, an
				// input of 0.3 gives 5 and 0.8 gives 8.
				mag = Mathf.Max(5f, movementRadius * GetInputMagnitude());
				mag = Mathf.Clamp(mag, 5, movementRadius);

                // n rescales the direction onto the ellipse with x semi-axis mag and y semi-axis
                // 0.9·mag. With mag 8, direction (1,0) gives n = 8 and (0,1) gives n = 7.2.
                float n = ellipseRatio * mag / Mathf.Sqrt((ellipseRatio * ellipseRatio) * (lerpTarget.x * lerpTarget.x) + (lerpTarget.y * lerpTarget.y));
				lerpTarget = lerpTarget * n;
			}

            if (_inputOn)
           {
			    _tempRotationVector.x = lerpTarget.x;
			    _tempRotationVector.y = lerpTarget.y;
                // Looks at a point offsetFromTarget ahead of the current z.
                _tempRotationVector.z = transform.localPosition.z + offsetFromTarget;
                _tempLookRotation = Quaternion.LookRotation(_tempRotationVector - transform.localPosition);
                // Keeps the current roll (z Euler angle) and takes only pitch and yaw from the
                // look rotation.
                Vector3 lookEuler = _tempLookRotation.eulerAngles;
				transform.localRotation = Quaternion.Euler(lookEuler.x, lookEuler.y, transform.localEulerAngles.z);

                _tempRotationVector.x = lerpTarget.x;
                _tempRotationVector.y = lerpTarget.y;
                // Keeps the current z, so the lerp moves only in the XY plane.
                _tempRotationVector.z = transform.localPosition.z;
                movementMag = (_tempRotationVector - transform.localPosition).magnitude;
                _tempOldLocalPosition = transform.localPosition;
                transform.localPosition = Vector3.Lerp(transform.localPosition, _tempRotationVector, dt * lerpSpeed);
                // Distance moved this frame divided by dt. For example, 0.2 units in 0.0167 s is
                // about 12 units/s.
                speed = _startSpeedCalculation? ((_tempOldLocalPosition - transform.localPosition).magnitude / dt):0;
				if(speed > RapidMovementMax)
				{
					PlaySwooshSound();
					// Moving down passes false to SwitchToQuickAnim. Moving up or level passes
					// true.
					if(_tempOldLocalPosition.y > transform.localPosition.y)
					{
						SwitchToQuickAnim(false);
					}
					else
					{
						SwitchToQuickAnim(true);
                   }
                }
            }
    }

        protected virtual void PlaySwooshSound()
        {

        }

        protected virtual void SwitchToQuickAnim(bool up)
        {

        }

		/// <summary>
		/// The base version returns zero and GetInputMagnitude returns 0, so subclasses supply the
		/// actual input.
		/// </summary>
		protected virtual Vector3 GetLerpTargetFromInput()
		{
			return Vector3.zero;
		}

		protected virtual float GetInputMagnitude()
		{
			return 0f;
		}

		public virtual void ResetPosition()
		{
		}

		/// <summary>
		/// Appends a node whenever fewer than three remain, keeping a segment ahead. Move then
		/// advances randomMoveSpeed * dt along the curve and writes the point into pointData.
		/// </summary>
		protected virtual Vector3 GetLerpTargetFromRandomLocalMove(Vector3 pos)
		{
			if (randomMoveCurve.nodes.Count < 3)
			{
				AppendRandomMoveCurve(randomMoveCurve.tail.position, randomMoveCurve.tail.outTangent, 45f);
			}
			float dist = randomMoveSpeed * Time.deltaTime;
			randomMoveCurve.Move(dist, pos, ref pointData, ref prevNode, ref nextNode, ref localDist);
			randomMoveCurve.DebugDraw();
			return pointData.position;
		}

		protected virtual Vector3 GetMixLerpTarget(Vector3 pos)
		{
			float mag = GetInputMagnitude();
			float maxInputMag = .8f;
			float minInputMag = .2f;
			// Maps input magnitude 0.2..0.8 onto 0..1. For example, 0.5 gives 0.5.
			float ratio = (Mathf.Clamp(mag, minInputMag, maxInputMag) - minInputMag) / (maxInputMag - minInputMag);
			if(ratio >= 1)
			{
                // Full input restarts a 3 s timer on every frame it is held.
                randomMoveTimer.Start(3f);
            }

			else if (randomMoveTimer.IsStarted)
			{
				// While that timer runs, the weight becomes 1 - Rate instead of the input-based
				// ratio.
				ratio = 1 - randomMoveTimer.Rate;
			}
			
			// Mixes the random-path point with the input target by ratio, then eases the previous
			// lerpTarget toward it by 5 * dt. Each call also advances the random curve.
			return Vector3.Lerp(lerpTarget, Vector3.Lerp(GetLerpTargetFromRandomLocalMove(pos), GetLerpTargetFromInput(), ratio), 5f * Time.deltaTime);
		}

		protected void ResetTransform()
		{
			transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
		}

		public void SetRadius(float radius)
		{
			movementRadius = radius;
		}

		/// <summary>
		/// Without includeInactive, only TrailRenderers on active objects are found. They are
		/// appended without clearing rendererList.
		/// </summary>
		public void GetTrailRenderers(ref List<TrailRenderer> rendererList, GameObject obj)
		{
			TrailRenderer [] trailChildren = obj.GetComponentsInChildren<TrailRenderer>();
			for(int i = 0 ; i < trailChildren.GetLength(0); i++)
			{
				rendererList.Add(trailChildren[i]);
			}
		}

        private List<TrailInfo> allTrailsInfo;
		/// <summary>
		/// A time of 0 collapses every recorded trail. ResetTrail restores each saved length.
		/// </summary>
		public void ClearTrail()
		{
			for(int i = 0 ; i < allTrailsInfo.Count; i++)
			{
				allTrailsInfo[i].trailRenderer.time = 0f;
			}
		}
        public void ResetTrail()
        {
            for (int i = 0; i < allTrailsInfo.Count; i++)
            {
                allTrailsInfo[i].trailRenderer.time = allTrailsInfo[i].initialTime;
            }
        }

        /// <summary>
        /// Starts the curve at lerpTarget, or at (1,0,0) when the target is zero so it has a
        /// direction. A second node is placed at movementRadius toward that side. pointData is
        /// evaluated at the start of the first segment, and localDist is reset.
        /// </summary>
        protected void InitRandomMoveCurve()
        {
            randomMoveCurve.nodes.Clear();
            if (lerpTarget == Vector3.zero)
            {
                lerpTarget = new Vector3(1,0,0);
            }
            Vector3 nextPos = RandomHemispherePoint(lerpTarget, movementRadius);
            
            BezierCurveNode3D node = new BezierCurveNode3D();
            node.position = lerpTarget;
            node.outTangent = (nextPos - lerpTarget).normalized;
            node.inTangent = -node.outTangent;
            node.arcStep = 0.1f;
            node.up = lerpTarget;
            node.isAutoDestruct = true;
            randomMoveCurve.AppendNode(node);
            
            var newNode = new BezierCurveNode3D();
            newNode.position = nextPos;
            newNode.outTangent = GetRandomSphereTangent(node.outTangent, nextPos.normalized, 45f);
            newNode.inTangent = -newNode.outTangent;
            newNode.arcStep = 0.1f;
            newNode.up = nextPos;
            newNode.isAutoDestruct = true;
            randomMoveCurve.AppendNode(newNode);

            prevNode = randomMoveCurve.head;
            newNode = randomMoveCurve.GetNextNode(0);
            localDist = 0f;
            randomMoveCurve.RefGetPoint(pointData, prevNode, newNode, 0f);
        }

        /// <summary>
        /// New node placed ahead along lastOutTangent, with its tangent turned up to
        /// tangentAngleRange degrees either way.
        /// </summary>
        protected void AppendRandomMoveCurve(Vector3 lastPos, Vector3 lastOutTangent, float tangentAngleRange)
        {
            var newNode = new BezierCurveNode3D();
            newNode.position = RandomQuadrantspherePoint(lastPos, lastOutTangent, movementRadius * Random.Range(1f, radiusRandomRange));
            newNode.outTangent = GetRandomSphereTangent(lastOutTangent, newNode.position.normalized, tangentAngleRange);
            newNode.inTangent = -newNode.outTangent;
            newNode.arcStep = 0.1f;
            newNode.up = newNode.position;
            newNode.isAutoDestruct = true;
            randomMoveCurve.AppendNode(newNode);
        }

        protected Vector3 RandomHemispherePoint(Vector3 basePoint, float radius)
        {
            // The tangent is perpendicular to basePoint and to forward, then spun randomly about
            // basePoint. The 0..90° blend runs from that tangent toward basePoint, so the result
            // never points away from basePoint.
            basePoint = basePoint.normalized;
            Vector3 tangent = Vector3.Cross(basePoint, Vector3.forward);
            tangent = Quaternion.AngleAxis(Random.Range(0f, 360f), basePoint) * tangent;
            float randomRadian = Random.Range(0, 90 * Mathf.Deg2Rad);
            return (tangent * Mathf.Cos(randomRadian) + basePoint * Mathf.Sin(randomRadian)) * radius;
        }

        protected Vector3 RandomQuadrantspherePoint(Vector3 basePoint, Vector3 baseTanget, float radius)
        {
            basePoint = basePoint.normalized;
            // For a unit basePoint, this is the part of baseTanget perpendicular to basePoint, so
            // the new point leans in the direction of travel.
            Vector3 tangent = Vector3.Cross(Vector3.Cross(basePoint, baseTanget), basePoint);
            Vector3 normal = Quaternion.AngleAxis(Random.Range(-90f, 90f), tangent) * basePoint;
            float randomRadian = Random.Range(0, 90 * Mathf.Deg2Rad);
            return (tangent * Mathf.Cos(randomRadian) + normal * Mathf.Sin(randomRadian)) * radius;
        }

        protected Vector3 GetRandomSphereTangent(Vector3 inTangent, Vector3 normal, float range)
        {
            // Projects inTangent onto the plane perpendicular to normal, then rotates it by a
            // random angle in ±range about normal. With 45, the turn is at most 45° either way.
            return Quaternion.AngleAxis(Random.Range(-range, range), normal) * Vector3.Cross(normal, Vector3.Cross(inTangent, normal));
        }
    }
}
