// Stand-in for the Unity engine's player loop and Time: frames run at a fixed time step, driven by the start program or a test, so that a run repeats exactly.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0 or 1 in this stub, unlike Unity, which reports partial progress while the
		/// operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	/// <summary>
	/// Drives frames: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, then the objects destroyed in the frame.
	/// </summary>
	public static class PlayerLoop
	{
		public static float frameTime = 1f / 60f;
		public static bool quitRequested;

		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> destroyQueue = new List<Object>();

		internal static void Register(MonoBehaviour b)
		{
			behaviours.Add(b);
		}

		internal static void QueueDestroy(Object obj)
		{
			destroyQueue.Add(obj);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
				RunFrame();
		}

		/// <summary>
		/// Never sends FixedUpdate and runs no physics step, unlike Unity, which calls FixedUpdate
		/// on its own fixed time step.
		/// </summary>
		public static void RunFrame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = frameTime;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += frameTime;
			Input.BeginFrame();

			MonoBehaviour[] live = Live();
			foreach (MonoBehaviour b in live)
				if (!b.started && Runs(b))
				{
					b.started = true;
					Messages.Invoke(b, "Start", null);
				}
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b))
					Messages.Invoke(b, "Update", null);
			ResumeCoroutines(live, false);
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b))
					Messages.Invoke(b, "LateUpdate", null);
			ResumeCoroutines(live, true);

			Object[] destroyed = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (Object o in destroyed)
				if (o)
					o.DestroyNow();
		}

		/// <summary>
		/// Sends OnApplicationPause(paused) to every behaviour, as the engine does when the app goes to or comes from the background.
		/// </summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in Live())
				Messages.Invoke(b, "OnApplicationPause", paused);
		}

		/// <summary>
		/// Sends OnApplicationQuit to every behaviour, then destroys every object, as the engine does on quitting.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in Live())
				Messages.Invoke(b, "OnApplicationQuit", null);
			foreach (GameObject go in GameObject.all.ToArray())
				if (go && go.transform.parent == null)
					go.DestroyNow();
		}

		static MonoBehaviour[] Live()
		{
			behaviours.RemoveAll(b => b._destroyed);
			return behaviours.ToArray();
		}

		static bool Runs(MonoBehaviour b)
		{
			return !b._destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void ResumeCoroutines(MonoBehaviour[] live, bool endOfFrame)
		{
			foreach (MonoBehaviour mb in live)
			{
				if (mb._destroyed || mb.coroutines.Count == 0)
					continue;
				foreach (Coroutine co in mb.coroutines.ToArray())
					if (!co.done && co.endOfFrame == endOfFrame && Ready(co))
						Step(mb, co);
				mb.coroutines.RemoveAll(c => c.done);
			}
		}

		static bool Ready(Coroutine co)
		{
			if (co.endOfFrame)
				return true;
			if (co.child != null)
				return co.child.done;
			if (co.frame >= Time.frameCount)
				return false;
			if (co.waitFor is WaitForSeconds)
				return Time.time >= co.resumeTime;
			if (co.waitFor is WWW)
				return ((WWW)co.waitFor).isDone;
			if (co.waitFor is AsyncOperation)
				return ((AsyncOperation)co.waitFor).isDone;
			return true;
		}

		internal static void Step(MonoBehaviour owner, Coroutine co)
		{
			co.child = null;
			co.waitFor = null;
			co.endOfFrame = false;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || co.done)
			{
				co.done = true;
				return;
			}
			object y = co.routine.Current;
			co.frame = Time.frameCount;
			if (y is IEnumerator)
				co.child = owner.StartCoroutine((IEnumerator)y);
			else if (y is Coroutine)
				co.child = (Coroutine)y;
			else if (y is WaitForEndOfFrame)
				co.endOfFrame = true;
			else if (y is WaitForSeconds)
				co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			co.waitFor = y;
		}
	}
}
