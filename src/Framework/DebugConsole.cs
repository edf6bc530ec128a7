using UnityEngine;
using System.Collections.Generic;

public enum DebugMessageLevel
{
	NORMAL,
	WARNING,
	ERROR
}

public class DebugMessage
{
	public DebugMessageLevel level;
	public string message;

	public DebugMessage(DebugMessageLevel level, string message)
	{
		this.level = level;
		this.message = message;
	}
}

/// <summary>
/// The log that DebugWindow shows. While isDebugLogEnabled is set, each message is kept in
/// messageQueue and written to the Unity log; otherwise it is dropped.
/// </summary>
public static class DebugConsole
{
	public static bool isDebugLogEnabled = true;

	public static Queue<DebugMessage> messageQueue = new Queue<DebugMessage>();

	public static void Log(string message)
	{
		if (!isDebugLogEnabled)
			return;
		messageQueue.Enqueue(new DebugMessage(DebugMessageLevel.NORMAL, message));
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		if (!isDebugLogEnabled)
			return;
		messageQueue.Enqueue(new DebugMessage(DebugMessageLevel.ERROR, message));
		Debug.LogError(message);
	}
}
