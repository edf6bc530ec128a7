using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TelmeLor.Complementary;
using TelmeLor.Framework.Networking;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// LeaderboardManager against the score-server stand-in (stubs/LeaderboardServer) run in this process, signed in as the
	/// Facebook stand-in user.
	/// </summary>
	public class LeaderboardTests
	{
		/// <summary>
		/// The signed-in user posts this score and the friend posts one less, so the user ranks
		/// first and the friend second.
		/// </summary>
		const int Score = 9000000;
		/// <summary>
		/// This stays 0 until LogIn first starts the server; every later test in the process then
		/// reuses the same port.
		/// </summary>
		static int _port;

		[Fact]
		public void LoginPostsTheScoreAndFetchFillsTheChapterTables()
		{
			string id = FB.standInId, firstName = FB.standInFirstName, lastName = FB.standInLastName;
			try
			{
				(FB.standInId, FB.standInFirstName, FB.standInLastName) = ("200", "Ann", "Lee");
				LogIn().PostScore("Water", Score - 1);
				Assert.True(RunUntil(() => FCWebRequest.Instance.NumberOfRequestsInProgress == 0, 10));
				(FB.standInId, FB.standInFirstName, FB.standInLastName) = (id, firstName, lastName);
				// With "200" in the friend list, the later fetch ranks that player among the
				// user's friends.
				FB.standInFriends.Add(("200", "Ann", "Lee"));

				LeaderboardManager manager = LogIn();
				manager.PostScore("Water", Score);
				Assert.True(RunUntil(() => FCWebRequest.Instance.NumberOfRequestsInProgress == 0, 10));
				manager.FetchDataFromOTG();
				Assert.True(RunUntil(() => !manager.IsFetchingData(), 10));

				Leaderboard water = manager.GetLeaderboard("Water");
				Assert.Equal(Score, water.GlobalHighScore);
				// The expected rows are (own id, "first last", 9000000, 1, 1) and ("200", "Ann
				// Lee", 8999999, 2, 2), so the display name is first and last name joined by a
				// space.
				Assert.Equal(new[] { (id, firstName + " " + lastName, Score, 1, 1), ("200", "Ann Lee", Score - 1, 2, 2) },
					water.Friends.Select(p => (p.playerid, p.displayName, p.score, p.rankGlobal, p.rankAmongFriends)));
				Assert.Equal((Score, 1, 1), (water.OwnInfo.score, water.OwnInfo.rankGlobal, water.OwnInfo.rankAmongFriends));
			}
			finally
			{
				(FB.standInId, FB.standInFirstName, FB.standInLastName) = (id, firstName, lastName);
				FB.standInFriends.Remove(("200", "Ann", "Lee"));
				FB.Logout();
			}
		}

		[Fact]
		public void ZeroIsNotPostedAndAHungRequestTimesOut()
		{
			// The manager's own handler is saved here so the finally block can put it back after
			// the test swaps in its capture.
			LeaderboardManager.LeaderboardErrorDelegate onError = null;
			// Port 0 lets the OS pick a free port. The listener takes the connection but never
			// answers, so the request can only end by timing out.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			try
			{
				LeaderboardManager manager = LogIn();
				onError = manager.OnError;
				// A score of zero starts no request, so nothing is in progress right after the
				// call.
				manager.PostScore("Water", 0);
				Assert.Equal(0, FCWebRequest.Instance.NumberOfRequestsInProgress);

				string error = null;
				bool answered = false;
				manager.OnError = e => error = e;
				silent.Start();
				Engine.Frames(1);
				FCWebRequest.Instance.Get("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", w => answered = true);
				Assert.True(RunUntil(() => error != null, 10));
				Assert.Equal("Timed out", error);
				// A timed-out request never runs its callback; only OnError hears of it.
				Assert.False(answered);
				Assert.Equal(0, FCWebRequest.Instance.NumberOfRequestsInProgress);
				Assert.False(manager.IsFetchingData());
			}
			finally
			{
				silent.Stop();
				LeaderboardManager.Instance.OnError = onError;
				FB.Logout();
			}
		}

		[Fact]
		public void APostSendsAnAccentedBodyAsUtf8()
		{
			Engine.Boot();
			string url = "http://127.0.0.1:" + FreePort() + "/";
			HttpListener server = new HttpListener();
			server.Prefixes.Add(url);
			server.Start();
			try
			{
				var received = server.GetContextAsync();
				bool answered = false;
				FCWebRequest.Instance.Post(url, "Zoë", w => answered = true);
				Assert.True(RunUntil(() => received.IsCompleted, 10));
				// ReadBytes(16) stops at the end of the body, so this compares exact bytes: "ë" is
				// two bytes in UTF-8, giving four bytes in all.
				Assert.Equal(Encoding.UTF8.GetBytes("Zoë"), new BinaryReader(received.Result.Request.InputStream).ReadBytes(16));
				// Closing the response lets the client's request complete, and only then does its
				// callback run.
				received.Result.Response.Close();
				Assert.True(RunUntil(() => answered, 10));
			}
			finally
			{
				server.Stop();
			}
		}

		static LeaderboardManager LogIn()
		{
			Engine.Boot();
			// The server thread is started only once per process.
			if (_port == 0)
			{
				_port = FreePort();
				new Thread(() => LeaderboardServer.Program.Main(new[] { _port.ToString() })) { IsBackground = true }.Start();
				// Main runs on a background thread, so this waits up to 5 seconds for the port to
				// appear among the machine's active TCP listeners.
				Assert.True(SpinWait.SpinUntil(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == _port), 5000));
			}
			LeaderboardManager manager = LeaderboardManager.Instance;
			// The hub URL is swapped only around Login and restored right after, so later code
			// sees the manager's earlier value.
			string hubUrl = manager._serviceHubUrl;
			manager._serviceHubUrl = "http://127.0.0.1:" + _port + "/titles/game/domains";
			Engine.Frames(1);
			manager.Login();
			manager._serviceHubUrl = hubUrl;
			Assert.True(RunUntil(() => manager.isOTGLoggedIn && !manager.IsFetchingData(), 10));
			return manager;
		}

		static int FreePort()
		{
			// Binding to port 0 asks the OS for a free loopback port, which is then released for
			// the caller to use.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>
		/// Runs frames until done, sleeping a little each frame: requests are real HTTP and their time-out is wall-clock.
		/// </summary>
		static bool RunUntil(Func<bool> done, double seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < seconds)
			{
				PlayerLoop.RunFrame();
				Thread.Sleep(1);
			}
			// Checking once more after the loop lets a condition met on the last frame still count
			// as success.
			return done();
		}
	}
}
