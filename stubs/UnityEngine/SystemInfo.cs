// Stand-in for the Unity engine (SystemInfo): the machine the host runs on, seen as a desktop device.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get { return "Headless stand-in"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }

        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
}
