/*
 * Routes Wwise sound-engine calls for banks, events, RTPCs, switches, states, triggers, aux sends
 * and positions through one persistent object, reached as AudioManagerWwise.Instance from the
 * singleton base. Each method forwards straight to AkSoundEngine and returns its AKRESULT or
 * playing ID unchanged, so callers must check results themselves. Overloads that omit a GameObject
 * use the manager's own gameObject as the emitter, so sounds posted that way come from wherever
 * the singleton lives. Events posted with callback flags return a playing ID that
 * CancelEventCallback takes to stop further callbacks.
 */
using UnityEngine;

namespace TelmeLor {
    public class AudioManagerWwise : SingletonMonoBase<AudioManagerWwise> {

        #region override
        public override void InitOnce() {
            if (!isInitOnceDone) {
            }
            base.InitOnce();
        }
        public override void Init() {
            base.Init();
        }
        public override void Cleanup() {
            base.Cleanup();
        }
        #endregion

        #region bank management
        /// <summary>
        /// Goes through AkInMemBankLoader rather than AkSoundEngine and appends ".bnk", so bankName
        /// is the bare bank name without an extension.
        /// </summary>
        public AKRESULT LoadBank( string bankName, int poolId = AkSoundEngine.AK_DEFAULT_POOL_ID ) {
            AKRESULT eResult = AkInMemBankLoader.LoadNonLocalizedBank( bankName + ".bnk" );
            return eResult;
        }

        /// <summary>
        /// The ID overload asks AkSoundEngine directly and passes poolId through.
        /// </summary>
        public AKRESULT LoadBank( uint bankID, int poolId = AkSoundEngine.AK_DEFAULT_POOL_ID ) {
            return AkSoundEngine.LoadBank( bankID, poolId );
        }

        public AKRESULT UnloadBank( string bankName ) {
            // IntPtr.Zero fills the engine's memory-pointer argument; the ID overload below does
            // the same.
            System.IntPtr IP = System.IntPtr.Zero;
            return AkSoundEngine.UnloadBank( bankName, IP );
        }

        public AKRESULT UnloadBank( uint bankID ) {
            System.IntPtr IP = System.IntPtr.Zero;
            return AkSoundEngine.UnloadBank( bankID, IP );
        }
        #endregion
        #region post event
        //event id
        public uint PostEvent( uint eventID ) {
            // Emits from the manager's own gameObject, not from any gameplay object; use the
            // overload taking obj to place the sound elsewhere.
            return AkSoundEngine.PostEvent( eventID, gameObject );
        }

        public uint PostEvent( uint eventID, GameObject obj ) {
            return AkSoundEngine.PostEvent( eventID, obj );
        }

        /// <summary>
        /// ORs every AkCallbackType in eventFlags into one bitmask, so two flags A and B yield
        /// (uint)A | (uint)B, and an empty params list yields 0. callbackData is handed back to
        /// eventCallback, and the emitter is the manager's gameObject.
        /// </summary>
        public uint PostEvent( uint eventID, AkCallbackManager.EventCallback eventCallback, object callbackData, params AkCallbackType[] eventFlags ) {
            uint iFlags = 0;
            for ( int iAt = 0 ; iAt < eventFlags.Length ; ++iAt ) {
                iFlags |= ( uint )eventFlags[ iAt ];
            }
            return AkSoundEngine.PostEvent( eventID, gameObject, iFlags, eventCallback, callbackData );
        }

        /// <summary>
        /// Same flag folding as the overload above, but emits from obj.
        /// </summary>
        public uint PostEvent( uint eventID, GameObject obj, AkCallbackManager.EventCallback eventCallback, object callbackData, params AkCallbackType[] eventFlags ) {
            uint iFlags = 0;
            for ( int iAt = 0 ; iAt < eventFlags.Length ; ++iAt ) {
                iFlags |= ( uint )eventFlags[ iAt ];
            }
            return AkSoundEngine.PostEvent( eventID, obj, iFlags, eventCallback, callbackData );
        }

        /// <summary>
        /// Takes the playing ID returned by a PostEvent call and stops callbacks registered for
        /// that playback.
        /// </summary>
        public void CancelEventCallback( uint playingID ) {
            AkSoundEngine.CancelEventCallback( playingID );
        }

        //event name
        public uint PostEvent( string eventName ) {
            // Name-based twin of the ID overload, also emitting from the manager's gameObject.
            return AkSoundEngine.PostEvent( eventName, gameObject );
        }

        public uint PostEvent( string eventName, GameObject obj ) {
            return AkSoundEngine.PostEvent( eventName, obj );
        }


        #endregion
        #region RTPC
        /// <summary>
        /// With no GameObject this sets the RTPC globally, whereas the one-argument ResetRTPCValue
        /// overloads below target the manager's gameObject.
        /// </summary>
        public AKRESULT SetRTPCValue( uint rtpcID, float value ) {
            return AkSoundEngine.SetRTPCValue( rtpcID, value );
        }

        /// <summary>
        /// valueChangeDurationMS and eFadeCurve let the engine ramp to the new value over that many
        /// milliseconds instead of jumping.
        /// </summary>
        public AKRESULT SetRTPCValue( uint rtpcID, float value, GameObject obj, int valueChangeDurationMS, AkCurveInterpolation eFadeCurve ) {
            return AkSoundEngine.SetRTPCValue( rtpcID, value, obj, valueChangeDurationMS, eFadeCurve );
        }

        public AKRESULT SetRTPCValue( string rtpcName, float value ) {
            return AkSoundEngine.SetRTPCValue( rtpcName, value );
        }

        public AKRESULT SetRTPCValue( string rtpcName, float value, GameObject obj, int valueChangeDurationMS, AkCurveInterpolation eFadeCurve ) {
            return AkSoundEngine.SetRTPCValue( rtpcName, value, obj, valueChangeDurationMS, eFadeCurve );
        }

        public AKRESULT ResetRTPCValue( uint rtpcID ) {
            // Resets the value on the manager's gameObject, not globally.
            return AkSoundEngine.ResetRTPCValue( rtpcID, gameObject );
        }

        public AKRESULT ResetRTPCValue( uint rtpcID, GameObject obj, int valueChangeDurationMS, AkCurveInterpolation eFadeCurve ) {
            return AkSoundEngine.ResetRTPCValue( rtpcID, obj, valueChangeDurationMS, eFadeCurve );
        }

        public AKRESULT ResetRTPCValue( string rtpcName ) {
            return AkSoundEngine.ResetRTPCValue( rtpcName, gameObject );
        }

        public AKRESULT ResetRTPCValue( string rtpcName, GameObject obj, int valueChangeDurationMS, AkCurveInterpolation eFadeCurve ) {
            return AkSoundEngine.ResetRTPCValue( rtpcName, obj, valueChangeDurationMS, eFadeCurve );
        }
        #endregion
        #region Switch
        public AKRESULT SetSwitch( string switchGroupName, string switchStateName ) {
            // Switches are per game object, so this sets it only on the manager's gameObject;
            // sounds posted on other objects keep their own switch.
            return AkSoundEngine.SetSwitch( switchGroupName, switchStateName, gameObject );
        }

        public AKRESULT SetSwitch( string switchGroupName, string switchStateName, GameObject obj ) {
            return AkSoundEngine.SetSwitch( switchGroupName, switchStateName, obj );
        }

        public AKRESULT SetSwitch( uint switchGroup, uint switchState ) {
            return AkSoundEngine.SetSwitch( switchGroup, switchState, gameObject );
        }

        public AKRESULT SetSwitch( uint switchGroup, uint switchState, GameObject obj ) {
            return AkSoundEngine.SetSwitch( switchGroup, switchState, obj );
        }
        #endregion
        #region State
        public AKRESULT SetState( uint stateGroup, uint state ) {
            // States are global in Wwise, so neither overload takes a GameObject.
            return AkSoundEngine.SetState( stateGroup, state );
        }

        public AKRESULT SetState( string stateGroupName, string stateName ) {
            return AkSoundEngine.SetState( stateGroupName, stateName );
        }
        #endregion
        #region Trigger
        public AKRESULT PostTrigger( uint triggerID ) {
            // Triggers fire on the manager's gameObject unless obj is given.
            return AkSoundEngine.PostTrigger( triggerID, gameObject );
        }

        public AKRESULT PostTrigger( uint triggerID, GameObject obj ) {
            return AkSoundEngine.PostTrigger( triggerID, obj );
        }

        public AKRESULT PostTrigger( string triggerName ) {
            return AkSoundEngine.PostTrigger( triggerName, gameObject );
        }

        public AKRESULT PostTrigger( string triggerName, GameObject obj ) {
            return AkSoundEngine.PostTrigger( triggerName, obj );
        }
        #endregion
        #region Aux busses
        //manage by each object, function not provided in AkSoundEngine
        /// <param name="values">use new AuxSendValuePair(envId, value) to put in </param>
        public AKRESULT SetGameObjectAuxSendValues( params AuxSendValuePair[] values ) {

            // Builds an AkAuxSendArray sized to the pair count and applies it to the manager's
            // gameObject only. Example: pairs (envA, 0.5f) and (envB, 1f) give a two-entry array
            // and count 2. Null or empty input still makes the call, with a zero-length array and
            // count 0.
            if ( values != null && values.Length > 0 ) {
                AkAuxSendArray sendArray = new AkAuxSendArray( ( uint )values.Length );
                for ( int i = 0 ; i < values.Length ; i++ ) {
                    sendArray.Add( values[ i ].envId, values[ i ].value );
                }
                return AkSoundEngine.SetGameObjectAuxSendValues( gameObject, sendArray, ( uint )values.Length );
            } else {
                AkAuxSendArray sendArray = new AkAuxSendArray( ( uint )0 );
                return AkSoundEngine.SetGameObjectAuxSendValues( gameObject, sendArray, ( uint )0 );
            }
        }

        public AKRESULT SetGameObjectAuxSendValues( GameObject obj, AkAuxSendArray sendValues, uint numSendValues ) {
            // Raw pass-through; numSendValues must match the number of entries held in sendValues.
            return AkSoundEngine.SetGameObjectAuxSendValues( obj, sendValues, numSendValues );
        }
        #endregion
        #region various positions
        public AKRESULT SetMultiplePositions( GameObject obj, AkPositionArray array, ushort count, MultiPositionType type ) {
            // count is how many entries of array to use, and type selects how the engine treats
            // the multiple positions.
            return AkSoundEngine.SetMultiplePositions( obj, array, count, type );
        }

        public AKRESULT SetObjectPosition( GameObject obj, ref Vector3 position, ref Vector3 forward ) {
            // The refs are only read; position and forward are split into six floats for the
            // engine.
            return AkSoundEngine.SetObjectPosition( obj, position.x, position.y, position.z, forward.x, forward.y, forward.z );
        }
        #endregion
    }

    /// <summary>
    /// Holds one aux bus ID and its send level, consumed by the params overload of
    /// SetGameObjectAuxSendValues.
    /// </summary>
    public class AuxSendValuePair {
        public uint envId;
        public float value;

        public AuxSendValuePair( uint envId, float value) {
            this.envId = envId;
            this.value = value;
        }
    }
}
