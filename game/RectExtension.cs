using System.Globalization;
using UnityEngine;

public static class RectExtension
{
	/// <summary>
	/// Every digit of the four values, where Rect.ToString rounds them to two decimals.
	/// </summary>
	public static string ToStringExact (this Rect rect)
	{
		return string.Format ("(left:{0}, top:{1}, width:{2}, height:{3})",
			rect.x.ToString ("R", CultureInfo.InvariantCulture),
			rect.y.ToString ("R", CultureInfo.InvariantCulture),
			rect.width.ToString ("R", CultureInfo.InvariantCulture),
			rect.height.ToString ("R", CultureInfo.InvariantCulture));
	}
}
