using System.Collections.Generic;

/// <summary>
/// Helper static class to add additional functionality to Generic lists.
/// </summary>
public static class ListExtension
{
	/// <summary>
	/// Replaces the contents with count copies. Reference types share one object. A negative count
	/// throws.
	/// </summary>
	public static void Fill<T>(this List<T> list, T value, int count)
	{
		list.Clear();
		list.Capacity = count;
		for (var i = 0; i < count; i++)
		{
			list.Add(value);
		}
	}
}
