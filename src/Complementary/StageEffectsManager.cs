/*
 * Drives the stage's feedback visuals: fish and bird glow factors, red and white tints written to
 * global shader floats and to the fish and bird controllers, a two-stage dragon glow tween, and
 * pooled burst and evolution particle prefabs. The glow-related Play methods push values to a peak
 * and start named GeneralTimer instances whose update and finish callbacks fade them back,
 * choosing the fish or bird branch by the timer's name string. A Pass/Fail state picks the
 * selective glow preset and the fade curve the glow timers follow. Call order matters: InitOnce
 * creates the timers, the prefab setters must run before Init builds the burst pools, and Cleanup
 * resets the effect state and destroys the pools. Live particle and sector effects are held in
 * small first-in-first-out lists, and the oldest is force-recycled when a list is full.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using TelmeLor.Framework;

#endregion

namespace TelmeLor.Complementary
{
    /// <summary>
    ///     关卡效果管理类
    /// </summary>
    public class StageEffectsManager : MonoBehaviourBase
    {
        /// <summary>
        ///     光晕效果状态
        /// </summary>
        public enum GlowEffectState
        {
            /// <summary>
            /// None is the state Init sets; SwitchGlowEffectState applies no preset for it, and
            /// nothing else in this class switches back to None.
            /// </summary>
            None,
            Pass,
            Fail
        }

        private CharacterGlowEffect _glowGameplayRef;

        private CharacterGlowEffect _glowLocalEffectRef;

        private SelectiveGlowEffect _glowDragonRef;

        private bool isInit;

        private GameObject blueBurstParticlePrefab;
        private GameObject orangeBurstParticlePrefab;
        private GameObject greenBurstParticlePrefab;
        private GameObject evolutionPrefab;
        private GameObject evolutionTDPrefab;

        private GeneralTimer dragonGlowTimer;
        /// <summary>
        /// These glow timers and the red and white timers below are named in InitOnce, and the
        /// fish/bird timer callbacks choose their branch by comparing that name, so renaming a
        /// timer without changing the matching string in the callbacks makes its updates write
        /// nothing.
        /// </summary>
        private GeneralTimer fishGlowTimer;
        private GeneralTimer birdGlowTimer;

        private GeneralTimer fishComboTimer;
        private GeneralTimer birdComboTimer;

        /// <summary>
        /// Delays the evolve burst in PlayEvolveEffect(Action); it fades nothing itself, its end
        /// triggers the evolve effect and then glowCallback.
        /// </summary>
        private GeneralTimer glowEffectTimer;

        /// <summary>
        /// Held between PlayEvolveEffect(Action) and the delay's end; a second call before the end
        /// replaces it, and Cleanup drops it.
        /// </summary>
        private System.Action glowCallback;

        private GeneralTimer fishRedTimer;
        private GeneralTimer birdRedTimer;

        private GeneralTimer fishWhiteTimer;
        private GeneralTimer birdWhiteTimer;

        /// <summary>
        /// Floor for pass-state glow fades and white fades; it is read on every update, so calling
        /// SetMinGlowFactor mid-fade moves the target of fades already running.
        /// </summary>
        private float glowMinFactor;
        /// <summary>
        /// Peak used by glow fades: 0.7 for an ordinary pass, 1 for final-pass, evolve and fail
        /// effects.
        /// </summary>
        private float currentFishMaxFactor;
        private float currentBirdMaxFactor;

        /// <summary>
        /// Current glow strengths written by the timer callbacks;
        /// UpdateGlowFactors(CharacterGlowEffect) copies them onto a glow effect.
        /// </summary>
        private float fishGlowFactor;
        private float birdGlowFactor;

        private float dragonGlowFactor;
        private GlowEffectState glowEffectState;

        /// <summary>
        /// Names of global shader floats; every write in this class goes through
        /// Shader.SetGlobalFloat, so every material reading these names sees the same value.
        /// </summary>
        private string globalRedFishStr = "_GlobalRedFish";
        private string globalRedBirdStr = "_GlobalRedBird";

        private string globalWhiteFishStr = "_GlobalWhiteFish";
        private string globalWhiteBirdStr = "_GlobalWhiteBird";

        private string globalWhiteDragonStr = "_GlobalWhiteDragon";

        /// <summary>
        /// Start, end and easing for the two stages of the dragon chain; the dragon Play methods
        /// fill these before starting the chain, and OnDragonGlowProc1 and OnDragonGlowProc2 copy
        /// one stage into the active dragonGlowFactorStart, dragonGlowFactorEnd and
        /// dragonGlowFactorTweenType fields.
        /// </summary>
        private float dragonGlowFactorStart1;

        private float dragonGlowFactorEnd1;

        private TweenType dragonGlowFactorTweenType1;

        private float dragonGlowFactorStart2;

        private float dragonGlowFactorEnd2;

        private TweenType dragonGlowFactorTweenType2;

        /// <summary>
        /// Active stage values read by OnDragonGlowUpdate and OnDragonGlowFinish.
        /// </summary>
        private float dragonGlowFactorStart;

        private float dragonGlowFactorEnd;

        private TweenType dragonGlowFactorTweenType;

        /// <summary>
        /// Two-entry chain built once in InitOnce; the dragon Play methods only change each entry's
        /// timeLimit, so the same array is reused on every call.
        /// </summary>
        private GeneralTimerChainParams[] chainParams;

        //处理特效数量上限
        private int maxSectorSfxNum = 1;
        private int maxParticleSfxNum = 2;
        /// <summary>
        /// Oldest entry sits at index 0; the Register methods evict from there once a list reaches
        /// its cap, and the Unregister methods let finished effects leave early so they stop
        /// counting against it.
        /// </summary>
        private List<ParticleHelper> particleSfxList = new List<ParticleHelper>();
        private List<SectorController> sectorSfxList = new List<SectorController>();

        /// <summary>
        /// Preset handed to SetSelectiveGlowData on entering Pass state.
        /// </summary>
        private SelectiveGlowWrapper passData = new SelectiveGlowWrapper
        {
            threshold = 0.25f,
            intensity = 2.5f,
            blurSize = 1.8f,
            blurIterations = 1,
            power = 2,
            color = new Color(1.0f, 1.0f, 1.0f, 1.0f)
        };

        /// <summary>
        /// Preset for Fail state; threshold is not set here, so it keeps whatever value
        /// SelectiveGlowWrapper gives it by default.
        /// </summary>
        private SelectiveGlowWrapper failData = new SelectiveGlowWrapper
        {
            intensity = 2.5f,
            blurSize = 1.8f,
            blurIterations = 1,
            power = 3,
            color = new Color(1.0f, 0.0f, 0.0f, 1.0f)
        };

        private float comboTime = .20f;
        private float normalGlowComboIncrement = .20f;
        /// <summary>
        /// Peak glow for an ordinary PlayPassDiskEffect, below the 1 used by final-pass, evolve and
        /// fail effects.
        /// </summary>
        private float normalGlowMaxFactor = .70f;
        private float currentGlowDecreaseSpeed = 50f;

        /// <summary>
        /// Durations handed to GeneralTimer.Start: an ordinary pass glow fades over 0.1, the final
        /// pass over 0.8, fail tints and ordinary pass white tints over 0.5, the delayed evolve
        /// effect over 2.4.
        /// </summary>
        private float passGlowFallbackTime = .1f;
        private float passGlowFinalFallbackTime = .8f;

        private float failFallbackTime = .5f;

        private float evolutionFallbackTime = 2.4f;

        /// <summary>
        /// Floor that the dragon punch falls back to; 0 until SetDragonMinGlow raises it to 0.2,
        /// and Init returns it to 0.
        /// </summary>
        private float dragonGlowMinFactor;

        #region 接口

       
        /// <summary>
        /// Creates the timers and the dragon chain entries once, guarded by isInitOnceDone. It must
        /// run before any Play, Reset or Cleanup call, since those dereference the timers.
        /// </summary>
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                this.fishGlowTimer = new GeneralTimer();
                this.fishGlowTimer.name = "fishGlowTimer";
                this.birdGlowTimer = new GeneralTimer();
                this.birdGlowTimer.name = "birdGlowTimer";

                this.fishComboTimer = new GeneralTimer();
                this.fishComboTimer.name = "fishComboTimer";
                this.birdComboTimer = new GeneralTimer();
                this.birdComboTimer.name = "birdComboTimer";

                this.glowEffectTimer = new GeneralTimer();

                this.fishRedTimer = new GeneralTimer();
                this.fishRedTimer.name = "fishRedTimer";
                this.birdRedTimer = new GeneralTimer();
                this.birdRedTimer.name = "birdRedTimer";

                this.fishWhiteTimer = new GeneralTimer();
                this.fishWhiteTimer.name = "fishWhiteTimer";
                this.birdWhiteTimer = new GeneralTimer();
                this.birdWhiteTimer.name = "birdWhiteTimer";

                this.dragonGlowTimer = new GeneralTimer();

                this.chainParams = new GeneralTimerChainParams[2];
                // Both stages share the update and finish callbacks and differ only in the last
                // argument, which loads that stage's start, end and easing into the active fields;
                // the 0 time limits are overwritten by the dragon Play methods before each start.
                this.chainParams[0] = new GeneralTimerChainParams(0f, OnDragonGlowFinish, OnDragonGlowUpdate, null,
                    OnDragonGlowProc1);
                this.chainParams[1] = new GeneralTimerChainParams(0f, OnDragonGlowFinish, OnDragonGlowUpdate, null,
                    OnDragonGlowProc2);
            }

            base.InitOnce();
        }

        /// <summary>
        /// The burst prefab setters must be called before Init, which builds pools from these
        /// fields; the evolution prefabs are not pooled in Init but are spawned through
        /// RecycleManager and destroyed in Cleanup.
        /// </summary>
        public void SetBlueBurstParticlePrefab(GameObject blueParticlePrefab)
        {
            blueBurstParticlePrefab = blueParticlePrefab;
        }

        public void SetOrangeBurstParticlePrefab(GameObject orangeParticlePrefab)
        {
            orangeBurstParticlePrefab = orangeParticlePrefab;
        }

        public void SetGreenBurstParticlePrefab(GameObject greenParticlePrefab)
        {
            greenBurstParticlePrefab = greenParticlePrefab;
        }

        public void SetEvolutionPrefab(GameObject obj)
        {
            this.evolutionPrefab = obj;
        }

        public void SetEvolutionTDPrefab(GameObject obj)
        {
            this.evolutionTDPrefab = obj;
        }

        /// <summary>
        /// Per-stage reset: zeroes glow factors and both floors, clears red ratios on the bird and
        /// fish controllers and all five shader globals, sets the state to None, then creates a
        /// pool for each burst prefab.
        /// </summary>
        public override void Init()
        {
            CameraSystemController cameraSystemController =
                SingletonMonoBase<StageController>.Instance.GetCameraSystemController();

            fishGlowFactor = 0f;
            birdGlowFactor = 0f;

            dragonGlowFactor = 0f;

            currentFishMaxFactor = 0f;
            currentBirdMaxFactor = 0f;

            glowEffectState = GlowEffectState.None;
            this.glowMinFactor = 0f;

            this.dragonGlowMinFactor = 0f;

            //全局红色渐变重置为0
            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0f);
            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0f);

            Shader.SetGlobalFloat(globalRedBirdStr, 0f);
            Shader.SetGlobalFloat(globalRedFishStr, 0f);

            Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
            Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

            Shader.SetGlobalFloat(globalWhiteDragonStr, 0f);
            // Pool creation reads the prefab fields, so the burst prefab setters have to come
            // first.
            RecycleManager.CreatePool(this.blueBurstParticlePrefab, 1, false, 8);
            RecycleManager.CreatePool(this.orangeBurstParticlePrefab, 1, false, 8);
            RecycleManager.CreatePool(this.greenBurstParticlePrefab, 1, false, 8);
            base.Init();
        }

       
        /// <summary>
        /// Timers are reset and the pending evolve callback dropped before values are written.
        /// Factors go back to glowMinFactor rather than 0, and glowMinFactor and
        /// dragonGlowMinFactor themselves are left for Init or ResetFishBirdGlow to clear.
        /// </summary>
        public override void Cleanup()
        {
            this.fishGlowTimer.Reset();
            this.birdGlowTimer.Reset();

            this.fishComboTimer.Reset();
            this.birdComboTimer.Reset();

            this.fishRedTimer.Reset();
            this.birdRedTimer.Reset();

            this.fishWhiteTimer.Reset();
            this.birdWhiteTimer.Reset();

            this.dragonGlowTimer.Reset();

            this.glowEffectTimer.Reset();
            this.glowCallback = null;

            fishGlowFactor = glowMinFactor;
            birdGlowFactor = glowMinFactor;

            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0f);
            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0f);


            dragonGlowFactor = 0;

            Shader.SetGlobalFloat(globalRedBirdStr, 0f);
            Shader.SetGlobalFloat(globalRedFishStr, 0f);

            Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
            Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

            Shader.SetGlobalFloat(globalWhiteDragonStr, 0f);

            // A pool is destroyed only for a prefab that was set.
            if (blueBurstParticlePrefab != null)
            {
                RecycleManager.DestroyPool(blueBurstParticlePrefab);
            }

            if (orangeBurstParticlePrefab != null)
            {
                RecycleManager.DestroyPool(orangeBurstParticlePrefab);
            }

            if (greenBurstParticlePrefab != null)
            {
                RecycleManager.DestroyPool(greenBurstParticlePrefab);
            }

            if (evolutionPrefab != null)
            {
                RecycleManager.DestroyPool(evolutionPrefab);
            }
            if (evolutionTDPrefab != null)
            {
                RecycleManager.DestroyPool(evolutionTDPrefab);
            }

            // Entries are forgotten here, not recycled.
            particleSfxList.Clear();
            sectorSfxList.Clear();

            particleSfxList.TrimExcess();
            sectorSfxList.TrimExcess();

            base.Cleanup();
        }

        #endregion

        #region Unity事件

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected virtual  void Update()
        {
            UpdateGlowFactors();
        }

        /// <summary>
        /// Drops prefab references only; pools are destroyed by Cleanup.
        /// </summary>
        protected override void OnDestroy()
        {
            evolutionPrefab = null;
            evolutionTDPrefab = null;
            greenBurstParticlePrefab = null;
            orangeBurstParticlePrefab = null;
            blueBurstParticlePrefab = null;

            base.OnDestroy();
        }

        #endregion Unity事件

        #region 接口

        /// <summary>
        /// Spawns the evolution prefab, deactivates every object in its spObjs array before the
        /// helper is initialised, then plays it with callBack. Unlike PlayPassDiskParticleEffect
        /// the instance is not registered, so the particle cap does not apply to it.
        /// </summary>
        public void PlayAbsorbPrefab(Transform parent, Vector3 localPos, System.Action callBack)
        {
            GameObject obj = null;
            //对象池
            obj = RecycleManager.Spawn(evolutionPrefab);

            // 设置父节点
            obj.transform.parent = parent;
            obj.transform.localPosition = localPos;

            ParticleHelper helper = obj.GetComponent<ParticleHelper>();
            for (int i = 0; i < helper.spObjs.Length; i++)
            {
                helper.spObjs[i].SetActive(false);
            }

            //1隐藏没用掉的特效
            helper.InitOnce();
            helper.Init();
            helper.Play(callBack);
        }

        /// <summary>
        /// 播放进化特效
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="localPos"></param>
        /// <param name="callBack"></param>
        public void PlayEvolutionPrefab(Transform parent, Vector3 localPos, System.Action callBack)
        {
            // Same spawn, parent and play steps as PlayAbsorbPrefab, without touching spObjs.
            GameObject obj = null;
            // 对象池
            obj = RecycleManager.Spawn(evolutionPrefab);

            // 设置父节点
            obj.transform.parent = parent;
            obj.transform.localPosition = localPos;

            ParticleHelper helper = obj.GetComponent<ParticleHelper>();

            // InitOnce, Init, Play is the order every spawn in this class uses on ParticleHelper.
            helper.InitOnce();
            helper.Init();
            helper.Play(callBack);
        }


        /// <summary>
        /// 播放进化特效
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="localPos"></param>
        /// <param name="callBack"></param>
        public void PlayEvolutionTDPrefab(Transform parent, Vector3 localPos, System.Action callBack)
        {
            // Same steps as PlayEvolutionPrefab but spawns evolutionTDPrefab.
            GameObject obj = null;
            // 对象池
            obj = RecycleManager.Spawn(evolutionTDPrefab);

            // 设置父节点
            obj.transform.parent = parent;
            obj.transform.localPosition = localPos;

            ParticleHelper helper = obj.GetComponent<ParticleHelper>();

            helper.InitOnce();
            helper.Init();
            helper.Play(callBack);
        }


        public void PlayPassDiskParticleEffect(SectorType type, Transform parent, Vector3 localPos,
            Quaternion localRot)
        {
            GameObject obj = null;

            // Blue, Orange and Green each map to one burst prefab; the instance is then placed
            // under parent with the given local position and rotation.
            switch (type)
            {
                case SectorType.Blue:
                    obj = RecycleManager.Spawn(blueBurstParticlePrefab);
                    break;

                case SectorType.Orange:
                    obj = RecycleManager.Spawn(orangeBurstParticlePrefab);
                    break;

                case SectorType.Green:
                    obj = RecycleManager.Spawn(greenBurstParticlePrefab);
                    break;
            }

            obj.transform.parent = parent;
            obj.transform.localPosition = localPos;
            obj.transform.localRotation = localRot;

            ParticleHelper particleHelper = obj.GetComponent<ParticleHelper>();
            particleHelper.InitOnce();
            particleHelper.Init();
            particleHelper.Play();

            // Registering last means that, with two bursts already live, this one evicts the
            // oldest, which is cleaned up and despawned at once.
            RegisterParticleSfx(particleHelper);
        }

        public void RegisterSectorSfx(SectorController sectorController)
        {
            // Cap of maxSectorSfxNum, which is 1: registering a second sector effect
            // force-recycles the first before the new one is added.
            if (sectorSfxList.Count >= maxSectorSfxNum)
            {
                SectorController oldSectorController = sectorSfxList[0];
                sectorSfxList.RemoveAt(0);

                oldSectorController.ForceRecycle(); //强制回收特效
            }

            sectorSfxList.Add(sectorController);
        }

        public void UnregisterSectorSfx(SectorController sectorController)
        {
            // Remove does nothing for a controller that was already evicted or never registered.
            sectorSfxList.Remove(sectorController);
        }

        public void RegisterParticleSfx(ParticleHelper particleHelper)
        {
            // Same eviction with maxParticleSfxNum, which is 2; the evicted helper is cleaned up
            // before its GameObject goes back to the pool.
            if (particleSfxList.Count >= maxParticleSfxNum)
            {
                ParticleHelper oldParticleHelper = particleSfxList[0];
                particleSfxList.RemoveAt(0);

                //强制回收特效
                oldParticleHelper.Cleanup();
                RecycleManager.Despawn(oldParticleHelper.gameObject);
            }

            particleSfxList.Add(particleHelper);
        }

        public void UnregisterParticleSfx(ParticleHelper particleHelper)
        {
            particleSfxList.Remove(particleHelper);
        }


        /// <summary>
        /// Applies passData or failData only when the state actually changes, so repeated pass
        /// effects don't reapply the preset; switching to None applies nothing.
        /// </summary>
        private void SwitchGlowEffectState(GlowEffectState newState)
        {
            if (glowEffectState != newState)
            {
                glowEffectState = newState;

                switch (glowEffectState)
                {
                    case GlowEffectState.Pass:
                        SetSelectiveGlowData(passData);
                        break;

                    case GlowEffectState.Fail:
                        SetSelectiveGlowData(failData);
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike Cleanup, this also zeroes glowMinFactor, so later pass fades settle to 0; the
        /// glow state, max factors and dragon glow are left as they are.
        /// </summary>
        public void ResetFishBirdGlow()
        {
            birdComboTimer.Reset();
            fishComboTimer.Reset();
            birdGlowFactor = 0f;
            fishGlowFactor = 0f;
            glowMinFactor = 0f;

            birdGlowTimer.Reset();
            fishGlowTimer.Reset();

            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0f);
            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0f);

            Shader.SetGlobalFloat(globalRedBirdStr, 0f);
            Shader.SetGlobalFloat(globalRedFishStr, 0f);

            birdRedTimer.Reset();
            fishRedTimer.Reset();

            Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
            Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

            birdWhiteTimer.Reset();
            fishWhiteTimer.Reset();
        }

        /// <summary>
        /// Raises the dragon floor to 0.2 and applies it at once; PlayDragonGlowPunch reads the
        /// floor when called, so this must come first for punches to settle at 0.2 instead of 0.
        /// </summary>
        public void SetDragonMinGlow()
        {
            dragonGlowMinFactor = 0.2f;
            dragonGlowFactor = dragonGlowMinFactor;
            Shader.SetGlobalFloat(globalWhiteDragonStr, dragonGlowMinFactor);
        }

        public void SetMinGlowFactor(float factor)
        {
            // Takes effect on the next fade update; nothing is written to the shader here.
            glowMinFactor = factor;
        }

        public void PlayPassFinalDiskEffect()
        {
            // Same steps as PlayEvolveEffect(float) with the 0.8 final fallback time: peaks of 1
            // on both sides, red cleared, white set to full and faded back.
            SwitchGlowEffectState(GlowEffectState.Pass);

            currentBirdMaxFactor = 1f;
            currentFishMaxFactor = 1f;
            birdComboTimer.Reset();
            fishComboTimer.Reset();
            birdGlowFactor = 1f;
            fishGlowFactor = 1f;

            // In Pass state the update lerps from the peak of 1 down to glowMinFactor; at Rate 0.5
            // with a floor of 0.2 the glow is 0.6.
            birdGlowTimer.Start(passGlowFinalFallbackTime, GlowDecreaseAndComboEndFinsh, GlowDecreaseUpdate);
            fishGlowTimer.Start(passGlowFinalFallbackTime, GlowDecreaseAndComboEndFinsh, GlowDecreaseUpdate);

            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0f);
            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0f);

            Shader.SetGlobalFloat(globalRedBirdStr, 0f);
            Shader.SetGlobalFloat(globalRedFishStr, 0f);

            birdRedTimer.Reset();
            fishRedTimer.Reset();

            Shader.SetGlobalFloat(globalWhiteBirdStr, 1f);
            Shader.SetGlobalFloat(globalWhiteFishStr, 1f);

            birdWhiteTimer.Start(passGlowFinalFallbackTime, WhiteDecreaseFinsh, WhiteDecreaseUpdate);
            fishWhiteTimer.Start(passGlowFinalFallbackTime, WhiteDecreaseFinsh, WhiteDecreaseUpdate);
        }

        public void PlayPassDiskEffect(SectorType type)
        {
            // Each colour drives one side: Blue the bird, Orange the fish, Green both.
            SwitchGlowEffectState(GlowEffectState.Pass);

            // With a cap of 0.7, the factor of 1 set below lasts only until the timer's first
            // update, which lerps from 0.7 down to glowMinFactor over 0.1; a floor of 0 and Rate
            // 0.5 give 0.35.
            currentBirdMaxFactor = normalGlowMaxFactor;
            currentFishMaxFactor = normalGlowMaxFactor;

            switch (type)
            {
                case SectorType.Blue:
                    birdGlowFactor = 1f;

                    birdGlowTimer.Start(passGlowFallbackTime, GlowDecreaseFinsh, GlowDecreaseUpdate);

                    // Clearing red and resetting the red timer makes a pass cancel any fail tint
                    // still fading on that side.
                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0f);
                    Shader.SetGlobalFloat(globalRedBirdStr, 0);
                    birdRedTimer.Reset();

                    Shader.SetGlobalFloat(globalWhiteBirdStr, 1f);
                    // White fades over failFallbackTime, 0.5, longer than the 0.1 glow fade.
                    birdWhiteTimer.Start(failFallbackTime, WhiteDecreaseFinsh, WhiteDecreaseUpdate);

                    break;

                case SectorType.Orange:
                    fishGlowFactor = 1f;

                    fishGlowTimer.Start(passGlowFallbackTime, GlowDecreaseFinsh, GlowDecreaseUpdate);

                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0f);
                    Shader.SetGlobalFloat(globalRedFishStr, 0);
                    fishRedTimer.Reset();

                    Shader.SetGlobalFloat(globalWhiteFishStr, 1f);
                    fishWhiteTimer.Start(failFallbackTime, WhiteDecreaseFinsh, WhiteDecreaseUpdate);
                    break;

                case SectorType.Green:
                    birdGlowFactor = 1f;
                    fishGlowFactor = 1f;
                    
                    birdGlowTimer.Start(passGlowFallbackTime, GlowDecreaseFinsh, GlowDecreaseUpdate);
                    fishGlowTimer.Start(passGlowFallbackTime, GlowDecreaseFinsh, GlowDecreaseUpdate);

                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0f);
                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0f);

                    Shader.SetGlobalFloat(globalRedBirdStr, 0f);
                    Shader.SetGlobalFloat(globalRedFishStr, 0f);

                    birdRedTimer.Reset();
                    fishRedTimer.Reset();

                    Shader.SetGlobalFloat(globalWhiteBirdStr, 1f);
                    Shader.SetGlobalFloat(globalWhiteFishStr, 1f);

                    birdWhiteTimer.Start(failFallbackTime, WhiteDecreaseFinsh, WhiteDecreaseUpdate);
                    fishWhiteTimer.Start(failFallbackTime, WhiteDecreaseFinsh, WhiteDecreaseUpdate);

                    break;
            }
        }


        /// <summary>
        /// Delays the full evolve effect with a timer of length 1, then plays it with
        /// evolutionFallbackTime and invokes callback; calling again before the timer ends restarts
        /// the delay and replaces the callback, so the earlier one never runs.
        /// </summary>
        public void PlayEvolveEffect(System.Action callback)
        {
            glowEffectTimer.Reset();
            glowEffectTimer.Start(1f, OnGlowEffectTimerEnd);

            glowCallback = callback;
        }

        private void OnGlowEffectTimerEnd(GeneralTimer obj)
        {
            // The effect starts before the callback, so the callback sees the peak values already
            // set.
            PlayEvolveEffect();
            if (glowCallback != null)
            {
                glowCallback.Invoke();
            }
        }

        public void PlayEvolveEffect()
        {
            PlayEvolveEffect(evolutionFallbackTime);
        }

        /// <summary>
        /// Full two-sided flash: both peaks and factors go to 1, combo timers are cleared, red is
        /// removed at once, and glow and white both fade back over time.
        /// </summary>
        public void PlayEvolveEffect(float time)
        {
            SwitchGlowEffectState(GlowEffectState.Pass);

            currentBirdMaxFactor = 1f;
            currentFishMaxFactor = 1f;
            birdComboTimer.Reset();
            fishComboTimer.Reset();
            birdGlowFactor = 1f;
            fishGlowFactor = 1f;

            birdGlowTimer.Start(time, GlowDecreaseAndComboEndFinsh, GlowDecreaseUpdate);
            fishGlowTimer.Start(time, GlowDecreaseAndComboEndFinsh, GlowDecreaseUpdate);

            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0f);
            SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0f);

            Shader.SetGlobalFloat(globalRedBirdStr, 0f);
            Shader.SetGlobalFloat(globalRedFishStr, 0f);

            birdRedTimer.Reset();
            fishRedTimer.Reset();

            Shader.SetGlobalFloat(globalWhiteBirdStr, 1f);
            Shader.SetGlobalFloat(globalWhiteFishStr, 1f);

            birdWhiteTimer.Start(time, WhiteDecreaseFinsh, WhiteDecreaseUpdate);
            fishWhiteTimer.Start(time, WhiteDecreaseFinsh, WhiteDecreaseUpdate);
        }

        /// <summary>
        /// Tints the side named by type red at full strength and fades it over failFallbackTime,
        /// while the other side's glow and red and both white tints are cleared at once.
        /// </summary>
        public void PlayFailEffect(SectorType type)
        {
            // Entering Fail switches the glow update to peak times (1 - Rate), which heads to 0
            // rather than to glowMinFactor; Rate 0.25 gives 0.75. The finish callback then snaps
            // to glowMinFactor and returns the state to Pass.
            SwitchGlowEffectState(GlowEffectState.Fail);

            currentFishMaxFactor = 1f;
            currentBirdMaxFactor = 1f;
            birdComboTimer.Reset();
            fishComboTimer.Reset();

            switch (type)
            {
                case SectorType.Blue:
                    birdGlowFactor = 1f;
                    fishGlowFactor = 0f;

                    // Only the tinted side's glow timer runs; resetting the other keeps it from
                    // writing over the 0 just set.
                    birdGlowTimer.Start(failFallbackTime, GlowDecreaseAndComboEndFinsh, GlowDecreaseUpdate);
                    fishGlowTimer.Reset();

                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(1f);
                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0f);

                    Shader.SetGlobalFloat(globalRedBirdStr, 1f);
                    Shader.SetGlobalFloat(globalRedFishStr, 0f);

                    birdRedTimer.Start(failFallbackTime, RedDecreaseFinsh, RedDecreaseUpdate);
                    fishRedTimer.Reset();

                    Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
                    Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

                    birdWhiteTimer.Reset();
                    fishWhiteTimer.Reset();
                    break;

                case SectorType.Orange:
                    birdGlowFactor = 0f;
                    fishGlowFactor = 1f;

                    fishGlowTimer.Start(failFallbackTime, GlowDecreaseAndComboEndFinsh, GlowDecreaseUpdate);
                    birdGlowTimer.Reset();

                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(1f);
                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0f);

                    Shader.SetGlobalFloat(globalRedFishStr, 1f);
                    Shader.SetGlobalFloat(globalRedBirdStr, 0f);

                    fishRedTimer.Start(failFallbackTime, RedDecreaseFinsh, RedDecreaseUpdate);
                    birdRedTimer.Reset();

                    Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
                    Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

                    birdWhiteTimer.Reset();
                    fishWhiteTimer.Reset();
                    break;

                case SectorType.Green:
                    birdGlowFactor = 1f;
                    fishGlowFactor = 1f;

                    birdGlowTimer.Start(failFallbackTime, GlowDecreaseAndComboEndFinsh, GlowDecreaseUpdate);
                    fishGlowTimer.Start(failFallbackTime, GlowDecreaseAndComboEndFinsh, GlowDecreaseUpdate);

                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(1f);
                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(1f);

                    Shader.SetGlobalFloat(globalRedBirdStr, 1f);
                    Shader.SetGlobalFloat(globalRedFishStr, 1f);

                    birdRedTimer.Start(failFallbackTime, RedDecreaseFinsh, RedDecreaseUpdate);
                    fishRedTimer.Start(failFallbackTime, RedDecreaseFinsh, RedDecreaseUpdate);

                    Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
                    Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

                    birdWhiteTimer.Reset();
                    fishWhiteTimer.Reset();
                    break;
            }
        }

        /// <summary>
        /// Like PlayFailEffect, but both glow timers and the affected side's red timer are reset
        /// instead of started, so glow and red hold at 1 until another effect or reset changes
        /// them; the Fail state also stays, since no glow finish callback runs to switch it back.
        /// </summary>
        public void PlayFailEffectForever(SectorType type)
        {
            SwitchGlowEffectState(GlowEffectState.Fail);

            currentFishMaxFactor = 1f;
            currentBirdMaxFactor = 1f;
            birdComboTimer.Reset();
            fishComboTimer.Reset();

            fishGlowTimer.Reset();
            birdGlowTimer.Reset();

            switch (type)
            {
                // Only the bird side's red is written here; the fish ratio and red float keep
                // whatever they had.
                case SectorType.Blue:
                    birdGlowFactor = 1f;
                    fishGlowFactor = 0f;

                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(1f);

                    Shader.SetGlobalFloat(globalRedBirdStr, 1f);

                    birdRedTimer.Reset();

                    Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
                    Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

                    birdWhiteTimer.Reset();
                    fishWhiteTimer.Reset();
                    break;

                case SectorType.Orange:
                    // Only the fish side's red is written here; the bird ratio and red float keep
                    // whatever they had.
                    birdGlowFactor = 0f;
                    fishGlowFactor = 1f;

                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(1f);

                    Shader.SetGlobalFloat(globalRedFishStr, 1f);

                    fishRedTimer.Reset();

                    Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
                    Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

                    birdWhiteTimer.Reset();
                    fishWhiteTimer.Reset();
                    break;

                case SectorType.Green:
                    birdGlowFactor = 1f;
                    fishGlowFactor = 1f;

                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(1f);
                    SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(1f);

                    Shader.SetGlobalFloat(globalRedBirdStr, 1f);
                    Shader.SetGlobalFloat(globalRedFishStr, 1f);

                    birdRedTimer.Reset();
                    fishRedTimer.Reset();

                    Shader.SetGlobalFloat(globalWhiteBirdStr, 0f);
                    Shader.SetGlobalFloat(globalWhiteFishStr, 0f);

                    birdWhiteTimer.Reset();
                    fishWhiteTimer.Reset();
                    break;
            }
        }

        /// <summary>
        /// Two-stage punch: eases from the current dragon glow up to 0.7 over 0.2 with QuadOut,
        /// then linearly back to dragonGlowMinFactor over 2, running the chain once.
        /// </summary>
        public void PlayDragonGlowPunch()
        {
            dragonGlowFactorStart1 = dragonGlowFactor;
            dragonGlowFactorEnd1 = 0.7f;
            dragonGlowFactorTweenType1 = TweenType.QuadOut;
            chainParams[0].timeLimit = 0.2f;

            dragonGlowFactorStart2 = 0.7f;
            dragonGlowFactorEnd2 = dragonGlowMinFactor;
            dragonGlowFactorTweenType2 = TweenType.Linear;
            chainParams[1].timeLimit = 2f;

            // Reuses the shared chainParams array, so a punch started while a blink is running
            // overwrites the blink's stage times.
            dragonGlowTimer.StartChain(ChainType.Once, chainParams);
        }

        public void PlayDragonGlowBlink()
        {
            // Repeating pulse between 0.5 and 1, 3 up and 2 down; stage one always starts at 0.5,
            // so the first cycle jumps from whatever the glow was.
            dragonGlowFactorStart1 = 0.5f;
            dragonGlowFactorEnd1 = 1f;
            dragonGlowFactorTweenType1 = TweenType.Linear;
            chainParams[0].timeLimit = 3f;

            dragonGlowFactorStart2 = 1f;
            dragonGlowFactorEnd2 = 0.5f;
            dragonGlowFactorTweenType2 = TweenType.Linear;
            chainParams[1].timeLimit = 2f;

            dragonGlowTimer.StartChain(ChainType.Repeat, chainParams);
        }

        private void StartGlowDecrease(GeneralTimer timer, float time)
        {
            timer.Start(time, GlowDecreaseFinsh, GlowDecreaseUpdate);
        }

        #endregion

        #region Helper

        private void UpdateGlowFactors()
        {
        }

        /// <summary>
        /// Copies the current fish and bird factors onto the given effect; a null effect is
        /// skipped.
        /// </summary>
        private void UpdateGlowFactors(CharacterGlowEffect effectRef)
        {
            if (effectRef != null)
            {
                effectRef.fishGlowFactor = fishGlowFactor;
                effectRef.birdGlowFactor = birdGlowFactor;
            }
        }

        public void SetSelectiveGlowData(SelectiveGlowWrapper data)
        {
        }

        /// <summary>
        /// Copies each preset field onto the effect; the caller must pass a non-null effectRef.
        /// </summary>
        private void SetSelectiveGlowData(CharacterGlowEffect effectRef, SelectiveGlowWrapper data)
        {
            effectRef.threshold = data.threshold;
            effectRef.intensity = data.intensity;
            effectRef.blurSize = data.blurSize;
            effectRef.blurIterations = data.blurIterations;
            effectRef.power = data.power;
            effectRef.glowColor = data.color;
        }

        #endregion Helper

        #region timer

        /// <summary>
        /// Maps the timer's Rate to a falling value: in Fail the peak is scaled by (1 - Rate),
        /// otherwise the value lerps from the peak down to glowMinFactor. Mathf.Lerp clamps its t
        /// to the range 0 to 1.
        /// </summary>
        private void GlowDecreaseUpdate(GeneralTimer timer)
        {
            if (timer.name == "fishGlowTimer")
            {
                if (glowEffectState == GlowEffectState.Fail)
                {
                    fishGlowFactor = currentFishMaxFactor*(1 - timer.Rate);
                }
                else
                {
                    fishGlowFactor = Mathf.Lerp(glowMinFactor, currentFishMaxFactor, (1 - timer.Rate));
                }
            }
            else if (timer.name == "birdGlowTimer")
            {
                if (glowEffectState == GlowEffectState.Fail)
                {
                    birdGlowFactor = currentBirdMaxFactor*(1 - timer.Rate);
                }
                else
                {
                    birdGlowFactor = Mathf.Lerp(glowMinFactor, currentFishMaxFactor, (1 - timer.Rate));
                }
            }
        }

        //结束
        private void GlowDecreaseFinsh(GeneralTimer timer)
        {
            // A finishing glow fade ends any Fail state, and SwitchGlowEffectState then applies
            // passData.
            if (glowEffectState == GlowEffectState.Fail)
            {
                SwitchGlowEffectState(GlowEffectState.Pass);
            }

            if (timer.name == "fishGlowTimer")
            {
                fishGlowFactor = glowMinFactor;
            }
            else if (timer.name == "birdGlowTimer")
            {
                birdGlowFactor = glowMinFactor;
            }
        }

        /// <summary>
        /// Same steps as GlowDecreaseFinsh; used by the final-pass, evolve and fail effects, while
        /// ordinary passes use GlowDecreaseFinsh.
        /// </summary>
        private void GlowDecreaseAndComboEndFinsh(GeneralTimer timer)
        {
            if (glowEffectState == GlowEffectState.Fail)
            {
                SwitchGlowEffectState(GlowEffectState.Pass);
            }

            if (timer.name == "fishGlowTimer")
            {
                fishGlowFactor = glowMinFactor;
            }
            else if (timer.name == "birdGlowTimer")
            {
                birdGlowFactor = glowMinFactor;
            }
        }

        private void GlowComboFinsh(GeneralTimer timer)
        {
            if (timer.name == "fishGlowTimer")
            {
                currentFishMaxFactor = 0f;
            }
            else if (timer.name == "birdGlowTimer")
            {
                currentBirdMaxFactor = 0f;
            }
        }

        /// <summary>
        /// The controller's red ratio and the shader float both follow (1 - Rate), so the two stay
        /// in step; Rate 0.4 gives 0.6.
        /// </summary>
        private void RedDecreaseUpdate(GeneralTimer timer)
        {
            if (timer.name == "fishRedTimer")
            {
                SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(1 - timer.Rate);
                Shader.SetGlobalFloat(globalRedFishStr, 1 - timer.Rate);
            }
            else if (timer.name == "birdRedTimer")
            {
                SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(1 - timer.Rate);
                Shader.SetGlobalFloat(globalRedBirdStr, 1 - timer.Rate);
            }
        }

        /// <summary>
        /// Finish pins red at exactly 0 on both the controller and the shader float.
        /// </summary>
        private void RedDecreaseFinsh(GeneralTimer timer)
        {
            if (timer.name == "fishRedTimer")
            {
                SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetFishController().SetRedRatio(0);
                Shader.SetGlobalFloat(globalRedFishStr, 0);
            }
            else if (timer.name == "birdRedTimer")
            {
                SingletonMonoBase<StageController>.Instance.GameplayControllerRef.GetBirdController().SetRedRatio(0);
                Shader.SetGlobalFloat(globalRedBirdStr, 0);
            }
        }

        /// <summary>
        /// White fades from 1 down to glowMinFactor; with a floor of 0.2 and Rate 0.5 the float is
        /// 0.6.
        /// </summary>
        private void WhiteDecreaseUpdate(GeneralTimer timer)
        {
            if (timer.name == "fishWhiteTimer")
            {
                Shader.SetGlobalFloat(globalWhiteFishStr, Mathf.Lerp(glowMinFactor, 1, (1 - timer.Rate)));
            }
            else if (timer.name == "birdWhiteTimer")
            {
                Shader.SetGlobalFloat(globalWhiteBirdStr, Mathf.Lerp(glowMinFactor, 1, (1 - timer.Rate)));
            }
        }

        /// <summary>
        /// Finish leaves white at glowMinFactor, not 0, so a raised floor keeps a residual white
        /// tint.
        /// </summary>
        private void WhiteDecreaseFinsh(GeneralTimer timer)
        {
            if (timer.name == "fishWhiteTimer")
            {
                Shader.SetGlobalFloat(globalWhiteFishStr, glowMinFactor);
            }
            else if (timer.name == "birdWhiteTimer")
            {
                Shader.SetGlobalFloat(globalWhiteBirdStr, glowMinFactor);
            }
        }

        #endregion timer

        #region dragon

        /// <summary>
        /// Lerps between the active stage's start and end by the timer's eased rate for the active
        /// tween type; dragonGlowFactor and the shader float get the same value.
        /// </summary>
        private void OnDragonGlowUpdate(GeneralTimer timer)
        {
            dragonGlowFactor = Mathf.Lerp(dragonGlowFactorStart, dragonGlowFactorEnd,
                timer.GetEaseRate(dragonGlowFactorTweenType));

            Shader.SetGlobalFloat(globalWhiteDragonStr, Mathf.Lerp(dragonGlowFactorStart, dragonGlowFactorEnd,
                timer.GetEaseRate(dragonGlowFactorTweenType)));
        }

        /// <summary>
        /// Snaps both to the active stage's end.
        /// </summary>
        private void OnDragonGlowFinish(GeneralTimer timer)
        {
            dragonGlowFactor = dragonGlowFactorEnd;
            Shader.SetGlobalFloat(globalWhiteDragonStr, dragonGlowFactorEnd);
        }

        /// <summary>
        /// Loads stage one's values into the active fields read by the update and finish callbacks.
        /// </summary>
        private void OnDragonGlowProc1(GeneralTimer timer)
        {
            dragonGlowFactorStart = dragonGlowFactorStart1;
            dragonGlowFactorEnd = dragonGlowFactorEnd1;
            dragonGlowFactorTweenType = dragonGlowFactorTweenType1;
        }

        /// <summary>
        /// Loads stage two's values; for a punch its end is dragonGlowMinFactor as it was when
        /// PlayDragonGlowPunch ran.
        /// </summary>
        private void OnDragonGlowProc2(GeneralTimer timer)
        {
            dragonGlowFactorStart = dragonGlowFactorStart2;
            dragonGlowFactorEnd = dragonGlowFactorEnd2;
            dragonGlowFactorTweenType = dragonGlowFactorTweenType2;
        }

        #endregion
    }
}
