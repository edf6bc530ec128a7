/*
 * Adds Vector2 helpers for converting to Vector3, JSON round trips through x and y fields,
 * component-wise absolute value, component sum and formatted text.
 */
using UnityEngine;
using LitJson;

namespace TelmeLor.Framework
{
public static class Vector2Extensions
{
	/// <summary>
	/// Set z of vector2 to get vector3.
	/// </summary>
	/// <param name="vec">Vec.</param>
	/// <param name="z">Z.</param>
	public static Vector3 ToVector3(this Vector2 vec, float z = 0)
	{
		return new Vector3(vec.x,vec.y,z);
	}

	public static JSONNode DataToJson(this Vector2 vec)
	{
		JSONClass			jsonClass			=	new JSONClass();
		jsonClass["x"].AsFloat							=	vec.x;
		jsonClass["y"].AsFloat							=	vec.y;
		return jsonClass;
	}
	
	/// <summary>
	/// The receiver vec is ignored; the result comes only from the JSON, so callers must assign the
	/// return value.
	/// </summary>
	public static Vector2		JsonToData(this Vector2 vec, JSONNode json)
	{
		return new Vector2(json["x"].AsFloat,json["y"].AsFloat);
	}

	public static Vector2 GetAbs(this Vector2 vec)
	{
		Vector2 ret			=	new Vector2(Mathf.Abs(vec.x), Mathf.Abs(vec.y));
		return	ret;
	}

	public static float		Sum(this Vector2 vec)
	{
		return	vec.x + vec.y;
	}

	public static string	ToString(this Vector2 vec, string format)
	{
		// Applies format to each component, e.g. "F1" on (1.5,2) gives (1.5,2.0).
		return string.Format("({0},{1})",vec.x.ToString(format),vec.y.ToString(format));
	}
}
}
