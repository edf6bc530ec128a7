using UnityEngine;

using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
	public class SystemNotificationHandler
	{
		public SystemNotificationHandler ()
		{
		}
		
		/// <summary>
		/// Call this once. Each call adds the handlers again, so they would fire several times per
		/// notification.
		/// </summary>
		public void Init()
		{
			SystemNotificationCenter.Init();
			SystemNotificationCenter.onExitGameRequest += OnExitGameRequest;
			SystemNotificationCenter.onSystemMenuOpen += OnSystemMenuOpen;
			SystemNotificationCenter.onSystemMenuClosed += OnSystemMenuClosed;
			SystemNotificationCenter.onControllerConnected += OnControllerConnected;
			SystemNotificationCenter.onControllerDisconnected += OnControllerDisconnected;
		}

		public void Update()
		{
			// Must be pumped every frame, or no notification callbacks are raised.
			SystemNotificationCenter.Update();
		}

		private void OnExitGameRequest()
		{
			Application.Quit();
		}

		private void OnSystemMenuOpen()
		{
			// FullPauseGame runs before PauseGame, while closing the menu only calls UnPauseGame.
			SingletonMonoBase<MainController>.Instance.FullPauseGame();
			SingletonMonoBase<MainController>.Instance.PauseGame();
		}

		private void OnSystemMenuClosed()
		{
			SingletonMonoBase<MainController>.Instance.UnPauseGame();
		}

		/// <summary>
		/// Reconnecting does nothing. The player resumes through the normal unpause flow.
		/// </summary>
		private void OnControllerConnected ( int controllerNum )
		{

		}

		private void OnControllerDisconnected ( int controllerNum )
		{
			SingletonMonoBase<MainController>.Instance.PauseGameplay();
		}
	}
}
