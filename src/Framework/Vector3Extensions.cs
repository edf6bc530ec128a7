/*
 * Mirrors the Vector2 helpers for Vector3: dropping z to get a Vector2, JSON round trips through
 * x, y and z fields, absolute value, sum and formatted text.
 */
using UnityEngine;
using LitJson;
namespace TelmeLor.Framework
{
public static class Vector3Extensions
{
	public static Vector2 ToVector2(this Vector3 vec)
	{
		// Discards z, e.g. (1,2,3) becomes (1,2).
		return new Vector2(vec.x,vec.y);
	}

	public static JSONNode DataToJson(this Vector3 vec)
	{
		JSONClass			jsonClass			=	new JSONClass();
		jsonClass["x"].AsFloat							=	vec.x;
		jsonClass["y"].AsFloat							=	vec.y;
		jsonClass["z"].AsFloat							=	vec.z;
		return jsonClass;
	}
	
	public static Vector3		JsonToData(this Vector3 vec, JSONNode json)
	{
		// Like the Vector2 form, reads only from json and ignores vec.
		return new Vector3(json["x"].AsFloat,json["y"].AsFloat,json["z"].AsFloat);
	}

	public static Vector3 GetAbs(this Vector3 vec)
	{
		Vector3 ret			=	new Vector3(Mathf.Abs(vec.x), Mathf.Abs(vec.y), Mathf.Abs(vec.z));
		return	ret;
	}
		
	public static float		Sum(this Vector3 vec)
	{
		return	vec.x + vec.y + vec.z;
	}

	public static string	ToString(this Vector3 vec, string format)
	{
		return string.Format("({0},{1},{2})",vec.x.ToString(format),vec.y.ToString(format),vec.z.ToString(format));
	}
}
}
