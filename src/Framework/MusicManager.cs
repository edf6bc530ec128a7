/*
 * MusicPlayer.Instance finds or creates a MusicManager, which is an unchanged AudioManagerUnity.
 */
using UnityEngine;

namespace TelmeLor.Framework {
    public class MusicPlayer : SingletonMonoBase<MusicManager> {
        
    }

    public class MusicManager : AudioManagerUnity {
    }
}
