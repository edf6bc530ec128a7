/*
 * SoundPlayer.Instance finds or creates a SoundManager, which is an unchanged AudioManagerUnity.
 */
using UnityEngine;

namespace TelmeLor.Framework {
    public class SoundPlayer : SingletonMonoBase<SoundManager> {
        
    }

    public class SoundManager : AudioManagerUnity {
    }
}
