/*
 * Fixed values reported to the statistics server; DeviceType reads Unity's device model on each
 * access, and FirmwareVersion is always empty.
 */
using UnityEngine;

namespace Statistics.Utility
{
    internal class ServerConstants
    {
		public static string GameProgressVersion = "0";

        public const int MAX_NUMBER_OF_FACEBOOK_IDS_FOR_LEVEL_RESULT_REQUEST = 200;

        public const string CLIENT_VERSION = "1";

		public static string DeviceType
		{
			get
			{
				return SystemInfo.deviceModel;
			}
		}
		
		public static string FirmwareVersion
		{
			get
			{
				return string.Empty;
			}
		}
    }
}
