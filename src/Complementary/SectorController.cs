/*
 * Drives one sector of a disk obstacle. It holds its own SectorData, rotates and scales it when
 * asked, and pushes texture, angle and tint values into its first material. A
 * SectorGroupController supplies speeds and angle limits, and Cleanup removes the sector from that
 * group. Sectors are pooled, so InitOnce runs once per instance, while Init and SetSectorData run
 * on every reuse and Recycle undoes that setup. The rotation is stored in degrees, wrapped into
 * -180 to 180, and applied as a Z-axis quaternion.
 */
using System;
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class SectorController : MonoBehaviourBase
    {
        #region Variables
        public SectorType Type
        {
            get
            {
                return sectorData.type;
            }
        }
        public int GroupIndex
        {
            get
            {
                // The data numbers groups and layers from 1, so groupNum 1 becomes index 0.
                return sectorData.groupNum - 1;
            }
        }
        public int LayerIndex
        {
            get
            {
                return sectorData.layerNum - 1;
            }
        }
        public float HalfAngle
        {
            get
            {
                return sectorData.angle * 0.5f;
            }
        }
        public float MaxHalfAngle
        {
            get
            {
                // A group that does not scale has no larger extent, so the current half angle is
                // returned. Otherwise it is half the scaling maximum: a ScaleMaxAngle of 90 gives
                // 45.
                if (groupController.ScaleSpeed == 0)
                {
                    return HalfAngle;
                }
                return groupController.ScaleMaxAngle * 0.5f;
            }
        }
        public float RotateAngle
        {
            get
            {
                return sectorData.rotateAngle;
            }
        }
        public float RotateSpeed
        {
            get
            {
                return rotateSpeed;
            }
        }
        #region Public_Parameters
        public Texture2D blueSectorTexture;
        public Texture2D orangeSectorTexture;
        public Texture2D greenSectorTexture;
        public Color blueSectorOutlineColor, orangeSectorOutlineColor, greenSectorOutlineColor;
        public Color baseMixColor, blueSmoothColor, orangeSmoothColor, greenSmoothColor;
        public Color blueFirstTintColor, orangeFirstTintColor, greenFirstTintColor;
        [SerializeField]
        private Renderer visual;
        [HideInInspector]
        public bool isPassed = false;
        public GameObject blueBurstParticlePrefab;
        public GameObject orangeBurstParticlePrefab;
        public GameObject greenBurstParticlePrefab;
        private Color noMixColor = new Color(0, 0, 0, 1f);
        #endregion
        #region Private_Parameters
        private SectorData sectorData;
        private SectorGroupController groupController;
        private float rotateSpeed = 0f;
        private float scaleSpeed = 0f;
        private Material mat0;
        /// <summary>
        /// Restored by Init, so a reused sector starts at full size after any scale tween.
        /// </summary>
        private Vector3 defaultScale = Vector3.one;
        #region Pass_Effect
        private GeneralTimer effectTimer;
        private Color mixStartColor;
        private Color mixEndColor;
        private Color mixColor;
        private Color FadeCurrentColor;
        private float baseAlpha;
        private UITweenScale tweenScale;
        private Quaternion q = Quaternion.identity;
        #endregion
        #endregion
        #endregion
        #region Functions

        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                // Destroyed in OnDestroy.
                mat0 = visual.renderer.materials[0];
                mixColor = baseMixColor;
                // Captured once so that SetGradient keeps the material's original alpha.
                baseAlpha = mat0.color.a;

                effectTimer = new GeneralTimer();
                tweenScale = this.GetOrAddComponent<UITweenScale>();
                tweenScale.InitOnce();
            }
            base.InitOnce();
        }

        public void Init(Texture2D blueTex, Texture2D orangeTex, Texture2D greenTex, Texture2D maskTex)
        {
            blueSectorTexture = blueTex;
            orangeSectorTexture = orangeTex;
            greenSectorTexture = greenTex;
            // Init needs InitOnce first because it uses mat0. The textures stored here only reach
            // the material when SetSectorData triggers RefreshVisual, so call that afterwards.
            mat0.SetTexture("_MaskTex", maskTex);
            mat0.SetFloat("_EdgeAlpha", 1f);
            tweenScale.StopTween();
            tweenScale.Set(ref defaultScale);
            isPassed = false;
        }

        public override void Cleanup()
        {
            if (groupController != null)
            {
                // Detached from the group before the sector is despawned, so the group no longer
                // lists it.
                groupController.RemoveSector(this);
                groupController = null;
            }
            rotateSpeed = 0f;
            scaleSpeed = 0f;
            effectTimer.Reset();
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

        public bool IsPointInSector(ref Vector3 point)
        {
            Vector2 pointInOwnSpace = (point - transform.position).ToVector2();
            // True when the direction from the sector's origin to the point lies within HalfAngle
            // plus colliderOffsetAngle of the sector's up axis. With an angle of 60 and an offset
            // of 5, points up to 35 degrees off up count as inside.
            return Vector2.Angle(pointInOwnSpace, transform.up.ToVector2()) <= HalfAngle + sectorData.colliderOffsetAngle;
        }

        public void SetSectorData(SectorData data)
        {
            // The first call creates the sector's own copy. Later calls overwrite that same object
            // through CopyFrom, so it is kept across pool reuse.
            if (sectorData == null)
                sectorData = data.Clone() as SectorData;
            else
                sectorData.CopyFrom(data);
            RefreshVisual();
        }

        public void SetGroupController(SectorGroupController groupController)
        {
            this.groupController = groupController;
        }

        public void SetRotateSpeed(float speed)
        {
            rotateSpeed = speed;
        }
        /// <summary>
        /// return whether reach limit angle
        /// </summary>
        public bool UpdateRotation(float deltaTime, bool canPassMiddleLine)
        {
            // The candidate angle after this step. The cases below may reflect it at a limit
            // before it is stored.
            float diffAngle = sectorData.rotateAngle + deltaTime * rotateSpeed;
            float rotateSignOfSpeed = Mathf.Sign(rotateSpeed);
            bool reachLimit = false;
            if (canPassMiddleLine)
            {
                sectorData.rotateAngle = diffAngle;
            }
            else
            {
                // Blue stays between -180+H and -H, and Orange between H and 180-H, where H is the
                // half angle; any overshoot is mirrored back. With H 20, angle -25 and a step of
                // +10, the result -15 is past -20, so it reflects to -25.
                switch (Type)
                {
                    case SectorType.Blue:
                        if (rotateSignOfSpeed > 0 && diffAngle > -HalfAngle)
                        {
                            diffAngle = 2f * -HalfAngle - diffAngle;
                            reachLimit = true;
                        }
                        else if (rotateSignOfSpeed < 0 && diffAngle < -180f + HalfAngle)
                        {
                            diffAngle = 2f * (-180f + HalfAngle) - diffAngle;
                            reachLimit = true;
                        }
                        break;
                    case SectorType.Orange:
                        if (rotateSignOfSpeed < 0 && diffAngle < HalfAngle)
                        {
                            diffAngle = 2f * HalfAngle - diffAngle;
                            reachLimit = true;
                        }
                        else if (rotateSignOfSpeed > 0 && diffAngle > 180f - HalfAngle)
                        {
                            diffAngle = 2f * (180f - HalfAngle) - diffAngle;
                            reachLimit = true;
                        }
                        break;
                    case SectorType.Green:
                        // Green swings around 0 or 180, with its half angle shrunk by the group's
                        // limit. The angle is wrapped into -90 to 270 to test the lower limit near
                        // 0 and the upper limit near 180. It is wrapped into -270 to 90 to test
                        // the upper limit near 0 and the lower limit near -180.
                        float adjustHalfAngle = HalfAngle - groupController.GreenRotateLimitAngle;
                        diffAngle = MathUtil.Repeat(sectorData.rotateAngle, -90f, 270f) + deltaTime * rotateSpeed;
                        if (rotateSignOfSpeed < 0 && diffAngle < -adjustHalfAngle)
                        {
                            diffAngle = MathUtil.PingPong(diffAngle, -adjustHalfAngle, adjustHalfAngle);
                            reachLimit = true;
                        }
                        else if (rotateSignOfSpeed > 0 && diffAngle > 180 + adjustHalfAngle)
                        {
                            diffAngle = MathUtil.PingPong(diffAngle, 180f - adjustHalfAngle, 180f + adjustHalfAngle);
                            reachLimit = true;
                        }
                        else
                        {
                            diffAngle = MathUtil.Repeat(sectorData.rotateAngle, -270f, 90f) + deltaTime * rotateSpeed;
                            if (rotateSignOfSpeed > 0 && diffAngle > adjustHalfAngle)
                            {
                                diffAngle = MathUtil.PingPong(diffAngle, -adjustHalfAngle, adjustHalfAngle);
                                reachLimit = true;
                            }
                            else if (rotateSignOfSpeed < 0 && diffAngle < -180 - adjustHalfAngle)
                            {
                                diffAngle = MathUtil.PingPong(diffAngle, -180f - adjustHalfAngle, -180f + adjustHalfAngle);
                                reachLimit = true;
                            }
                        }
                        break;
                }
                if (reachLimit)
                {
                    // At a limit the sector reverses, taking the group's speed for the opposite
                    // direction.
                    rotateSpeed = groupController.GetRotateSpeed(-Mathf.Sign(rotateSpeed));
                }
            }

            sectorData.rotateAngle = MathUtil.Repeat(diffAngle, -180f, 180f);

            SetRotateAngle();
            return reachLimit;
        }
        /// <summary>
        /// Set without speed or time
        /// </summary>
        public void SetRotationByDiff(float diffAngle)
        {
            // Moves the sector with no speed, time or limit checks, wrapping into -180 to 180.
            sectorData.rotateAngle = MathUtil.Repeat(sectorData.rotateAngle + diffAngle, -180f, 180f);
            SetRotateAngle();
        }

        public void SetScaleSpeed(float speed)
        {
            scaleSpeed = speed;
        }

        public void UpdateScaleAngle(float deltaTime)
        {
            if (scaleSpeed == 0)
            {
                return;
            }
            float diffAngle = sectorData.angle + scaleSpeed * deltaTime;
            // Leaving the range between ScaleMinAngle and ScaleMaxAngle flips the speed, and
            // PingPong maps the angle back inside. For example, with a range of 30 to 60, angle
            // 58, speed 10 and a step of 0.5, the value 63 makes the speed -10.
            if (diffAngle < groupController.ScaleMinAngle || diffAngle > groupController.ScaleMaxAngle)
            {
                scaleSpeed = -scaleSpeed;
            }
            sectorData.angle = MathUtil.PingPong(diffAngle, groupController.ScaleMinAngle, groupController.ScaleMaxAngle);

            RefreshAngleVisual();
        }

        /// <summary>
        /// Set gradient visual effect
        /// </summary>
        /// <param name="gradient">gradient value from 0 - 1</param>
        public void SetGradient(float gradient)
        {
            // Gradient 0 gives full brightness and no mix. Gradient 0.5 gives luminance 0.75,
            // mixFactor 0.4 and a mix alpha of 0.6. Gradient 1 gives luminance 0.5, mixFactor 0.8
            // and a mix alpha of 0.2.
            float luminance = Mathf.Lerp(1f, 0.5f, gradient);
            float mixFactor = Mathf.Lerp(0, 0.8f, gradient);
            mat0.color = new Color(luminance, luminance, luminance, baseAlpha);
            mixColor.r = baseMixColor.r * mixFactor;
            mixColor.g = baseMixColor.g * mixFactor;
            mixColor.b = baseMixColor.b * mixFactor;
            mixColor.a = 1 - mixFactor;
            mat0.SetColor("_MixColor", mixColor);
        }

        public void SetFirst()
        {
            // Replaces the gradient tint with the colour for the sector's type and resets
            // _MixColor to opaque black.
            switch (sectorData.type)
            {
                case SectorType.Blue:
                    mat0.color = blueFirstTintColor;
                    break;
                case SectorType.Orange:
                    mat0.color = orangeFirstTintColor;
                    break;
                case SectorType.Green:
                    mat0.color = greenFirstTintColor;
                    break;
            }
            mat0.SetColor("_MixColor", noMixColor);
        }

        public void RefreshVisual()
        {
            RefreshTypeVisual();
            RefreshAngleVisual();
            SetRotateAngle();
        }

        private void RefreshTypeVisual()
        {
            switch (sectorData.type)
            {
                case SectorType.Blue:
                    mat0.mainTexture = blueSectorTexture;
                    break;
                case SectorType.Orange:
                    mat0.mainTexture = orangeSectorTexture;
                    break;
                case SectorType.Green:
                    mat0.mainTexture = greenSectorTexture;
                    break;
            }
        }

        private void RefreshAngleVisual()
        {
            // The shader gets both the cosine and the radians of the half angle: an angle of 60
            // gives 0.866 and 0.5236.
            float cosValue = Mathf.Cos(HalfAngle * Mathf.Deg2Rad);
            mat0.SetFloat("_AngleCos", cosValue);
            mat0.SetFloat("_Angle", HalfAngle * Mathf.Deg2Rad);
        }

        private void SetRotateAngle()
        {
            // Builds a quaternion about Z directly as (0, 0, sin(θ/2), cos(θ/2)), reusing q, whose
            // x and y stay 0. An angle of 90 gives z = w = 0.7071.
            float halfAngle = sectorData.rotateAngle * Mathf.Deg2Rad * 0.5f;
            q.z = Mathf.Sin(halfAngle);
            q.w = Mathf.Cos(halfAngle);
            transform.localRotation = q;
        }

        protected override void OnDestroy()
        {
            if (mat0 != null)
            {
                DestroyImmediate(mat0);
            }
            base.OnDestroy();
        }

        public void Recycle()
        {
            // Cleanup runs before Despawn so the group is already detached when the object returns
            // to the pool.
            Cleanup();
            RecycleManager.Despawn(gameObject);
        }

        public void PlayPassEffect()
        {
            // The effect goes under the parent, offset along up by 0.6 of the visual's Y scale and
            // at the sector's local z. The sector is recycled right after.
            SingletonMonoBase<StageController>.Instance.StageEffectsManager.PlayPassDiskParticleEffect(Type, transform.parent, transform.up * (visual.transform.localScale.y * 0.6f) + new Vector3(0, 0, transform.localPosition.z), Quaternion.LookRotation(transform.forward, -transform.right));
            Recycle();
        }

        public void ForceRecycle()
        {
            effectTimer.Reset();
            Recycle();
        }

        public SectorPositionType GetPositionType()
        {
            float absoluteRotateAngle = Mathf.Abs(RotateAngle);
            // Decided by the absolute angle: below 60 is Up, below 120 is Middle, otherwise Down.
            // For example, -130 gives Down.
            if (absoluteRotateAngle < 60)
            {
                return SectorPositionType.Up;
            }
            else if (absoluteRotateAngle < 120)
            {
                return SectorPositionType.Middle;
            }
            else
            {
                return SectorPositionType.Down;
            }
        }
        #endregion
    }
}
