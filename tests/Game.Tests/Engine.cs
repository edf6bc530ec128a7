using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// The engine stand-in is one world per process: every test runs in it, one after another, with saves in a folder of its own.
	/// </summary>
	static class Engine
	{
		static Engine()
		{
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
		}

		public static void Frames(int count)
		{
			PlayerLoop.RunFrames(count);
		}
	}
}
