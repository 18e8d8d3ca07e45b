/*
 * Gives server requests this device's identifiers and the current UTC time in whole Unix seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ServerInteraction.Utility
{
	public static class Utility
	{
		static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// The identifiers the server knows this device by.
		/// </summary>
		public static Dictionary<string, string> DeviceIds
		{
			get
			{
				// Built anew on each read, so callers may change it freely.
				Dictionary<string, string> ids = new Dictionary<string, string>();
				ids.Add("device_id", SystemInfo.deviceUniqueIdentifier);
				return ids;
			}
		}

		public static long GetCurrentUnixTimestampSeconds()
		{
			// The cast truncates: 12.9 seconds gives 12.
			return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalSeconds;
		}
	}
}
