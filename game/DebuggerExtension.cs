/*
 * Declares an Assert extension on Unity's Debug taking a condition and message.
 */
using UnityEngine;

internal static class DebuggerExtension
{
	public static void Assert(this Debug debug, bool condition, string message)
	{
	}
}
