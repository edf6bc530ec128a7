/*
 * Runs the obstacle (disc) stream of one chapter. It picks stages and discs by weighted chance,
 * spawns them ahead of the player system, checks them against the two players each frame, and
 * turns pass or fail results into sound, score, status, life and visual changes. InitOnce must run
 * first to create the lists, timers, generator and effects manager; Initialize then copies the
 * chapter, loads its stage data and sets stage and collectible weights for the start phase. Each
 * unpaused frame, Update caches player positions, recomputes the bounds and resolves collisions;
 * while generating it also checks phase changes, advances stages and spawns on a timer. Game-state
 * switches raised during collision handling are only flagged, and Update carries them out at its
 * end.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using TelmeLor.Framework;

namespace TelmeLor.Complementary {
    public class StageController : SingletonMonoBase<StageController> {
        #region members
        /// <summary>
        /// False until Initialize finds at least one loaded stage; Update, the collision check and
        /// Cleanup do nothing while it is false.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Spawning switch. Update checks it only after collisions, so discs already in flight
        /// still resolve while it is off.
        /// </summary>
        private bool _doGen;
        /// <summary>
        /// Z distance ahead of the player system where new obstacles appear; Initialize also pushes
        /// it to all shaders as _GenDist.
        /// </summary>
        private float _distanceToGen;

        private ObstacleGenerator _obsGenerator;

        // keeps track of obstacles
        private LazyList<ObstacleController> _obstacleList;
        /// <summary>
        /// Holds obstacles that finish during one collision pass; it is filled and emptied within
        /// checkObstacleCollision.
        /// </summary>
        private LazyList<ObstacleController> _obstacleRemoveList = new LazyList<ObstacleController>(); // avoids instantiation

        // obstacle generation
        private ObstacleController _currentObstacle;
        /// <summary>
        /// Z offsets around the player system: the end position lies 1.5 times _playerMinBounds
        /// behind it, and the negative _playerMaxBounds puts the start position behind it too; both
        /// values are also handed to each obstacle's collision check.
        /// </summary>
        private float _playerMinBounds = 20f;
        private float _playerMaxBounds = -10f;
        /// <summary>
        /// Seconds to wait before the next spawn. It starts at the chapter's wait time, is
        /// recomputed after every spawn, and grows by the breath time on an ordered challenge stage
        /// change.
        /// </summary>
        private float _timeBetweenGen;
        /// <summary>
        /// Game time scaled by the obstacle time scale, summed until it passes _timeBetweenGen; any
        /// overshoot is carried over.
        /// </summary>
        private float _timeTillNow;   // tracks time before obstacle should be generated

        // movement percentage variables
        private float _currentObstacleSpeed;  // speed in which the obstacle should move

        // helper periodic params
        private GameplayController _gameplayControllerRef;

        // current chapter data block
        private ChapterData _chapterData;
        private float _xSpeedVal = 0.3f;
        private float _endPosition;
        private float _startPosition;

        // stage control
        private int _currentDiscNo;
        /// <summary>
        /// Number of discs the current stage holds before switchStage runs; 1 while stages are
        /// picked at random.
        /// </summary>
        private int _currentStageMax;
        private int _currentStageIndex;
        /// <summary>
        /// Highest stage index reached so far, raised in switchStage; OnPhaseChange uses it to
        /// decide where stage progress resumes.
        /// </summary>
        private int _maxReachedStage;
        /// <summary>
        /// Disc count saved while the current stage is the highest one reached, so a phase change
        /// can resume that stage at the same disc.
        /// </summary>
        private int _maxReachedDiscNo;      // farthest current stage value that has been reached
        private float _overallDiscNo = 2f; // to take into account beginning 3 stuffs (first disc, first green planet, second disc)
        // stage array
        private LazyList<StageData> _stages;
        /// <summary>
        /// Every chapter stage block in chapter order; generateObstacle reads the rotate speed from
        /// it using the same index it uses for _stages.
        /// </summary>
        private LazyList<StageDataBlock> _stageBlocks;


        // obstacle array
        private LazyList<ObstacleDataBlock> _obstacles;

        // random parameters
        private bool _doRandomStage;
        /// <summary>
        /// Set when a pass raises the rounded score multiplier to a new value other than 1; the
        /// next successful obstacle applies it, and a failure clears it.
        /// </summary>
        private bool _doMultiplierUpdate;

        // storing ZoneData controller parameters probability
        private float[] _stageProbs;   // sum 100
        /// <summary>
        /// Weights for collectible patterns; outside challenge mode, entries outside the current
        /// phase's collectible range are set to zero.
        /// </summary>
        private float[] _collectiblePatternProbs; // sum 100
       

        // planet speeds
        private float _initialSpeed;
        /// <summary>
        /// Absolute obstacle speed, read from the speed curve at _overallDiscNo.
        /// </summary>
        private float _movingSpeed; // the obstacle speed overall

        // collectibles param
        private int _minCollectibleFrequency = 1;
        /// <summary>
        /// Picked once per Initialize, between 1 and the chapter value inclusive, when that value
        /// is positive; otherwise the chapter value is kept as is.
        /// </summary>
        private int _collectibleFrequency;

        // count how many discs passed since last evolution, to determine 
        // collectible generation
        private int _discFrequencyCounter;

        // switch control
        private bool _readyToSwitchToNormal;
        /// <summary>
        /// Flags raised during collision handling and consumed at the end of Update, so the state
        /// switches happen after the obstacle loop has finished.
        /// </summary>
        private bool _readyToSwitchToRetry;
        private bool _readyToSwitchToMainMode;

        // timers
        private GeneralTimer _endTimer;
        private float _timeScale;
        private GeneralTimer _devolveTimer;
        private GeneralTimer _effectColorChangeTimer;
        private GeneralTimer _slowDownTimer;
        private GeneralTimer _speedUpTimer;

        // helpers - GC
        private Vector3 obstaclePos;
        /// <summary>
        /// Per-frame position caches kept as fields; bluePlayerPos and orangePlayerPos are passed
        /// by ref into each collision check.
        /// </summary>
        private Vector3 bluePlayerPos;
        private Vector3 orangePlayerPos;
        private Vector3 playerSystemPos;
        private Color playerSpriteColor = new Color(1f, 1f, 1f, 1f);
        private float playerSystemZ;

        // effect Manager
        private StageEffectsManager _stageEffectsManager;

        #endregion

        #region prop
        // shortcut
        private bool IsChallenge {
            // Reads the copied chapter data, so it is only usable after Initialize has set it.
            get { return _chapterData.chapterType == ChapterType.Challenge; }
        }

        public StageEffectsManager StageEffectsManager {
            get { return _stageEffectsManager; }
        }

        public GameplayController GameplayControllerRef {
            get { return _gameplayControllerRef; }
        }

        public Camera GameplayCamera {
            get { return _gameplayControllerRef.GetGameplayCamera(); }
        }

        public float PlayerSystemSpeed {
            // Falls back to 0 before a gameplay controller is assigned.
            get { return _gameplayControllerRef != null ? _gameplayControllerRef.GetPlayerSystemMoveSpeed() : 0f; }
        }

        public ObstacleGenerator ObstacleGenerator {
            get { return _obsGenerator; }
        }
        #endregion
        #region public
        public CameraSystemController GetCameraSystemController() {
            return _gameplayControllerRef.GetCameraControllerRef();
        }

        #region Setters
        public void SetPassParticles(GameObject bluePrefab, GameObject greenPrefab, GameObject orangePrefab) {
            _stageEffectsManager.SetBlueBurstParticlePrefab(bluePrefab);
            _stageEffectsManager.SetGreenBurstParticlePrefab(greenPrefab);
            _stageEffectsManager.SetOrangeBurstParticlePrefab(orangePrefab);
        }

        public void SetEvolutionPrefab(GameObject evolutionPrefab) {
            _stageEffectsManager.SetEvolutionPrefab(evolutionPrefab);
        }

        public void SetEvolutionTDPrefab(GameObject evolutionTDPrefab) {
            _stageEffectsManager.SetEvolutionTDPrefab(evolutionTDPrefab);
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Must follow InitOnce, since it fills lists created there. It appends to those lists, so
        /// Reset has to run before a second call or earlier stage entries remain. If the chapter
        /// has no stages, or none of its stage names are found in the stage storage, it returns
        /// with _initialized false and Update does nothing.
        /// </summary>
        public void Initialize(GameplayController gameplayRef, ChapterData data) {
            // initially set the ChapterData
            _chapterData = data.Clone() as ChapterData; // deep copy it
            _distanceToGen = _chapterData.genDist;
            // The spawn distance is also published to all shaders as a global float.
            Shader.SetGlobalFloat("_GenDist", _distanceToGen);
            
            _timeTillNow = 0;

            // get ref to helpers
            _gameplayControllerRef = gameplayRef;
            // The first spawn waits this long; the value is read from the passed data, not from
            // the copy.
            _timeBetweenGen = data.generationWaitTime;

            if (_chapterData.stages.Count == 0) {
                _initialized = false;
                return;
            }

            // compute collectible frequency
            _collectibleFrequency = _chapterData.collectibleFrequency;
            if (_chapterData.collectibleFrequency > 0) {
                // Unity's integer Random.Range excludes the upper bound, hence the +1: a chapter
                // value of 4 gives 1, 2, 3 or 4.
                _collectibleFrequency = UnityEngine.Random.Range(_minCollectibleFrequency, _chapterData.collectibleFrequency + 1);
            }

            // Initialize the ZoneData controller probabilities
            _stageProbs = new float[_chapterData.stages.Count];
            // Weights cover every stage here; a non-challenge chapter with a valid start phase
            // replaces them further down with the phase's slice.
            for (int i = 0; i < _chapterData.stages.Count; i++) {
                _stageProbs[i] = _chapterData.stages[i].probability;
            }
            // Initialize the collectible pattern probabilities
            _collectiblePatternProbs = new float[_chapterData.collectibles.Count];
            for (int i = 0; i < _chapterData.collectibles.Count; i++) {
                _collectiblePatternProbs[i] = _chapterData.collectibles[i].probability;
            }

            // add stage data
            for (int i = 0; i < _chapterData.stages.Count; i++) {
                _stageBlocks.Add(_chapterData.stages[i]);
                StageData retrievedData;
                // Only stages whose name resolves in the shared storage reach _stages, while
                // _stageBlocks receives every block.
                if (GameDataCenter.stageDataStorage.TryGetData(_chapterData.stages[i].name, out retrievedData)) {
                    _stages.Add(retrievedData);
                }
            }

            if (_stages.count == 0) {
                _initialized = false;
                return;
            }

            // init stage effects manager
            _stageEffectsManager.Init();
            // Gathers every obstacle block of the loaded stages into _obstacles.
            getAllObstacles();

            _obsGenerator.InitPools();

            _currentDiscNo = 0;
            _currentStageIndex = 0;
            _maxReachedStage = 0;
            _currentStageMax = 0;

            _doRandomStage = false;
            _movingSpeed = 0;
            // The counter restarts at 2, matching the field default, so the speed and
            // generation-time curves start from the same point on each run.
            _overallDiscNo = 2;

            _readyToSwitchToNormal = false;
            _readyToSwitchToRetry = false;
            _readyToSwitchToMainMode = false;

            _initialized = true;

            _doGen = false;

            _discFrequencyCounter = 0;

            _timeScale = 1;

            _doMultiplierUpdate = false;

            // auto start generation for challenge modes
            if (IsChallenge) {
                // Challenge chapters start spawning right away; other chapters wait for an outside
                // call to StartGeneratingObstacles.
                StartGeneratingObstacles();
            }

            // The status phase is set before the check; a start phase out of range leaves the
            // weights covering all stages.
            StatusManager.SetPhase(_chapterData.startPhase);
            if (_chapterData.IsPhaseValid(StatusManager.Phase)) {
                PhaseDataBlock startPhase = _chapterData.phases[StatusManager.Phase];
                if (!IsChallenge) {
                    _maxReachedStage = startPhase.startStage;
                    _currentStageIndex = _maxReachedStage;
                    _maxReachedDiscNo = 0;
                    _currentDiscNo = _maxReachedDiscNo;
                    // The slice holds only the phase's stages, with index 0 standing for
                    // startStage: startStage 2 and endStage 4 give three weights for stages 2, 3
                    // and 4, and later random picks add startStage back.
                    _stageProbs = new float[startPhase.endStage - startPhase.startStage + 1];
                    for (int i = startPhase.startStage; i <= startPhase.endStage; i++) {
                        _stageProbs[i - startPhase.startStage] = _chapterData.stages[i].probability;
                    }
                    // Collectible weights keep their full length; patterns outside the phase range
                    // are zeroed so they carry no weight.
                    for (int i = 0; i < _chapterData.collectibles.Count; i++) {
                        _collectiblePatternProbs[i] = 0;
                    }
                    for (int i = startPhase.startCollectible; i <= startPhase.endCollectible; i++) {
                        _collectiblePatternProbs[i] = _chapterData.collectibles[i].probability;
                    }
                }
            }
            // Tints the shaders and sets the multiplier UI for the bird's current model level.
            setTintColor();
        }
        #endregion

        #region Start/stop generation

        public bool IsGenerating() {
            return _doGen;
        }

        public void StartGeneratingObstacles() {
            if (_doGen) return;
            _doGen = true;
        }

        /// <summary>
        /// Stopping also rewinds the spawn clock to the chapter's initial wait, so a later start
        /// waits that full time before the first spawn.
        /// </summary>
        public void StopGeneratingObstacles() {
            if (!_doGen) return;

            // reset time until
            _doGen = false;
            _timeTillNow = 0;
            _timeBetweenGen = _chapterData != null ? _chapterData.generationWaitTime : 0;
        }

        public void GenerateStage() {
            if (!_initialized) return;
        }

        /// <summary>
        /// Example: with the player system at z 100, the end position is 100 - 20 * 1.5 = 70 and
        /// the start position is 100 + (-10) = 90.
        /// </summary>
        private void updateStartEndPosition() {
            // End bounds
            this._endPosition = this.playerSystemZ - (this._playerMinBounds * 1.5f);

            // Start Bounds
            this._startPosition = this.playerSystemZ + this._playerMaxBounds;
        }
        #endregion

        #region Updates
        // Update is called once per frame
        public void Update() {
            // Nothing runs before a successful Initialize, or while the main controller reports a
            // pause.
            if (!_initialized) return;

            if (SingletonMonoBase<MainController>.Instance.IsPaused()) return;

            // Positions are read once per frame into fields that both the collision check and the
            // obstacle spawn use.
            bluePlayerPos = this._gameplayControllerRef.GetBirdRef().transform.position;
            orangePlayerPos = this._gameplayControllerRef.GetFishRef().transform.position;
            playerSystemPos = this._gameplayControllerRef.GetPlayerSystem().transform.position;
            playerSystemZ = playerSystemPos.z;

            // update bounds
            updateStartEndPosition();

            // check for in-game collision   
            checkObstacleCollision();

            // Generate stuff
            if (!_doGen) return;
            // The phase check runs first so that stage weights and speeds are current before
            // handleStages and the spawn.
            CheckPhaseChange();
            handleStages();
            handleObstacleGeneration();

            // State switching
            if (_readyToSwitchToNormal) {
                // The flag is cleared before switching so the switch happens only once.
                _readyToSwitchToNormal = false;
                (_gameplayControllerRef as ChallengeModeController).GetFSMRef().SwitchState(ChallengeModeController.ChallengeControllerStates.Normal);
            }
            if (_readyToSwitchToMainMode) {
                _readyToSwitchToMainMode = false;
                // After two seconds OnEndTimerEnd starts the end-of-level UI cleanup, and once
                // that finishes the main controller switches to mode select; spawning stops in the
                // meantime.
                _endTimer.Start(timeLimit: 2, finishCallback: OnEndTimerEnd);
                _doGen = false;
            }
            if (_readyToSwitchToRetry) {
                // Raised when lives reach zero; hands control to the challenge controller's end
                // process.
                _readyToSwitchToRetry = false;
                (_gameplayControllerRef as ChallengeModeController).EndProcess();
            }
        }

        /// <summary>
        /// Moves the status phase by at most one step per call. Going up needs the positive combo
        /// to reach the current phase's positiveObstacleCount and cannot happen from the last
        /// phase. Going down is checked only if going up fails; it needs the negative combo to
        /// reach negativeObstacleCount and a phase above 0. Example with four phases: phase 2 with
        /// enough passes moves to phase 3, the last one, which takes the final-evolution call. A
        /// phase out of range leaves everything untouched.
        /// </summary>
        public void CheckPhaseChange() {
            int prevPhase = StatusManager.Phase;
            int extPrevPhase = prevPhase;
            if (prevPhase >= 0 && prevPhase < _chapterData.phases.Count) {
                if (prevPhase < _chapterData.phases.Count - 1 && StatusManager.PosCombo >= _chapterData.phases[prevPhase].positiveObstacleCount) { // increase phase                    
                    StatusManager.SetPhase(++prevPhase); // update phase             
                    if(prevPhase == _chapterData.phases.Count - 1) {
                        DoFinalEvolution(_chapterData.phases[StatusManager.Phase]);
                    } else {
                        // do our evolution starting from extPrevPhase as prevPhase
                        DoEvolution(_chapterData.phases[StatusManager.Phase], _chapterData.phases[extPrevPhase]);
                    }
                    // Runs after every step up, including the step into the final phase.
                    OnPhaseChange();
                } else if (prevPhase > 1 && StatusManager.NegCombo >= _chapterData.phases[prevPhase].negativeObstacleCount) {
                    StatusManager.SetPhase(--prevPhase);
                    OnPhaseChange();
                } else if (prevPhase == 1 && StatusManager.NegCombo >= _chapterData.phases[prevPhase].negativeObstacleCount) {
                    StatusManager.SetPhase(--prevPhase);
                    OnPhaseChange();
                }
            }
        }


        private void DoFinalEvolution(PhaseDataBlock phase) {
            
        }

        private void DoEvolution(PhaseDataBlock currPhase, PhaseDataBlock prevPhase) {
        }

        private void DoDevolution(PhaseDataBlock phase, PhaseDataBlock prevPhase) {
            if (phase.modelState < prevPhase.modelState) {
                _gameplayControllerRef.PlayDevolutionEffectRing();
                _devolveTimer.Start(timeLimit: 1, finishCallback: (GeneralTimer obj) => {
                    _gameplayControllerRef.EvolveDevolveFB(phase, true, false);
                    _gameplayControllerRef.PlayDevolutionEffectParticles();
                });
            } else if (phase.trailState < prevPhase.trailState) {
                _devolveTimer.Start(timeLimit: 1, finishCallback: (GeneralTimer obj) => {
                    _gameplayControllerRef.EvolveDevolveFB(phase, true, false);
                    _gameplayControllerRef.PlayDevolutionEffectParticles();
                });
            }
            _stageEffectsManager.SetMinGlowFactor(0f);
        }

        /// <summary>
        /// Resets obstacle results and refreshes player and obstacle speeds. Outside challenge
        /// mode, with a valid phase, it also rebuilds the weights for the new phase and chooses
        /// where stage progress resumes. Example for a phase covering stages 2 to 4: a highest
        /// reached stage of 1 jumps to stage 2 at disc 0; stage 3 resumes at its saved disc, or
        /// moves to stage 4 at disc 0 if random picking was on; 4 or above picks a random stage
        /// from 2 to 4.
        /// </summary>
        private void OnPhaseChange() {
            StatusManager.ResetObstacleResult();

            _gameplayControllerRef.SetPlayerSystemMoveSpeed();
            RefreshObstacleSpeed();

            if (!IsChallenge) {
                if (_chapterData.IsPhaseValid(StatusManager.Phase)) {
                    PhaseDataBlock currentPhase = _chapterData.phases[StatusManager.Phase];
                    for (int i = 0; i < _chapterData.collectibles.Count; i++) {
                        _collectiblePatternProbs[i] = 0;
                    }
                    for (int i = currentPhase.startCollectible; i <= currentPhase.endCollectible; i++) {
                        _collectiblePatternProbs[i] = _chapterData.collectibles[i].probability;
                    }
                    _stageProbs = new float[currentPhase.endStage - currentPhase.startStage + 1];
                    for (int i = currentPhase.startStage; i <= currentPhase.endStage; i++) {
                        _stageProbs[i - currentPhase.startStage] = _chapterData.stages[i].probability;
                    }
                    // The highest reached stage is the phase's first stage. Progress resumes there
                    // unless random picking was on and the phase has further stages; in that case
                    // it advances one stage and leaves random mode.
                    if (_maxReachedStage == currentPhase.startStage) { //range check                        
                        if (!_doRandomStage) {
                            _currentStageIndex = _maxReachedStage;
                            _currentDiscNo = _maxReachedDiscNo;
                        } else { // do random
                            if (_maxReachedStage == currentPhase.endStage) {
                                _currentStageIndex = _maxReachedStage;
                                _currentDiscNo = _maxReachedDiscNo;
                            } else {
                                _maxReachedStage++;
                                _currentStageIndex = _maxReachedStage;
                                _currentDiscNo = 0;
                                _doRandomStage = false;
                            }
                        }
                    } else if (_maxReachedStage > currentPhase.startStage && _maxReachedStage < currentPhase.endStage) {
                        if (_doRandomStage) {
                            _maxReachedStage++;
                            _currentStageIndex = _maxReachedStage;
                            _currentDiscNo = 0;
                            _doRandomStage = false;
                        } else {
                            _currentStageIndex = _maxReachedStage;
                            _currentDiscNo = _maxReachedDiscNo;
                        }
                    } else if (_maxReachedStage < currentPhase.startStage) {
                        _maxReachedStage = currentPhase.startStage;
                        _currentStageIndex = currentPhase.startStage;
                        _maxReachedDiscNo = 0;
                        _currentDiscNo = 0;
                        _doRandomStage = false;
                    } else { // _maxReachedStage >= currentPhase.endStage
                        // The phase's ordered stages are used up, so a stage is picked at random
                        // from its slice and offset by startStage.
                        _doRandomStage = true;
                        this._currentStageIndex = MathUtil.GetRandomIndex(this._stageProbs) + currentPhase.startStage; // stageProbs has a limited size
                        this._currentDiscNo = 0;
                    }
                }
            }
        }

        // end of game timer calls this
        void OnEndTimerEnd(GeneralTimer obj) {
            // OnUILoadEnd is passed as the completion callback, so the mode switch waits until the
            // UI cleanup is done.
            _gameplayControllerRef.EndLevelUICleanup(OnUILoadEnd);
        }

        private void OnUILoadEnd() {
            SingletonMonoBase<MainController>.Instance.GetFSMRef().SwitchState(MainController.MainControllerStates.ModeSelect);
        }
        #endregion

        #region Update Functions
        /// <summary>
        /// Flattens the obstacle blocks of every loaded stage, in stage order, into _obstacles;
        /// Initialize calls it after _stages is filled.
        /// </summary>
        void getAllObstacles() {
            for (int i = 0; i < _stages.count; i++) {
                for (int j = 0; j < _stages.buffer[i].obstacles.Count; j++) {
                    _obstacles.Add(_stages.buffer[i].obstacles[j]);
                }
            }
        }

        /// <summary>
        /// Returns None when there are no live obstacles, when the oldest one has no layers, or
        /// when its first layer has no sector of the given type.
        /// </summary>
        public SectorPositionType GetTopSectorPositionType(SectorType type) {
            // Naive implementation that checks the first item in the current Sector List
            // of the first item of Obstacle List. Should be enough to check the color
            // of the first obstacle randomly generated.
            if (_obstacleList != null &&
                _obstacleList.count > 0 &&
                _obstacleList.buffer[0].layerControllerList.count > 0) {
                SectorLayerController rootLayer = _obstacleList.buffer[0].layerControllerList.buffer[0];
                if (rootLayer.sectorControllerList.Count > 0) {
                    for (int i = 0; i < rootLayer.sectorControllerList.Count; ++i) {
                        if (rootLayer.sectorControllerList[i].Type == type) {
                            return rootLayer.sectorControllerList[i].GetPositionType();
                        }
                    }
                }
            }
            return SectorPositionType.None;
        }

        // goes to the next stage, handles obstacle generation wait time computation
        private void switchStage() {
            // handleStages calls this once the current stage's disc count is used up; the index
            // first moves to the next stage in order.
            _currentStageIndex++;
            if (!_doRandomStage && IsChallenge) {
                // In challenge mode, a move to an ordered stage adds breath time to the pending
                // wait. Because handleStages runs before handleObstacleGeneration, this lengthens
                // the gap before the new stage's first disc.
                _timeBetweenGen += _chapterData.breathTime;
            }

            // Challenge chapters, and chapters whose phase is out of range, walk the whole stage
            // list; all others stay within the current phase.
            if (IsChallenge || !_chapterData.IsPhaseValid(StatusManager.Phase)) {
                // Once the index passes the last loaded stage, picks become random from then on;
                // before that point the modulo leaves the index unchanged.
                if (this._currentStageIndex >= this._stages.count && !_doRandomStage) {
                    _doRandomStage = true;
                }
                if (!_doRandomStage) {
                    _currentStageIndex = _currentStageIndex % this._stages.count;
                } else { // randomly generate a new stage here
                    // Example: with weights for 5 stages and 5 loaded stages, the picked index
                    // stays between 0 and 4.
                    _currentStageIndex = MathUtil.GetRandomIndex(this._stageProbs) % this._stages.count;
                }
            } else { // non-challenge modes
                PhaseDataBlock phase = _chapterData.phases[StatusManager.Phase];
                // Past the phase's last stage, ordered progress ends and random picking begins.
                if (this._currentStageIndex > phase.endStage && !_doRandomStage) {
                    _doRandomStage = true;
                }
                if (_doRandomStage) {
                    _currentStageIndex = MathUtil.GetRandomIndex(_stageProbs) + phase.startStage; // stageProbs has a limited size and is equal to phase stage but starts at 0
                }
            }

            // Keeps the highest stage reached, which OnPhaseChange and handleStages compare
            // against.
            _maxReachedStage = Mathf.Max(_maxReachedStage, _currentStageIndex);
        }

        /// <summary>
        /// Spawns at most one obstacle per frame, once the accumulated time passes the wait, and
        /// then computes the next wait.
        /// </summary>
        private void handleObstacleGeneration() {
            // generate new obstacle as time passes            
            _timeTillNow += (Time.deltaTime * TimeScaleComplimentary.Instance.GetTimeScale(TimeScales.Obstacle));
            if (this._timeTillNow > this._timeBetweenGen) {
                generateObstacle();
                // Subtracting instead of zeroing keeps the overshoot: a wait of 1.0 with 1.02
                // accumulated leaves 0.02 toward the next spawn.
                this._timeTillNow -= this._timeBetweenGen;

                if (this._currentObstacle == null) {
                    // A failed spawn sets the wait to 0, so another attempt is made on the next
                    // frame that adds any time.
                    _timeBetweenGen = 0;
                    return;
                }
                if (!IsChallenge) {
                    // Non-challenge chapters time the next spawn so that the layer at index count
                    // / 3 (integer division, so 7 layers give index 2) has travelled from its
                    // position to the end position. The divisor adds back the player speed that
                    // RefreshObstacleSpeed subtracted. Example: a layer at z 150, end 70, obstacle
                    // speed 5 and player speed 15 give 80 / 20 = 4 seconds.
                    float currObsPosZFirstPoint = _currentObstacle.transform.position.z + _currentObstacle.layerControllerList.buffer[Mathf.FloorToInt(_currentObstacle.layerControllerList.count / 3)].ZOffset;
                    _timeBetweenGen = (currObsPosZFirstPoint - _endPosition) / (_currentObstacleSpeed + _gameplayControllerRef.GetPlayerSystemMoveSpeed());
                } else {
                    // Challenge chapters read the wait from the generation curve at the running
                    // disc count, add the stage's offset and then pick uniformly in [wait -
                    // genTimeDown, wait + genTimeUp]. Example: curve 2, offset 0.5, down 0.3 and
                    // up 0.2 give a value between 2.2 and 2.7.
                    _timeBetweenGen = _chapterData.generationTimeCurve.Evaluate(_overallDiscNo);
                    _timeBetweenGen += _stages.buffer[_currentStageIndex].genTimeOffset;
                    _timeBetweenGen = UnityEngine.Random.Range(_timeBetweenGen - this._stages.buffer[this._currentStageIndex].genTimeDown, _timeBetweenGen + this._stages.buffer[this._currentStageIndex].genTimeUp);
                    // _endPosition stuff is irrelevant for challenge modes bcs they don't randomize speed value
                }
            }
        }

        // handles disc count
        private void handleStages() {
            // Ordered stages last totalObstacleNum discs; in random mode each pick lasts one disc
            // before switchStage picks again. generateObstacle raises _currentDiscNo, so the
            // switch is seen on the frame after a stage's last disc is spawned.
            _currentStageMax = !this._doRandomStage ? this._stages.buffer[this._currentStageIndex].totalObstacleNum : 1;

            // move on to next stage
            if (_currentDiscNo >= _currentStageMax) {
                _currentDiscNo = 0;
                switchStage();
            }

            // Progress is saved only while on the highest stage reached, so revisiting a lower
            // stage does not overwrite it.
            if (_currentStageIndex == _maxReachedStage) {
                _maxReachedDiscNo = _currentDiscNo;
            }
        }

        // checks if the current obstacle collided with the player
        private void checkObstacleCollision() {
            if (!_initialized) return;
            ObstacleCollisionResult result;

            // Get the position of the sector
            for (int i = 0; i < _obstacleList.count; i++) {
                // Only the first layer's type is read; it names both the pass effect and the layer
                // sound.
                SectorType sectorType = _obstacleList.buffer[i].layerControllerList.buffer[0].type;

                // The obstacle uses the cached player positions and the bounds to decide whether a
                // layer or the whole obstacle resolved this frame.
                result = _obstacleList.buffer[i].CheckCollision(ref bluePlayerPos, ref orangePlayerPos, this.playerSystemZ, this._playerMinBounds, this._playerMaxBounds);

                // check results
                if (result.hasLayerResult) {
                    doLayerResult(result, sectorType);
                    this.StageEffectsManager.PlayPassDiskEffect(sectorType);
                }

                if (result.hasObstacleResult) {
                    // Fail disk effect
                    if (!result.isObstacleSuccess) {
                        // If passed by blue(orange), then it's orange(blue) disk
                        SectorType effectType;
                        // A failed disc is shown in the colour of the side that did not pass: if
                        // blue passed, the orange side failed; if neither passed, green is shown.
                        if (result.bluePassed) {
                            effectType = SectorType.Orange;
                        } else if (result.orangePassed) {
                            effectType = SectorType.Blue;
                        } else {
                            effectType = SectorType.Green;
                        }
                        this.StageEffectsManager.PlayFailEffect(effectType);
                    }
                    // Success disk effect
                    else {
                        this.StageEffectsManager.PlayPassFinalDiskEffect();
                        _gameplayControllerRef.StatusUI.PlayEndDiscEffect();
                    }
                    doCollisionResult(result, _obstacleList.buffer[i]);

                    // The finished obstacle is recycled and only marked for removal, because
                    // removing it from _obstacleList inside this loop would shift the buffer and
                    // skip the next entry.
                    ObstacleController currObsController = _obstacleList.buffer[i];
                    _obstacleList.buffer[i].Recycle(); // recycle our current obstacle
                    _obstacleRemoveList.Add(currObsController); // put it into removal list
                }
            }

            // removes all the removal-marked obstacles outside of loop
            for (int i = 0; i < _obstacleRemoveList.count; i++) {
                _obstacleList.Remove(_obstacleRemoveList.buffer[i]); // this handles recycling
            }

            // clear the removed list (removal list is only managed within this function)
            _obstacleRemoveList.Clear(true);
        }

        #region Printing Functions
        private void printResult(ObstacleCollisionResult result) {
        }
        #endregion

        #region Inner Collision Result
        // the function used to do whatever it is the result tells
        private void doLayerResult(ObstacleCollisionResult result, SectorType layerType) {
            // Both players passing counts as a layer pass; anything else plays the fail sound and
            // sends each player that missed into its Hit state.
            if (result.bluePassed && result.orangePassed) { // A-ok, player passed
                if (result.layerCountThisFrame == 1) {
                    // The chapter's pass sound is prepared only for the first layer passed this
                    // frame, before it is played.
                    AudioManager.PrepareObstaclePassSound(_chapterData.name);
                }

                if (result.isPassGreen) {
                    AudioManager.PlayObstaclePassSound(ObstacleSoundState.Green, result.layerCountThisFrame, result.layerRatio, layerType);
                } else if (result.isMultiLayer) {
                    AudioManager.PlayObstaclePassSound(ObstacleSoundState.BlueOrangeMulti, result.layerCountThisFrame, result.layerRatio, layerType);
                } else {
                    AudioManager.PlayObstaclePassSound(ObstacleSoundState.BlueOrange, result.layerCountThisFrame, result.layerRatio, layerType);
                }

                // update the gameScore appropriately
                if (SingletonMonoBase<ScoreManager>.Instance.IsLayerBased()) {
                    // Layer-based scoring counts each passed layer here; otherwise
                    // doCollisionResult counts once per obstacle, so exactly one of the two paths
                    // scores.
                    updateScoreManager();
                }
            } else { // whelp. game over for this obstacle
                AudioManager.PlayObstacleFailedSound();

                if (!result.bluePassed) {
                    this._gameplayControllerRef.GetBirdController().SwitchState(BirdController.BirdState.Hit);
                }

                if (!result.orangePassed) {
                    this._gameplayControllerRef.GetFishController().SwitchState(FishController.FishState.Hit);
                }
            }
        }

        private void updateScoreManager() {
            // The multiplier is compared before and after the pass; a rise to any value other than
            // 1 flags a multiplier update for the next successful obstacle.
            float prevMultiplier = SingletonMonoBase<ScoreManager>.Instance.RoundedMultiplier;
            StatusManager.UpdateObstaclePassed();
            if (prevMultiplier < SingletonMonoBase<ScoreManager>.Instance.RoundedMultiplier &&
               SingletonMonoBase<ScoreManager>.Instance.RoundedMultiplier != 1) {
                _doMultiplierUpdate = true;
            }
            _gameplayControllerRef.StatusUI.GainCombo(true);
        }

        // Update FB models after disc pass
        private void updateMultiplierChange() {
            // If the score manager accepts an evolution from the bird's current model level, both
            // players evolve and the tint is refreshed; otherwise only the power-up trail sound
            // plays. The UI receives the model level as read after any evolution.
            if (SingletonMonoBase<ScoreManager>.Instance.CheckEvolution(this._gameplayControllerRef.GetBirdController().CurrentModelLevel)) {
                this._gameplayControllerRef.EvolveFB();
                setTintColor();
                AudioManager.PlayEvolveMobile();
            } else {
                AudioManager.PlayPowerUpTrailSound();
            }
            this._gameplayControllerRef.StatusUI.GainMultiplier((int)this._gameplayControllerRef.GetBirdController().CurrentModelLevel);
            this._doMultiplierUpdate = false;
        }

        /// <summary>
        /// Runs half a second after a failure, so the tint follows the devolved model level.
        /// </summary>
        private void onEndColorChangeTimer(GeneralTimer obj) {
            setTintColor();
        }

        private void setTintColor() {
            _effectColorChangeTimer.Reset();
            Color tintColor = SingletonMonoBase<ScoreManager>.Instance.GetTintColor(this._gameplayControllerRef.GetBirdController().CurrentModelLevel);
            Shader.SetGlobalColor("_TinterColor", tintColor);

            // also update the multiplier visual thingy a bit
            if (this._gameplayControllerRef.StatusUI != null) {
                // UI levels start at 0: Level1 maps to 0 and an unmatched level maps to -1.
                this._gameplayControllerRef.StatusUI.SetMultiplierLevel(TranslateModelLevel(this._gameplayControllerRef.GetBirdController().CurrentModelLevel) - 1);
            }
        }

        /// <summary>
        /// Maps Level1 to Level6 onto 1 to 6; any other value gives 0.
        /// </summary>
        private int TranslateModelLevel(PlayerController.ModelLevels modelLevel) {
            switch (modelLevel) {
                case PlayerController.ModelLevels.Level1:
                    return 1;
                case PlayerController.ModelLevels.Level2:
                    return 2;
                case PlayerController.ModelLevels.Level3:
                    return 3;
                case PlayerController.ModelLevels.Level4:
                    return 4;
                case PlayerController.ModelLevels.Level5:
                    return 5;
                case PlayerController.ModelLevels.Level6:
                    return 6;
            }
            return 0;
        }

        private void onSlowDownFinish(GeneralTimer obj) {
            this._speedUpTimer.Start(timeLimit: 0.7f, finishCallback: onSpeedUpEnd, updateCallback: onSpeedUpUpdate);
        }

        private void onSlowDownUpdate(GeneralTimer obj) {
            this._timeScale = Mathf.Lerp(this._timeScale, 0.2f, Time.deltaTime * 2);
            this._gameplayControllerRef.ChangeGameTimeScale(this._timeScale);
        }

        private void onSpeedUpUpdate(GeneralTimer obj) {
            this._timeScale = Mathf.Lerp(this._timeScale, 1f, Time.deltaTime * 3);
            this._gameplayControllerRef.ChangeGameTimeScale(this._timeScale);
        }

        private void onSpeedUpEnd(GeneralTimer obj) {
            this._timeScale = 1;
            this._gameplayControllerRef.ChangeGameTimeScale(this._timeScale);
        }

        // the function used to do whatever it is the result tells
        private void doCollisionResult(ObstacleCollisionResult result, ObstacleController obstacleController) {
            ChallengeModeController chalModeControllerRef = (ChallengeModeController)this._gameplayControllerRef;

            // On success the bird celebrates with a chance of 1 in 2 and the fish with a chance of
            // 1 in 4, since integer Random.Range excludes the upper bound.
            if (result.isObstacleSuccess) { // player passed obstacle
                // randomly switch the birds
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    _gameplayControllerRef.GetBirdController().SwitchState(BirdController.BirdState.Celebrate);
                }

                if (UnityEngine.Random.Range(0, 4) == 0) {
                    _gameplayControllerRef.GetFishController().SwitchState(FishController.FishState.Celebrate);
                }

                // update the gameScore appropriately
                if (!SingletonMonoBase<ScoreManager>.Instance.IsLayerBased()) {
                    updateScoreManager();
                }

                // update the player's visuals accordingly
                if (_doMultiplierUpdate) {
                    // Applies a multiplier rise flagged by updateScoreManager, whichever scoring
                    // mode is in use.
                    updateMultiplierChange();
                }
            } else { // player failed to pass obstacle
                // A failed obstacle fires vibration and shakes the camera. It always breaks combos
                // and devolves both players, whatever the challenge state.
                GameInput.FireEvent(InputEventType.ObstacleVibration);
                // camera will shake a bit from impact
                this._gameplayControllerRef.GetCameraControllerRef().cameraShake.Shake();

                // reduces life by one, and make the player's visual devolve by one (shares same functionality as gameScore decrease)
                if (chalModeControllerRef.GetChallengeControllerState() == ChallengeModeController.ChallengeControllerStates.Normal) {
                    // A life is lost only in Normal state and without invincibility; an active
                    // final-evolution bonus is spent instead of a life.
                    if (!StatusManager.IsInvincible) {
                        if (!StatusManager.FinalEvolutionBonus) {
                            StatusManager.DecreaseLife();
                            this._gameplayControllerRef.StatusUI.DecreaseLife();
                        } else {
                            StatusManager.ResetFinalModeBonus();
                        }
                    }
                } else if (chalModeControllerRef.GetChallengeControllerState() == ChallengeModeController.ChallengeControllerStates.Star) { // failed on star mode, switch to normal
                    // Failing in Star state only flags the return to Normal, which happens at the
                    // end of Update.
                    _readyToSwitchToNormal = true;
                }
                StatusManager.ResetAllCombos();
                this._gameplayControllerRef.StatusUI.ComboBreak();
                this._gameplayControllerRef.DevolveFB();
                _effectColorChangeTimer.Reset();
                // The tint waits 0.5 s so that it is read after the devolve.
                _effectColorChangeTimer.Start(0.5f, finishCallback: onEndColorChangeTimer);
                // Any pending multiplier update is dropped, since the combo has just broken.
                this._doMultiplierUpdate = false;

                // check whether lives reached 0, and act accordingly
                if (StatusManager.Lives <= 0) {
                    // The retry is also deferred to the end of Update.
                    _readyToSwitchToRetry = true;
                }
            }
        }
        #endregion
        #endregion

        #region Helper Functions
        // generates a new obstacle pool based on player's combo
        private void generateObstacle() {
            // generate an obstacle controller
            ObstacleDataBlock obstacleData = this._stages.buffer[this._currentStageIndex].obstacles[UnityEngine.Random.Range(0, this._stages.buffer[this._currentStageIndex].obstacles.Count)];
            // update the obstacle curve
            RefreshObstacleSpeed();

            // The stage's obstacle blocks are picked uniformly by an integer Random.Range over
            // their count. Speed was refreshed just before, so the new disc and every live one
            // move at the curve value for the current disc count.
            _currentObstacle = _obsGenerator.CreateObstacle(obstacleData.name, obstacleData.isRandomStartAngle, obstacleData.isSnap, obstacleData.snapAngle, true);

            // On a failed create nothing is placed and the disc counters do not advance.
            if (_currentObstacle == null) {
                return;
            }

            // set the gameScore position to _distanceToGen away from player system
            obstaclePos = playerSystemPos;
            // The disc is placed _distanceToGen ahead of the player system along z, at the player
            // system's x and y.
            obstaclePos.z += this._distanceToGen;
            _currentObstacle.transform.position = obstaclePos;
            _currentObstacle.SetSpeed(this._currentObstacleSpeed);
            // Rotate speed comes from the stage block at the current stage index.
            _currentObstacle.SetRotateSpeed(this._stageBlocks.buffer[this._currentStageIndex].rotateSpeed);

            // add the gameScore to the _obstacleList
            _obstacleList.Add(_currentObstacle);

            // update stage data -- disc count, overall increment etc
            this._currentDiscNo++;
            // _currentDiscNo drives the stage switch in handleStages; _overallDiscNo feeds both
            // the speed curve and the generation-time curve.
            this._overallDiscNo++;
        }

        // Refresh obstacle speed given obstacle curve on each disc generation
        public void RefreshObstacleSpeed() {
            // Obstacle speed is relative to the moving player system: a curve value of 20 with a
            // player speed of 15 gives each disc a speed of 5. Every live disc is updated, not
            // only new ones.
            _movingSpeed = _gameplayControllerRef.GetObstacleSpeedCurve().Evaluate(this._overallDiscNo);
            _currentObstacleSpeed = _movingSpeed - _gameplayControllerRef.GetPlayerSystemMoveSpeed();

            // REFRESH ALL EXISTING DISCS
            for (int i = 0; i < _obstacleList.count; i++) {
                _obstacleList.buffer[i].SetSpeed(_currentObstacleSpeed);
            }
        }

        // dynamically set distance to gen (in code, not in editor)
        public void SetDistance(float newDistanceToGen) {
            // Affects later spawn positions only; the shader global set in Initialize is not
            // updated here.
            _distanceToGen = newDistanceToGen;
        }

        public override void Cleanup() {
            // Does nothing unless initialized; otherwise hands over to Reset.
            if (!_initialized) return;
            Reset();
        }

        public void CleanupObstacles() {
            // Kept separate from Reset, which leaves the generator's pools alone.
            _obsGenerator.Cleanup();
        }

        public override void InitOnce() {
            // Creation runs only while isInitOnceDone is false; the effects manager comes from
            // GetOrAddComponent on this game object.
            if (!isInitOnceDone) {
                _obsGenerator = new ObstacleGenerator();
                _obsGenerator.InitOnce();
                _stageEffectsManager = gameObject.GetOrAddComponent<StageEffectsManager>();
                _stageEffectsManager.InitOnce();
                InitializeListsArrays();
            }

            base.InitOnce();
        }

        public void Reset() {
            // Live obstacles are recycled before the list is cleared; clearArrays then clears it
            // again, together with the stage lists and timers.
            if (_obstacleList != null) {
                for (int i = 0; i < _obstacleList.count; i++) {
                    _obstacleList.buffer[i].Recycle();
                }
                _obstacleList.Clear(true);
            }

            // Dropping _initialized stops Update and makes Cleanup do nothing until the next
            // successful Initialize.
            _initialized = false;
            _doGen = false;

            clearArrays();

            _stageEffectsManager.Cleanup();

            _currentObstacle = null;

            _currentDiscNo = 0;
            _currentStageIndex = 0;
            _maxReachedStage = 0;
            _currentStageMax = 0;

            _doRandomStage = false;

            _movingSpeed = 0;
            // The disc counter goes back to 2 and the time scale back to 1, matching the values
            // Initialize sets.
            _overallDiscNo = 2;

            _timeScale = 1;
        }

        void InitializeListsArrays() {
            _obstacleList = new LazyList<ObstacleController>();
            _stages = new LazyList<StageData>();
            _stageBlocks = new LazyList<StageDataBlock>();
            _endTimer = new GeneralTimer();
            _devolveTimer = new GeneralTimer();
            _effectColorChangeTimer = new GeneralTimer();
            // The slow-down and speed-up timers are created with useRealTime set, unlike the other
            // timers.
            _slowDownTimer = new GeneralTimer(useRealTime: true);
            _speedUpTimer = new GeneralTimer(useRealTime: true);
            _obstacles = new LazyList<ObstacleDataBlock>();
        }

        /// <summary>
        /// Empties all lists and resets every timer; it relies on InitializeListsArrays having
        /// created them.
        /// </summary>
        void clearArrays() {
            _obstacleList.Clear(true);
            _stages.Clear(true);
            _stageBlocks.Clear(true);
            _endTimer.Reset();
            _obstacles.Clear(true);
            _devolveTimer.Reset();
            _slowDownTimer.Reset();
            _speedUpTimer.Reset();
            _effectColorChangeTimer.Reset();
        }
        #endregion
        #endregion
    }
}
