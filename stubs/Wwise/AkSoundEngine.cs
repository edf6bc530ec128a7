// Stand-in for the Wwise sound engine's AkSoundEngine: plays nothing and keeps what it was told, keyed by Wwise ID (names hash to IDs as in Wwise).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT { AK_Success = 1, AK_Fail = 2 }

public static class AkSoundEngine
{
	public const int AK_DEFAULT_POOL_ID = -1;

	public static bool initialized;
	public static int renderAudioCount;
	public static readonly HashSet<uint> loadedBanks = new HashSet<uint>();
	public static readonly List<(uint eventId, GameObject gameObject)> postedEvents = new List<(uint, GameObject)>();
	public static readonly Dictionary<uint, uint> states = new Dictionary<uint, uint>();
	public static readonly Dictionary<(GameObject gameObject, uint group), uint> switches = new Dictionary<(GameObject, uint), uint>();
	public static readonly Dictionary<uint, float> rtpcValues = new Dictionary<uint, float>();
	public static readonly Dictionary<(GameObject gameObject, uint rtpc), float> objectRtpcValues = new Dictionary<(GameObject, uint), float>();
	public static readonly Dictionary<GameObject, (uint auxBusId, float value)[]> auxSends = new Dictionary<GameObject, (uint, float)[]>();
	public static readonly Dictionary<GameObject, (Vector3 position, Vector3 forward)[]> positions = new Dictionary<GameObject, (Vector3, Vector3)[]>();

	static uint _lastPlayingId;

	// Wwise's ID for a name: 32-bit FNV-1 of the lower-cased name.
	internal static uint ID(string name)
	{
		uint h = 2166136261;
		foreach (char c in name.ToLowerInvariant())
			h = (h * 16777619) ^ (byte)c;
		return h;
	}

	static AKRESULT Result(bool ok)
	{
		return ok ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
	}

	/// <summary>
	/// Always succeeds and ignores poolId. Wwise fails to load a bank ID whose bank file it cannot
	/// find.
	/// </summary>
	public static AKRESULT LoadBank(uint bankID, int poolId)
	{
		loadedBanks.Add(bankID);
		return AKRESULT.AK_Success;
	}

	public static AKRESULT UnloadBank(string bankName, IntPtr memBankPtr)
	{
		return UnloadBank(ID(bankName), memBankPtr);
	}

	public static AKRESULT UnloadBank(uint bankID, IntPtr memBankPtr)
	{
		return Result(loadedBanks.Remove(bankID));
	}

	public static uint PostEvent(uint eventID, GameObject gameObject)
	{
		postedEvents.Add((eventID, gameObject));
		return ++_lastPlayingId;
	}

	public static uint PostEvent(string eventName, GameObject gameObject)
	{
		return PostEvent(ID(eventName), gameObject);
	}

	// Nothing plays, so no event ever ends and the callback is never called.
	public static uint PostEvent(uint eventID, GameObject gameObject, uint flags, AkCallbackManager.EventCallback callback, object cookie)
	{
		return PostEvent(eventID, gameObject);
	}

	public static void CancelEventCallback(uint playingID)
	{
	}

	public static AKRESULT SetRTPCValue(uint rtpcID, float value)
	{
		rtpcValues[rtpcID] = value;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetRTPCValue(string rtpcName, float value)
	{
		return SetRTPCValue(ID(rtpcName), value);
	}

	/// <summary>
	/// The value is stored at once. Wwise ramps to it over valueChangeDurationMS along fadeCurve.
	/// </summary>
	public static AKRESULT SetRTPCValue(uint rtpcID, float value, GameObject gameObject, int valueChangeDurationMS, AkCurveInterpolation fadeCurve)
	{
		if (gameObject == null)
			return SetRTPCValue(rtpcID, value);
		objectRtpcValues[(gameObject, rtpcID)] = value;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetRTPCValue(string rtpcName, float value, GameObject gameObject, int valueChangeDurationMS, AkCurveInterpolation fadeCurve)
	{
		return SetRTPCValue(ID(rtpcName), value, gameObject, valueChangeDurationMS, fadeCurve);
	}

	public static AKRESULT ResetRTPCValue(uint rtpcID, GameObject gameObject)
	{
		objectRtpcValues.Remove((gameObject, rtpcID));
		return AKRESULT.AK_Success;
	}

	public static AKRESULT ResetRTPCValue(string rtpcName, GameObject gameObject)
	{
		return ResetRTPCValue(ID(rtpcName), gameObject);
	}

	public static AKRESULT ResetRTPCValue(uint rtpcID, GameObject gameObject, int valueChangeDurationMS, AkCurveInterpolation fadeCurve)
	{
		return ResetRTPCValue(rtpcID, gameObject);
	}

	public static AKRESULT ResetRTPCValue(string rtpcName, GameObject gameObject, int valueChangeDurationMS, AkCurveInterpolation fadeCurve)
	{
		return ResetRTPCValue(ID(rtpcName), gameObject);
	}

	public static AKRESULT SetSwitch(uint switchGroup, uint switchState, GameObject gameObject)
	{
		switches[(gameObject, switchGroup)] = switchState;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
	{
		return SetSwitch(ID(switchGroup), ID(switchState), gameObject);
	}

	public static AKRESULT SetState(uint stateGroup, uint state)
	{
		states[stateGroup] = state;
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetState(string stateGroup, string state)
	{
		return SetState(ID(stateGroup), ID(state));
	}

	/// <summary>
	/// Nothing records a trigger here. Wwise posts the trigger to the object's interactive music.
	/// </summary>
	public static AKRESULT PostTrigger(uint triggerID, GameObject gameObject)
	{
		return AKRESULT.AK_Success;
	}

	public static AKRESULT PostTrigger(string triggerName, GameObject gameObject)
	{
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetGameObjectAuxSendValues(GameObject gameObject, AkAuxSendArray sends, uint count)
	{
		auxSends[gameObject] = sends.sends.GetRange(0, (int)count).ToArray();
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetObjectPosition(GameObject gameObject, float x, float y, float z, float fx, float fy, float fz)
	{
		positions[gameObject] = new[] { (new Vector3(x, y, z), new Vector3(fx, fy, fz)) };
		return AKRESULT.AK_Success;
	}

	public static AKRESULT SetMultiplePositions(GameObject gameObject, AkPositionArray array, ushort count, System.Enum type)
	{
		positions[gameObject] = array.positions.GetRange(0, count).ToArray();
		return AKRESULT.AK_Success;
	}

	public static AKRESULT RenderAudio()
	{
		renderAudioCount++;
		return AKRESULT.AK_Success;
	}
}
