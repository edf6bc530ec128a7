using System.IO;
using TelmeLor;
using TelmeLor.Complementary;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// The engine stand-in is one world per process: every test runs in it, one after another, with saves in a folder of
	/// its own. Boot starts the game as host/ does and then runs the start-up steps that the boot screen runs.
	/// </summary>
	static class Engine
	{
		public static readonly string obbFile;
		public static bool obbBeforeStart, obbAfterStart;
		public static MainController.MainControllerStates stateAtInit;
		public static int framesToInit;
		static MainController _main;

		static Engine()
		{
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
			obbFile = Path.Combine(Application.persistentDataPath, "obb", "main.1.game.obb");
		}

		public static MainController Boot()
		{
			if (_main != null)
				return _main;
			obbBeforeStart = File.Exists(obbFile);
			MainController main = new GameObject("MainController").AddComponent<MainController>();
			while (!main.isInit && framesToInit < 600)
			{
				PlayerLoop.RunFrame();
				framesToInit++;
			}
			obbAfterStart = File.Exists(obbFile);
			stateAtInit = main.GetFSMRef().GetCurrentStateID();
			main.StepInit_1();
			main.StepInit_2();
			main.StepInit_3();
			return _main = main;
		}

		public static void Frames(int count)
		{
			PlayerLoop.RunFrames(count);
		}
	}
}
