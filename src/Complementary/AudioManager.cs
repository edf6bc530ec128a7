/*
 * Routes the game's audio requests through one static facade to the AudioManagerWwise singleton,
 * which is fetched again on each call. Calls are turned into Wwise events, state and switch
 * changes, RTPC values, aux-bus sends for reverb and emitter positions. Init has to run first: it
 * loads the Music and SFX banks, applies the user's saved volumes and posts the game event. A few
 * static flags record whether game music, the two ambience beds and the fish/bird loop are
 * running. Start methods check these flags so that repeated calls do not post the same event
 * twice. PlayLevelMusic chains into the ambience methods and SetReverb, while the menu and load
 * paths tear that level audio down again.
 */
namespace TelmeLor.Complementary
{
	#region INCLUDES

using TelmeLor;
using System.Collections.Generic;
using UnityEngine;

	#endregion

	/// <summary>
	/// All members are static and share one set of flags, so every caller in the game sees and
	/// changes the same audio state. No instance of this class is ever created.
	/// </summary>
	public static class AudioManager
	{
        #region HIGH LEVEL WRAP UP

        /// <summary>
        /// Methods that talk to AudioManagerWwise test this flag first and return without doing
        /// anything when it is false. The shown code never assigns it after its initializer.
        /// </summary>
        private static bool useWwise = true;

        /// <summary>
        /// Set by InitPlay and cleared by StopPlay. The menu, load and level music methods read it
        /// so that the GAME event is posted again only after StopPlay has run.
        /// </summary>
        private static bool isPlaying;
        /// <summary>
        /// Guards PlayAmbience so that a second call while the main ambience is running posts
        /// nothing. StopAmbience clears it.
        /// </summary>
        private static bool isAmbiencePlaying;
        /// <summary>
        /// Guards PlayAmbienceEnd the same way. It is cleared together with isAmbiencePlaying,
        /// because StopAmbience sends a single stop event for both beds.
        /// </summary>
        private static bool isAmbienceEndPlaying;

        public static bool isDragonSpeedOn;
        public static bool isDragonWaterOn;

        private static float dragonSpeed;

        public static bool isFlagOn = true;

        public static bool canHaveDragonTrickSound = true;

        /// <summary>
        /// Keeps the BIRDFISHFXSTART and BIRDFISHFXSTOP events paired. Only a call that changes
        /// this flag posts an event, so repeated starts or stops are ignored.
        /// </summary>
        private static bool isFishBirdSfxOn;

        private static bool isDashOn;
        private static bool isRollOn;

        private static Dictionary<string, string> chapterBankDic
            = new Dictionary<string, string> {
                { "Tutorial", "Level1" },
                { "Chapter 1", "Level1" },
                { "Chapter 2", "Level2" },
                { "Chapter 3", "Level3" },
                { "Chapter 4", "Level4" },
                { "Chapter 5", "Level5" },
                { "Chapter 6", "Level6" },
                { "Chapter 7", "Level7" },
                { "Chapter 8", "Level8" },
                { "Chapter 9", "Level0" },
                { "Water", "ChallengeWater" },
                { "Fire", "ChallengeFire" },
                { "Wood", "ChallengeWood" },
                { "Metal", "ChallengeMetal" },
                { "Earth", "ChallengeEarth" }
        };

        /// <summary>
        /// Loads the banks before anything else, so the events posted a moment later by InitPlay
        /// can find their content. It then pushes the saved music and sound volumes, and finally
        /// starts play, which sets isPlaying.
        /// </summary>
        public static void Init()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.LoadBank("Music", -1);
                SingletonMonoBase<AudioManagerWwise>.Instance.LoadBank("SFX", -1);
                SetSettingsVolume();
                InitPlay();
            }
        }

        /// <summary>
        /// Reads both values from the UserSettings singleton. It can be called again after the user
        /// changes settings to re-apply them. The sound value also drives the reverb volume, as
        /// handled in SetSoundVolume.
        /// </summary>
        public static void SetSettingsVolume()
        {
            SetMusicVolume(SingletonBase<UserSettings>.Instance.audioSettiings.musicVolume);
            SetSoundVolume(SingletonBase<UserSettings>.Instance.audioSettiings.soundVolume);
        }

        /// <summary>
        /// Posts only the PAUSE event and leaves every flag as it is, so isPlaying stays true and
        /// later music calls do not re-post GAME. MasterPause posts a separate pair of events.
        /// </summary>
        public static void Pause()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.PAUSE);
            }
        }

        /// <summary>
        /// Posts UNPAUSE to match Pause. Like Pause, it changes no flag here.
        /// </summary>
        public static void Unpause()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.UNPAUSE);
            }
        }

        public static void LoadCinematic()
        {
            if (useWwise) { }
        }

        public static void UnloadCinematic()
        {
            if (useWwise) { }
        }

        public static void LoadSFX()
        {
            if (useWwise) { }
        }

        public static void LoadMenu()
        {
            if (useWwise) { }
        }

        public static void UnloadMenu()
        {
            if (useWwise) { }
        }

        public static void LoadLevelGeneral()
        {
            if (useWwise) { }
        }

        public static void UnloadLevelGeneral()
        {
            if (useWwise) { }
        }

        public static void LoadLevelBank(string chapterName)
        {
            if (useWwise) { }
        }

        public static void UnloadLevelBank(string chapterName) 
        {
            if (useWwise) { }
        }

        /// <summary>
        /// Posts the DEATH event and clears isPlaying. As a result, the next PlayMenuMusic,
        /// PlayLoadMusic or PlayLevelMusic call posts GAME again through InitPlay. The ambience and
        /// fish/bird flags are not touched here.
        /// </summary>
        public static void StopPlay()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.DEATH);
                isPlaying = false;
            }
        }

        /// <summary>
        /// Does not check isPlaying itself, so calling it directly twice posts GAME twice. The
        /// music entry points guard it with !isPlaying, and Init calls it once.
        /// </summary>
        public static void InitPlay()
        {
            if (useWwise)
            {
                isPlaying = true;
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.GAME);
            }
        }

        /// <summary>
        /// Checks only its own flag. If the ending ambience is playing, StopAmbience ends it and
        /// clears both flags before the main bed starts. Example: after PlayAmbienceEnd, a call
        /// here posts STOPAMBIENCE and then PLAYAMBIENCE. A second call right after that posts
        /// nothing.
        /// </summary>
        public static void PlayAmbience()
        {
            if (useWwise && !isAmbiencePlaying)
            {
                StopAmbience();
                isAmbiencePlaying = true;
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.PLAYAMBIENCE);
            }
        }

        /// <summary>
        /// Mirrors PlayAmbience for the ending bed. A running main ambience is stopped first, so at
        /// most one of the two flags is true after any ambience call.
        /// </summary>
        public static void PlayAmbienceEnd()
        {
            if (useWwise && !isAmbienceEndPlaying)
            {
                StopAmbience();
                isAmbienceEndPlaying = true;
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.PLAYAMBIENCEEND);
            }
        }

        /// <summary>
        /// Posts the stop event even when neither flag is set, so it can be called freely from the
        /// menu and load paths. Both flags are cleared so that either bed can be started again
        /// afterwards.
        /// </summary>
        public static void StopAmbience()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.STOPAMBIENCE);
                isAmbiencePlaying = false;
                isAmbienceEndPlaying = false;
            }
        }

        public static void PlayIntroMovieMusic()
        {
        }

        /// <summary>
        /// Restarts game play if StopPlay ran earlier. It then strips level audio by stopping the
        /// ambience, clearing the reverb and stopping the fish/bird loop, before the MENU state is
        /// set, so the menu does not inherit gameplay sound.
        /// </summary>
        public static void PlayMenuMusic()
        {
            if (useWwise)
            {
                if (!isPlaying)
                {
                    AudioManager.InitPlay();
                }

                AudioManager.StopAmbience();
                AudioManager.ResetReverb();
                AudioManager.StopFishBirdSound();

                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.MENU.GROUP, AK.STATES.MENU.STATE.MENU);
            }
        }

        /// <summary>
        /// Does the same teardown as PlayMenuMusic but selects the LOAD state of the MENU group. It
        /// can therefore be called whether the player comes from the menu or from a level.
        /// </summary>
        public static void PlayLoadMusic()
        {
            if (useWwise)
            {
                if (!isPlaying)
                {
                    AudioManager.InitPlay();
                }

                AudioManager.StopAmbience();
                AudioManager.ResetReverb();
                AudioManager.StopFishBirdSound();

                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.MENU.GROUP, AK.STATES.MENU.STATE.LOAD);
            }
        }

        /// <summary>
        /// Unlike the menu and load paths, it neither restarts play nor stops ambience or reverb.
        /// It sets the credits start state first, then switches the MENU group to its CREDITS
        /// state.
        /// </summary>
        public static void PlayCreditMusic()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.CREDITS.GROUP, AK.STATES.CREDITS.STATE.CREDITS_START);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.MENU.GROUP, AK.STATES.MENU.STATE.CREDITS);
            }
        }

        /// <summary>
        /// Ensures play is running, then applies three independent steps: challenge states and
        /// switch, ambience, and reverb. Example: ("Chapter 3", Main) sets no state and posts
        /// PLAYAMBIENCE, then SetReverb picks LEVEL_03. ("Fire", Dragon) sets no state, starts the
        /// ending ambience and picks CHALLENGE_FIRE.
        /// </summary>
        public static void PlayLevelMusic(string chapterName, LevelMusicState state)
        {
            if (useWwise)
            {
                if (!isPlaying)
                {
                    AudioManager.InitPlay();
                }

                // Only the five challenge names have cases, and each acts only for
                // LevelMusicState.Main. For those, the challenge start state, the matching MENU
                // state and the LEVEL switch are all set. Chapter names, the tutorial, unknown
                // names and non-Main states skip this block entirely.
                switch(chapterName)
                {
                    case "Water":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.CHALLENGE_LEVELS.GROUP, AK.STATES.CHALLENGE_LEVELS.STATE.WATER_START);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.MENU.GROUP, AK.STATES.MENU.STATE.WATER);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetSwitch(AK.SWITCHES.LEVEL.GROUP, AK.SWITCHES.LEVEL.SWITCH.CHALLENGE_WATER);
                                break;
                        }
                        break;
                    case "Fire":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.CHALLENGE_LEVELS.GROUP, AK.STATES.CHALLENGE_LEVELS.STATE.FIRE_START);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.MENU.GROUP, AK.STATES.MENU.STATE.FIRE);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetSwitch(AK.SWITCHES.LEVEL.GROUP, AK.SWITCHES.LEVEL.SWITCH.CHALLENGE_FIRE);
                                break;
                        }
                        break;
                    case "Wood":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.CHALLENGE_LEVELS.GROUP, AK.STATES.CHALLENGE_LEVELS.STATE.WOOD_START);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.MENU.GROUP, AK.STATES.MENU.STATE.WOOD);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetSwitch(AK.SWITCHES.LEVEL.GROUP, AK.SWITCHES.LEVEL.SWITCH.CHALLENGE_WOOD);
                                break;
                        }
                        break;
                    case "Metal":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.CHALLENGE_LEVELS.GROUP, AK.STATES.CHALLENGE_LEVELS.STATE.METAL_START);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.MENU.GROUP, AK.STATES.MENU.STATE.METAL);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetSwitch(AK.SWITCHES.LEVEL.GROUP, AK.SWITCHES.LEVEL.SWITCH.CHALLENGE_METAL);
                                break;
                        }
                        break;
                    case "Earth":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.CHALLENGE_LEVELS.GROUP, AK.STATES.CHALLENGE_LEVELS.STATE.EARTH_START);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetState(AK.STATES.MENU.GROUP, AK.STATES.MENU.STATE.EARTH);
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetSwitch(AK.SWITCHES.LEVEL.GROUP, AK.SWITCHES.LEVEL.SWITCH.CHALLENGE_EARTH);
                                break;
                        }
                        break;
                }

                // Star and Star_Low, and any other state, leave the ambience as it is. Only Main
                // and Dragon choose which bed plays.
                if (state == LevelMusicState.Main)
                {
                    AudioManager.PlayAmbience();
                }
                else if (state == LevelMusicState.Dragon)
                {
                    AudioManager.PlayAmbienceEnd();
                }

                // Always runs, even for names the switch above ignored. SetReverb then falls back
                // to ResetReverb for anything it does not recognise.
                AudioManager.SetReverb(chapterName, state);
            }
        }

        /// <summary>
        /// Chooses one aux bus per call and sends to it at value 1. The tutorial and the challenges
        /// use one bus whatever the state. Chapters 1 to 9 use LEVEL_0n for Main, Star and
        /// Star_Low, and LEVEL_END_0n for Dragon. Example: ("Chapter 2", Dragon) gives
        /// LEVEL_END_02, while ("Chapter 10", Main) matches nothing and resets the reverb.
        /// </summary>
        public static void SetReverb(string chapterName, LevelMusicState state)
        {
            if (useWwise)
            {
                // Records whether any branch picked a bus. Without it, an unmatched name or state
                // would keep the previous level's reverb instead of falling back to ResetReverb.
                bool reverbSet = false;

                switch (chapterName)
                {
                    // The tutorial reuses the Chapter 1 bus and ignores the state, so even Dragon
                    // stays on LEVEL_01 here.
                    case "Tutorial":
                        reverbSet = true;
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_01, 1));
                        break;
                    case "Chapter 1":
                        // Any state value not in this list, such as one outside Main, Star,
                        // Star_Low and Dragon, leaves reverbSet false and ends in ResetReverb. The
                        // same holds for every chapter block below.
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_01, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_01, 1));
                                break;
                        }
                        break;
                    case "Chapter 2":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_02, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_02, 1));
                                break;
                        }
                        break;
                    case "Chapter 3":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_03, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_03, 1));
                                break;
                        }
                        break;
                    case "Chapter 4":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_04, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_04, 1));
                                break;
                        }
                        break;
                    case "Chapter 5":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_05, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_05, 1));
                                break;
                        }
                        break;
                    case "Chapter 6":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_06, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_06, 1));
                                break;
                        }
                        break;
                    case "Chapter 7":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_07, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_07, 1));
                                break;
                        }
                        break;
                    case "Chapter 8":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_08, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_08, 1));
                                break;
                        }
                        break;
                    case "Chapter 9":
                        switch (state)
                        {
                            case LevelMusicState.Main:
                            case LevelMusicState.Star:
                            case LevelMusicState.Star_Low:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_09, 1));
                                break;
                            case LevelMusicState.Dragon:
                                reverbSet = true;
                                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.LEVEL_END_09, 1));
                                break;
                        }
                        break;
                    // The challenge levels ignore the state, so Dragon uses the same bus as Main,
                    // unlike the numbered chapters.
                    case "Water":
                        reverbSet = true;
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.CHALLENGE_WATER, 1));
                        break;
                    case "Fire":
                        reverbSet = true;
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.CHALLENGE_FIRE, 1));
                        break;
                    case "Wood":
                        reverbSet = true;
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.CHALLENGE_WOOD, 1));
                        break;
                    case "Earth":
                        reverbSet = true;
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.CHALLENGE_EARTH, 1));
                        break;
                    case "Metal":
                        reverbSet = true;
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(new AuxSendValuePair(AK.AUX_BUSSES.CHALLENGE_METAL, 1));
                        break;
                }

                // Reached for unknown chapter names and for chapter states with no case. It also
                // runs when chapterName is null, because a string switch matches no case on null.
                if (!reverbSet)
                {
                    AudioManager.ResetReverb();
                }
            }
        }

        /// <summary>
        /// Passes null instead of a bus pair. This is the fallback used by SetReverb for unmatched
        /// input and by the menu and load music paths when level audio is torn down.
        /// </summary>
        public static void ResetReverb()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.SetGameObjectAuxSendValues(null);
            }
        }

        public static void PrepareObstaclePassSound(string chapterName)
        {
        }

        public static void PlayLevel9Skywrite()
        {
        }

        public static void PlayLevel9Silence()
        {
        }

        public static void PlayLevel9Merge()
        {
        }

        public static void PlayLevel9Exit()
        {
        }

        public static void PlayLevel9End()
        {
        }

        /// <summary>
        /// Posts the TUTORIAL_SUCCESS event with no parameters set beforehand.
        /// </summary>
        public static void PlayGreatSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.TUTORIAL_SUCCESS);
            }
        }

        /// <summary>
        /// Sets the ring type switch and all RTPC values before posting RING_SUCCESS, so the event
        /// plays with the values for this ring. Values of state or layerType that are not listed
        /// leave whatever the previous call set. The comparisons are exact: ratio 0 also posts
        /// RING_FIRST, ratio 1 also posts RING_LAST, and 0.5 or 0.999 posts neither extra event.
        /// </summary>
        public static void PlayObstaclePassSound(ObstacleSoundState state, int order, float ratio, SectorType layerType)
        {
            if (useWwise)
            {
                switch (state)
                {
                    case ObstacleSoundState.Green:
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetSwitch(AK.SWITCHES.RINGTYPE.GROUP, AK.SWITCHES.RINGTYPE.SWITCH.CHORD);
                        break;
                    case ObstacleSoundState.BlueOrange:
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetSwitch(AK.SWITCHES.RINGTYPE.GROUP, AK.SWITCHES.RINGTYPE.SWITCH.DUO);
                        break;
                    case ObstacleSoundState.BlueOrangeMulti:
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetSwitch(AK.SWITCHES.RINGTYPE.GROUP, AK.SWITCHES.RINGTYPE.SWITCH.RUN);
                        break;
                }
                // Maps the sector type to RING_CONFIG values: Green to 0, Blue to 1, Orange to 2
                // and None to 3.
                switch (layerType)
                {
                    case SectorType.Green:
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.RING_CONFIG, 0);
                        break;
                    case SectorType.Blue:
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.RING_CONFIG, 1);
                        break;
                    case SectorType.Orange:
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.RING_CONFIG, 2);
                        break;
                    case SectorType.None:
                        SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.RING_CONFIG, 3);
                        break;
                }
                // order is passed as the count of rings passed, and ratio as the fraction of rings
                // passed, in that order, just before the success event.
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.NUMRINGSPASSED, order);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.NUMRINGSPERCENT, ratio);
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.RING_SUCCESS);
                if (ratio == 0)
                {
                    SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.RING_FIRST);
                }
                else if (ratio == 1)
                {
                    SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.RING_LAST);
                }
            }
        }

        /// <summary>
        /// Posts RING_FAIL alone. No switch or RTPC is set, so the last values left by
        /// PlayObstaclePassSound still apply.
        /// </summary>
        public static void PlayObstacleFailedSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.RING_FAIL);
            }
        }

        /// <summary>
        /// Posts the LOSE event. Unlike StopPlay, it leaves isPlaying unchanged.
        /// </summary>
        public static void PlayGameOverSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.LOSE);
            }
        }

        public static void PlayCollectibleSound(CollectibleSizeType type = CollectibleSizeType.Small)
        {
            
        }

        public static void PlayDragonCollectibleSound()
        {
        }

        public static void PlayCatchFishBirdSound()
        {
            if (useWwise)
            {
            }
        }

        public static void ResetDragonPowerUpValue()
        {
        }

        public static void PlayDragonPowerUpSound(float ratio)
        {
        }

        public static void PlayDragonTransformDanceSound()
        {
        }

        public static void PlayDragonTransformExploSound()
        {
        }

        public static void PlayLevelEndExploSound()
        {
        }

        /// <summary>
        /// Posts MENUMOVE each time it is called. No flag limits repeats, so rapid navigation posts
        /// one event per call.
        /// </summary>
        public static void PlayMenuMoveSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.MENUMOVE);
            }
        }

        /// <summary>
        /// Posts MENUSELECT on every call, in the same way as PlayMenuMoveSound.
        /// </summary>
        public static void PlayMenuSelectSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.MENUSELECT);
            }
        }

        public static void PlayStarModeActivateSound()
        {
        }

        public static void PlayStarModeReadySound()
        {
        }

        public static void PlayStarModeFail()
        {
        }

        public static void PlayBoostReadySound()
        {
        }

        public static void PlayBoostActivateSound()
        {
        }

        public static void PlayBoostEndSound()
        {
        }

        /// <summary>
        /// Posts SWOOSHBIRD as a one-shot. It is independent of the fish/bird loop flag.
        /// </summary>
        public static void PlayBirdSwooshSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.SWOOSHBIRD);
            }
        }

        /// <summary>
        /// Posts SWOOSHFISH as a one-shot, the fish counterpart of PlayBirdSwooshSound.
        /// </summary>
        public static void PlayFishSwooshSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.SWOOSHFISH);
            }
        }

        public static void SetDragonHeight(float normalizedHeight)
        {
        }

        public static void SetDragonAngle(float normalizedRotation)
        {
        }

        public static void ToggleDragonSpeed(bool isOn)
        {
        }

        public static void SetDragonSpeed(float normalizedSpeed)
        {
        }

        public static void ToggleDragonWaterTrail(bool isOn)
        {
        }

        public static void SetDragonWaterTrail(float normalizedHeight)
        {
        }

        /// <summary>
        /// The integer level is written directly to the LEVEL RTPC. It is set separately from
        /// PlayLevelMusic, so callers set both.
        /// </summary>
        public static void SetLevelParam(int level)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.LEVEL, level);
            }
        }

        public static void PlayDragonFlapSound()
        {
        }

        public static void PlaySplitEffectSound()
        {
        }

        public static void PlayCreatureSoundOneTime()
        {
        }

        public static void PlayCreatureSoundObject(GameObject source, Vector3 position, Vector3 forward, int number)
        {
        }

        public static void UpdateCreatureSound(GameObject source, Vector3 position, Vector3 forward, int number)
        {
        }

        public static void StopCreatureSound(GameObject source)
        {
        }

        /// <summary>
        /// position and forward are value-type copies local to this method, so passing them by ref
        /// to AudioManagerWwise cannot change the caller's vectors.
        /// </summary>
        public static void SetObjectPosition(GameObject source, Vector3 position, Vector3 forward)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.SetObjectPosition(source, ref position, ref forward);
            }
        }    

        /// <summary>
        /// Posts the event by name on the given object, so its sound follows that object's
        /// position. The overload below takes the numeric event id instead.
        /// </summary>
        public static void Play3DSound(string eventName, GameObject source)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(eventName, source);
            }
        }

        /// <summary>
        /// Posts by numeric event id on the given object, otherwise the same as the name overload.
        /// </summary>
        public static void Play3DSound(uint eventId, GameObject source)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(eventId, source);
            }
        }

        /// <summary>
        /// Posts the event before setting the positions on the same object. count is cast to ushort
        /// without a check. In C#'s default unchecked context, 65536 becomes 0 and -1 becomes
        /// 65535.
        /// </summary>
        public static void Play3DSoundMultiPosition(uint eventId, GameObject source, AkPositionArray array, int count, MultiPositionType type)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(eventId, source);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetMultiplePositions(source, array, (ushort)count, type);
            }
        }

        /// <summary>
        /// Same as the id overload but takes an event name. The same ushort conversion applies to
        /// count.
        /// </summary>
        public static void Play3DSoundMultiPosition(string eventName, GameObject source, AkPositionArray array, int count, MultiPositionType type)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(eventName, source);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetMultiplePositions(source, array, (ushort)count, type);
            }
        }

        /// <summary>
        /// Sets positions only and posts no event. It moves the emitters of a sound already started
        /// with Play3DSoundMultiPosition on the same object, with the same ushort conversion of
        /// count.
        /// </summary>
        public static void Update3DSoundMultiPosition(GameObject source, AkPositionArray array, int count, MultiPositionType type)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.SetMultiplePositions(source, array, (ushort)count, type);
            }
        }

        /// <summary>
        /// Posts the looping high-score event. StopHighScoreSound posts the matching stop event,
        /// and no flag here prevents a second start.
        /// </summary>
        public static void PlayHighScoreSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.HIGHSCORELOOP);
            }
        }

        /// <summary>
        /// Posts HIGHSCORESTOP even if no loop was started.
        /// </summary>
        public static void StopHighScoreSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.HIGHSCORESTOP);
            }
        }

        /// <summary>
        /// Posts POWERUPMODEL. This and the two power-up methods below are plain one-shot posts
        /// with no shared state.
        /// </summary>
        public static void PlayPowerUpModelSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.POWERUPMODEL);
            }
        }

        /// <summary>
        /// Posts POWERUPTRAIL.
        /// </summary>
        public static void PlayPowerUpTrailSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.POWERUPTRAIL);
            }
        }

        /// <summary>
        /// Posts POWERUPFINAL.
        /// </summary>
        public static void PlayPowerupFinalSound()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.POWERUPFINAL);
            }
        }

        public static void PlayPowerDownSound()
        {
        }

        public static void PlayCollectFishBirdSound()
        {
        }

        public static void PlayAbsorbFishBirdSound(int number)
        {
        }

        /// <summary>
        /// Only the first call after a stop posts the start event. All five parameters are zeroed
        /// first, so the loop starts from 0 rather than from the values left by the previous
        /// session.
        /// </summary>
        public static void StartFishBirdSound()
        {
            if (useWwise)
            {
                if (!isFishBirdSfxOn)
                {
                    isFishBirdSfxOn = true;
                    SetFishBirdParams(0, 0, 0, 0, 0);
                    SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.BIRDFISHFXSTART);
                }
            }
        }

        /// <summary>
        /// Posts the stop event only when the loop is on, so the calls from PlayMenuMusic and
        /// PlayLoadMusic are harmless when it was never started.
        /// </summary>
        public static void StopFishBirdSound()
        {
            if (useWwise)
            {
                if (isFishBirdSfxOn)
                {
                    isFishBirdSfxOn = false;
                    SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.BIRDFISHFXSTOP);
                }
            }
        }

        /// <summary>
        /// Writes five RTPCs in one call. greenRatio is fed into BIRDFISHPROXIMITY. The method is
        /// not gated by isFishBirdSfxOn, so values can be set while the loop is off and are then
        /// overwritten with zeros by the next StartFishBirdSound.
        /// </summary>
        public static void SetFishBirdParams(float fishSpeed, float birdSpeed, float fishHeight, float birdHeight, float greenRatio)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.FISHSPEED, fishSpeed);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.BIRDSPEED, birdSpeed);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.FISHHEIGHT, fishHeight);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.BIRDHEIGHT, birdHeight);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.BIRDFISHPROXIMITY, greenRatio);
            }
        }

        public static void StartDragonRollSound(bool isMega)
        {
        }

        public static void StopDragonRollSound()
        {
        }

        public static void StartDragonDashSound()
        {
        }

        public static void StopDragonDashSound()
        {
        }

        /// <summary>
        /// The ratio goes straight to the VOLUMEMUSIC RTPC with no clamping or scaling here.
        /// </summary>
        public static void SetMusicVolume(float ratio)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.VOLUMEMUSIC, ratio);
            }
        }

        /// <summary>
        /// One ratio drives both the SFX and the reverb volume, so reverb is scaled along with
        /// sound effects. Example: 0.5 sets both RTPCs to 0.5.
        /// </summary>
        public static void SetSoundVolume(float ratio)
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.VOLUMESFX, ratio);
                SingletonMonoBase<AudioManagerWwise>.Instance.SetRTPCValue(AK.GAME_PARAMETERS.VOLUMEREVERB, ratio);
            }
        }

        /// <summary>
        /// Chooses between two events rather than setting a value, so each call posts exactly one
        /// of MUSICAMBON or MUSICAMBOFF. The ambience flags are not changed.
        /// </summary>
        public static void SetMusicAndAmbience(bool isOn)
        {
            if (useWwise)
            {
                if (isOn)
                {
                    SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.MUSICAMBON);
                }
                else
                {
                    SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.MUSICAMBOFF);
                }
            }
        }

        /// <summary>
        /// Posts MASTERPAUSE or MASTERRESUME. These are separate from the PAUSE and UNPAUSE events
        /// used by Pause and Unpause, and no flag records which one was sent last.
        /// </summary>
        public static void MasterPause(bool isPause)
        {
            if (useWwise)
            {
                if (isPause)
                {
                    SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.MASTERPAUSE);
                }
                else
                {
                    SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.MASTERRESUME);
                }
            }
        }

        /// <summary>
        /// Posts the EVOLVEMOBILE event once per call.
        /// </summary>
        public static void PlayEvolveMobile()
        {
            if (useWwise)
            {
                SingletonMonoBase<AudioManagerWwise>.Instance.PostEvent(AK.EVENTS.EVOLVEMOBILE);
            }
        }
        #endregion
    }
}
