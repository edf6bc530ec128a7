// Stand-in for the Wwise Unity integration's helper types: callback types, send and position arrays, the in-memory bank loader and the engine initializer.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum AkCallbackType
{
}

public enum AkCurveInterpolation
{
}

public static class AkCallbackManager
{
	public delegate void EventCallback(object cookie, AkCallbackType type, object info);
}

public class AkAuxSendArray
{
	internal readonly List<(uint auxBusId, float value)> sends;

	public AkAuxSendArray(uint count)
	{
		sends = new List<(uint, float)>((int)count);
	}

	public void Add(uint auxBusId, float value)
	{
		sends.Add((auxBusId, value));
	}
}

public class AkPositionArray
{
	internal readonly List<(Vector3 position, Vector3 forward)> positions;

	public AkPositionArray(uint count)
	{
		positions = new List<(Vector3, Vector3)>((int)count);
	}

	public void Add(Vector3 position, Vector3 forward)
	{
		positions.Add((position, forward));
	}

	public void Update(int index, Vector3 position, Vector3 forward)
	{
		positions[index] = (position, forward);
	}
}

public static class AkInMemBankLoader
{
	/// <summary>
	/// Reads no file and only records the ID of the file's name. Wwise's loader reads the bank into
	/// memory.
	/// </summary>
	public static AKRESULT LoadNonLocalizedBank(string bankFile)
	{
		return AkSoundEngine.LoadBank(AkSoundEngine.ID(Path.GetFileNameWithoutExtension(bankFile)), AkSoundEngine.AK_DEFAULT_POOL_ID);
	}
}

public class AkGlobalSoundEngineInitializer : MonoBehaviour
{
	public void InitOnce()
	{
		AkSoundEngine.initialized = true;
	}
}
