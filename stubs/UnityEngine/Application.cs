// Stand-in for the Unity engine's Application, Screen, SystemInfo, QualitySettings and Handheld: settings the start program and tests set; the device parts only log.
using System;
using System.IO;

namespace UnityEngine
{
	public enum ScreenOrientation { LandscapeLeft = 3, Landscape = 3 }
	public enum FullScreenMovieControlMode { Full = 0 }
	public enum FullScreenMovieScalingMode { None = 0 }

	public static class Application
	{
		static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");

		public static int targetFrameRate = -1;
		public static bool isPlaying { get { return true; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		/// <summary>
		/// Read-only in Unity; here it can be set, and setting it reloads PlayerPrefs.
		/// </summary>
		public static string persistentDataPath
		{
			get { return _persistentDataPath; }
			set
			{
				_persistentDataPath = value;
				PlayerPrefs.Reload();
			}
		}

		/// <summary>
		/// Only raises a flag here; Unity ends the player.
		/// </summary>
		public static void Quit()
		{
			PlayerLoop.quitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			Debug.Log("Scene " + levelName + " is not part of this build; nothing is loaded.");
			return new AsyncOperation { isDone = true };
		}
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
		public static float dpi = 0f;
		public static bool fullScreen;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		public static bool supportsVibration { get { return true; } }
		public static bool supportsImageEffects { get { return false; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Movie " + path + " is not played: the movies are not part of this build.");
			return false;
		}

		public static void Vibrate()
		{
			Debug.Log("Vibrate");
		}
	}
}
