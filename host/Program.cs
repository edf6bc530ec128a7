// The start: does the engine's part of the first scene. It places MainController on a GameObject and runs the player loop.
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using TelmeLor.Complementary;

static class Program
{
	static int Main(string[] args)
	{
		int frames = -1;
		// A trailing --frames with no value is ignored; -1 means run until Ctrl+C or a quit
		// request.
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--frames")
				frames = int.Parse(args[i + 1]);
		Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "save");
		Screen.width = 1920;
		Screen.height = 1080;
		string hubUrl = Environment.GetEnvironmentVariable("LEADERBOARD_HUB_URL");
		bool stop = false;
		// Cancelling keeps the process alive, so the loop ends on its own and PlayerLoop.Quit
		// still runs.
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };

		MainController main = new GameObject("MainController").AddComponent<MainController>();
		object state = null;
		LeaderboardManager board = null;
		for (int frame = 0; (frames < 0 || frame < frames) && !stop && !PlayerLoop.quitRequested; frame++)
		{
			PlayerLoop.RunFrame();
			// Looked up every frame until a LeaderboardManager exists; once found, the hub URL is
			// set only that once.
			if (hubUrl != null && board == null)
			{
				board = (LeaderboardManager)UnityEngine.Object.FindObjectOfType(typeof(LeaderboardManager));
				if (board != null)
					board._serviceHubUrl = hubUrl;
			}
			if (main.GetFSMRef() != null && !Equals(main.GetFSMRef().GetCurrentStateID(), state))
			{
				state = main.GetFSMRef().GetCurrentStateID();
				Console.WriteLine("frame " + Time.frameCount + ": state " + state);
			}
			Thread.Sleep((int)(PlayerLoop.frameTime * 1000));
		}
		PlayerLoop.Quit();
		return 0;
	}
}
