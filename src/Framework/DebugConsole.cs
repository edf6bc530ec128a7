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
/// The log that DebugWindow shows. Every message is kept in messageQueue; while isDebugLogEnabled
/// is set, it is also written to the Unity log.
/// </summary>
public static class DebugConsole
{
	public static bool isDebugLogEnabled = true;

	public static Queue<DebugMessage> messageQueue = new Queue<DebugMessage>();

	public static void Log(string message)
	{
		messageQueue.Enqueue(new DebugMessage(DebugMessageLevel.NORMAL, message));
		if (isDebugLogEnabled)
			Debug.Log(message);
	}

	public static void LogError(string message)
	{
		messageQueue.Enqueue(new DebugMessage(DebugMessageLevel.ERROR, message));
		if (isDebugLogEnabled)
			Debug.LogError(message);
	}
}
