using UnityEngine;

/// <summary>
/// Generated Wwise IDs. Gameplay code passes these numbers, not names, so a rename in the sound
/// project needs a matching entry here. IDs follow the name alone, so equal names share a value
/// across groups. LOSE is both an event and a trigger, and MUSIC is both a bank and a bus.
/// </summary>
public class AK
{
    #region Events
    /////////////////////////////////////////////////////////////////////////
    /// EVENTS
    #region // EVENTS
    /// <summary>
    /// Custom ID string for public class EVENTS
    /// </summary>
    public class EVENTS
    {
        /// <summary>
        /// Each value must match the event of the same name in the loaded sound banks, or posting
        /// it does nothing.
        /// </summary>
        public static uint BIRDFISHFXSTART = 3363981116U;
        public static uint BIRDFISHFXSTOP = 1269838480U;
        public static uint DEATH = 779278001U;
        public static uint EVOLVEMOBILE = 2955150120U;
        public static uint GAME = 702482391U;
        public static uint HIGHSCORELOOP = 2977459815U;
        public static uint HIGHSCORESTOP = 1416865293U;
        public static uint LOSE = 221232726U;
        public static uint MASTERPAUSE = 2767581599U;
        public static uint MASTERRESUME = 4085675118U;
        public static uint MENUMOVE = 1184221871U;
        public static uint MENUSELECT = 664555880U;
        public static uint MUSICAMBOFF = 48031661U;
        public static uint MUSICAMBON = 2953200609U;
        public static uint PAUSE = 3092587493U;
        public static uint PLAYAMBIENCE = 1765704519U;
        public static uint PLAYAMBIENCEEND = 3733514478U;
        public static uint POWERUPFINAL = 2583447317U;
        public static uint POWERUPMODEL = 3694683846U;
        public static uint POWERUPTRAIL = 1411551113U;
        public static uint RESTART = 1203400786U;
        /// <summary>
        /// Ring sounds run from first to last ring, with a separate cue for failure.
        /// </summary>
        public static uint RING_FAIL = 2519425598U;
        /// <summary>
        /// Ring cues
        /// </summary>
        public static uint RING_FIRST = 102527552U;
        public static uint RING_LAST = 371545130U;
        public static uint RING_SUCCESS = 683133279U;
        public static uint SET_STATE = 2596512161U;
        public static uint STOPAMBIENCE = 3264771457U;
        public static uint SWOOSHBIRD = 3218565701U;
        public static uint SWOOSHFISH = 33437898U;
        public static uint TUTORIAL_SUCCESS = 3954758231U;
        public static uint UNPAUSE = 3412868374U;
    }

    #endregion
    #endregion
    #region States
    /////////////////////////////////////////////////////////////////////////
    /// STATES
    #region // STATES
    /// <summary>
    /// Custom ID string for public class STATES
    /// </summary>
    public class STATES
    {
        /// <summary>
        /// Custom ID string for public class CHALLENGE_LEVELS
        /// </summary>
        public class CHALLENGE_LEVELS
        {
            /// <summary>
            /// A state is set as a group ID paired with one of the state IDs nested under it.
            /// Mixing groups gives no valid state.
            /// </summary>
            public static uint GROUP = 4230708182U;

            /// <summary>
            /// Custom ID string for public class STATE
            /// </summary>
            public class STATE
            {
                public static uint EARTH_START = 3392207150U;
                public static uint FIRE_START = 1712046992U;
                public static uint METAL_START = 3029879639U;
                public static uint WATER_START = 2041589099U;
                public static uint WOOD_START = 2095692507U;
            }
        }

        /// <summary>
        /// Custom ID string for public class CREDITS
        /// </summary>
        public class CREDITS
        {
            /// <summary>
            /// Equal to MENU.STATE.CREDITS, because the two share a name.
            /// </summary>
            public static uint GROUP = 2201105581U;

            /// <summary>
            /// Custom ID string for public class STATE
            /// </summary>
            public class STATE
            {
                public static uint CREDITS_START = 3844965452U;
            }
        }

        /// <summary>
        /// Custom ID string for public class MENU
        /// </summary>
        public class MENU
        {
            /// <summary>
            /// Same value as the MENU state below and the MENU aux bus.
            /// </summary>
            public static uint GROUP = 2607556080U;

            /// <summary>
            /// Custom ID string for public class STATE
            /// </summary>
            public class STATE
            {
                /// <summary>
                /// Menu states reuse names from elsewhere, so CREDITS and DEATH equal the credits
                /// group and the DEATH event.
                /// </summary>
                public static uint CREDITS = 2201105581U;
                public static uint DEATH = 779278001U;
                public static uint EARTH = 3747705955U;
                public static uint FIRE = 2678880713U;
                public static uint LOAD = 523229933U;
                public static uint MENU = 2607556080U;
                public static uint METAL = 2473969246U;
                public static uint WATER = 2654748154U;
                public static uint WOOD = 2058049674U;
            }
        }

        /// <summary>
        /// Custom ID string for public class VIDEOCAPTUREMODE
        /// </summary>
        public class VIDEOCAPTUREMODE
        {
            public static uint GROUP = 3751851921U;

            /// <summary>
            /// Custom ID string for public class STATE
            /// </summary>
            public class STATE
            {
                public static uint MUSCANDAMB = 3829358056U;
                public static uint NOMUSICORAMB = 3111315706U;
            }
        }
    }

    #endregion
    #endregion
    #region Switches
    /////////////////////////////////////////////////////////////////////////
    /// SWITCHES
    #region // SWITCHES
    /// <summary>
    /// Custom ID string for public class SWITCHES
    /// </summary>
    public class SWITCHES
    {
        /// <summary>
        /// Custom ID string for public class ABSORBSWITCH
        /// </summary>
        public class ABSORBSWITCH
        {
            /// <summary>
            /// A switch is set as this group ID plus one value nested below it, per game object.
            /// </summary>
            public static uint GROUP = 1865128962U;

            /// <summary>
            /// Custom ID string for public class SWITCH
            /// </summary>
            public class SWITCH
            {
                /// <summary>
                /// The names are spelled as they are in the sound project, so they must stay that
                /// way to match.
                /// </summary>
                public static uint ABOSRB0 = 3301016838U;
                public static uint ABOSRB3 = 3301016837U;
                public static uint ABOSRB4 = 3301016834U;
                public static uint ABOSRB5 = 3301016835U;
                public static uint ABOSRB6 = 3301016832U;
                public static uint ABOSRB7 = 3301016833U;
                public static uint ABOSRB8 = 3301016846U;
                /// <summary>
                /// Duo+ Absorb
                /// </summary>
                public static uint ABSORB1 = 2327828143U;
                public static uint ABSORB2 = 2327828140U;
            }
        }

        /// <summary>
        /// Custom ID string for public class CHAPTERSECTION
        /// </summary>
        public class CHAPTERSECTION
        {
            public static uint GROUP = 1889998741U;

            /// <summary>
            /// Custom ID string for public class SWITCH
            /// </summary>
            public class SWITCH
            {
                /// <summary>
                /// Chooses the music section for the part of the level being flown.
                /// </summary>
                public static uint LEVELSTART = 3372421815U;
                public static uint OPENAREA = 1669294906U;
                /// <summary>
                /// Tunnels transition from sb and t
                /// </summary>
                public static uint TUNNEL = 3059984139U;
            }
        }

        /// <summary>
        /// Custom ID string for public class LEVEL
        /// </summary>
        public class LEVEL
        {
            /// <summary>
            /// Same value as the LEVEL game parameter, because the two share a name.
            /// </summary>
            public static uint GROUP = 2782712965U;

            /// <summary>
            /// Custom ID string for public class SWITCH
            /// </summary>
            public class SWITCH
            {
                /// <summary>
                /// These values equal the challenge aux busses of the same names.
                /// </summary>
                public static uint CHALLENGE_EARTH = 279140053U;
                public static uint CHALLENGE_FIRE = 3088798843U;
                public static uint CHALLENGE_METAL = 38200908U;
                public static uint CHALLENGE_WATER = 719313192U;
                public static uint CHALLENGE_WOOD = 1761200832U;
            }
        }

        /// <summary>
        /// Custom ID string for public class NINEORNOT
        /// </summary>
        public class NINEORNOT
        {
            public static uint GROUP = 4093563249U;

            /// <summary>
            /// Custom ID string for public class SWITCH
            /// </summary>
            public class SWITCH
            {
                /// <summary>
                /// Two-way switch. One of the pair must be set before the event plays.
                /// </summary>
                public static uint NINE = 1285484693U;
                public static uint NOTNINE = 1758081632U;
            }
        }

        /// <summary>
        /// Custom ID string for public class PLAYRINGORNOT
        /// </summary>
        public class PLAYRINGORNOT
        {
            /// <summary>
            /// Picks between the ring sound and silence, which lets a ring event play without being
            /// heard.
            /// </summary>
            public static uint GROUP = 1380688469U;

            /// <summary>
            /// Custom ID string for public class SWITCH
            /// </summary>
            public class SWITCH
            {
                public static uint RINGSOUND = 2298145864U;
                public static uint SILENCE = 3041563226U;
            }
        }

        /// <summary>
        /// Custom ID string for public class RINGPERCENTTEST
        /// </summary>
        public class RINGPERCENTTEST
        {
            /// <summary>
            /// Selects the first, middle or last ring variant.
            /// </summary>
            public static uint GROUP = 1381948050U;

            /// <summary>
            /// Custom ID string for public class SWITCH
            /// </summary>
            public class SWITCH
            {
                public static uint FIRST = 998496889U;
                public static uint LAST = 489968869U;
                public static uint MIDDLE = 1026627430U;
            }
        }

        /// <summary>
        /// Custom ID string for public class RINGTYPE
        /// </summary>
        public class RINGTYPE
        {
            /// <summary>
            /// Selects the ring pattern variant.
            /// </summary>
            public static uint GROUP = 3497242579U;

            /// <summary>
            /// Custom ID string for public class SWITCH
            /// </summary>
            public class SWITCH
            {
                public static uint CHORD = 32591245U;
                public static uint DUO = 647316947U;
                public static uint RUN = 712161704U;
            }
        }
    }

    #endregion
    #endregion
    #region Game Parameters
    /////////////////////////////////////////////////////////////////////////
    /// GAME PARAMETERS
    #region // GAME_PARAMETERS
    /// <summary>
    /// Custom ID string for public class GAME_PARAMETERS
    /// </summary>
    public class GAME_PARAMETERS
    {
        /// <summary>
        /// Game parameters are set per game object with a float value. The allowed ranges are kept
        /// in the sound project.
        /// </summary>
        public static uint ABSORBCOUNT = 2435323311U;
        public static uint BIRDFISHPROXIMITY = 3132013265U;
        public static uint BIRDHEIGHT = 2732029709U;
        public static uint BIRDSPEED = 2623078581U;
        public static uint FISHHEIGHT = 1012005094U;
        public static uint FISHSPEED = 578918128U;
        /// <summary>
        /// Shares its value with the LEVEL switch group.
        /// </summary>
        public static uint LEVEL = 2782712965U;
        public static uint MUSICVOLUME = 2346531308U;
        public static uint NUMRINGSPASSED = 4111755296U;
        public static uint NUMRINGSPERCENT = 3147565211U;
        public static uint RING_CONFIG = 2514616988U;
        public static uint VOLUMEMUSIC = 3923584592U;
        public static uint VOLUMEREVERB = 1066171339U;
        public static uint VOLUMESFX = 399092848U;
    }

    #endregion
    #endregion
    #region Triggers
    /////////////////////////////////////////////////////////////////////////
    /// TRIGGERS
    #region // TRIGGERS
    /// <summary>
    /// Custom ID string for public class TRIGGERS
    /// </summary>
    public class TRIGGERS
    {
        /// <summary>
        /// Triggers act only on music already playing.
        /// </summary>
        public static uint COLLECTIBLE = 3356756485U;
        /// <summary>
        /// Failed sound
        /// </summary>
        public static uint FAIL = 2596272617U;
        public static uint LOSE = 221232726U;
    }

    #endregion
    #endregion
    #region Banks
    /////////////////////////////////////////////////////////////////////////
    /// BANKS
    #region // BANKS
    /// <summary>
    /// Custom ID string for public class BANKS
    /// </summary>
    public class BANKS
    {
        /// <summary>
        /// INIT must be loaded before the other banks.
        /// </summary>
        public static uint INIT = 1355168291U;
        public static uint MUSIC = 3991942870U;
        public static uint SFX = 393239870U;
    }

    #endregion
    #endregion
    #region Busses
    /////////////////////////////////////////////////////////////////////////
    /// BUSSES
    #region // BUSSES
    /// <summary>
    /// Custom ID string for public class BUSSES
    /// </summary>
    public class BUSSES
    {
        /// <summary>
        /// Bus IDs are used for volume and effect control. MUSIC and SFX equal the banks of the
        /// same names.
        /// </summary>
        public static uint AMBIENCE = 85412153U;
        public static uint MASTER_AUDIO_BUS = 3803692087U;
        public static uint MASTER_SECONDARY_BUS = 805203703U;
        public static uint MUSIC = 3991942870U;
        public static uint ONESHOTS = 3150299886U;
        public static uint REVERB = 348963605U;
        public static uint SFX = 393239870U;
        public static uint TEMP = 3190558387U;
        public static uint TRANSFORM = 1422622395U;
    }

    #endregion
    #endregion
    #region AuxBusses
    /////////////////////////////////////////////////////////////////////////
    /// AUXILIARY BUSSES
    #region // AUXBUSSES
    /// <summary>
    /// Custom ID string for public class AUX_BUSSES
    /// </summary>
    public class AUX_BUSSES
    {
        /// <summary>
        /// The level and end-of-level busses run in counted sets of nine, numbered 01 to 09.
        /// </summary>
        public static uint CHALLENGE_EARTH = 279140053U;
        public static uint CHALLENGE_FIRE = 3088798843U;
        public static uint CHALLENGE_METAL = 38200908U;
        public static uint CHALLENGE_WATER = 719313192U;
        public static uint CHALLENGE_WOOD = 1761200832U;
        public static uint LEVEL_01 = 987635873U;
        public static uint LEVEL_02 = 987635874U;
        public static uint LEVEL_03 = 987635875U;
        public static uint LEVEL_04 = 987635876U;
        public static uint LEVEL_05 = 987635877U;
        public static uint LEVEL_06 = 987635878U;
        public static uint LEVEL_07 = 987635879U;
        public static uint LEVEL_08 = 987635880U;
        public static uint LEVEL_09 = 987635881U;
        public static uint LEVEL_END_01 = 1165785963U;
        public static uint LEVEL_END_02 = 1165785960U;
        public static uint LEVEL_END_03 = 1165785961U;
        public static uint LEVEL_END_04 = 1165785966U;
        public static uint LEVEL_END_05 = 1165785967U;
        public static uint LEVEL_END_06 = 1165785964U;
        public static uint LEVEL_END_07 = 1165785965U;
        public static uint LEVEL_END_08 = 1165785954U;
        public static uint LEVEL_END_09 = 1165785955U;
        public static uint MENU = 2607556080U;
    }

    #endregion
    #endregion
}
