/*
 * Static hub of game-wide notification events for exit requests, system menu state and controller
 * connection by index. As events, they can be raised only inside this class, and its Init and
 * Update do nothing.
 */
using System;
using UnityEngine;

namespace TelmeLor.Framework
{
    public static class SystemNotificationCenter
    {
        #region member variables

        public static event Action onExitGameRequest;

        public static event Action onSystemMenuOpen;

        public static event Action onSystemMenuClosed;

        public static event Action<int> onControllerConnected;

        public static event Action<int> onControllerDisconnected;

        #endregion member variables

        #region monobehaviour methods

        public static void Init()
        {
        }

        public static void Update()
        {
        }

        #endregion monobehaviour methods
    }
}
