/*
 * Formatting and component-wise helpers for Vector3.
 */
using UnityEngine;

public static class Vector3Extension
{
	public static string ToNiceString (this Vector3 v)
	{
		return string.Format ("({0}, {1}, {2})", v.x, v.y, v.z);
	}

	/// <summary>
	/// Divides component by component, e.g. (4,6,8) by (2,3,4) gives (2,2,2); if any divisor
	/// component is under 0.00001 in size, it warns and returns v unchanged.
	/// </summary>
	public static Vector3 Div (this Vector3 v, Vector3 v2)
	{
		if (Mathf.Abs (v2.x) < 0.00001f || Mathf.Abs (v2.y) < 0.00001f || Mathf.Abs (v2.z) < 0.00001f) {
			Debug.LogWarning ("Wrong vector3 div: v: " + ToNiceString (v) + " v2:" + ToNiceString (v2));
			return v;
		}
		return new Vector3 (v.x / v2.x, v.y / v2.y, v.z / v2.z);
	}

	/// <summary>
	/// True when all three components match within 0.00001.
	/// </summary>
	public static bool IsUniform (this Vector3 v)
	{
		return Mathf.Abs (v.x - v.y) < 0.00001f
		&& Mathf.Abs (v.y - v.z) < 0.00001f;
	}

}
