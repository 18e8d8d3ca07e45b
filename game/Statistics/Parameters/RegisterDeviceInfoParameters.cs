/*
 * Payload that reports the client version, firmware version, device model and bundle name together
 * with the player stars; the constructor copies each argument into the field of the same name.
 */
using System;

namespace Statistics.Parameters
{
    [Serializable]
    internal class RegisterDeviceInfoParameters : StatParameters
    {
        public string client_version;
        public string firmware_version;
        public string device_model;
        public string bundle_name;

        public RegisterDeviceInfoParameters(string client_version,
            string firmware_version, string device_model, string bundle_name,
            int playerStars) : base(playerStars)
        {
            this.client_version = client_version;
            this.firmware_version = firmware_version;
            this.device_model = device_model;
            this.bundle_name = bundle_name;
        }
    }
}
