using System.Collections.Generic;

namespace ServerInteraction.Objects
{
	/// <summary>
	/// Sent once per session to get a session id; the social id is empty unless Facebook is logged in.
	/// </summary>
	public class LoginRequestObject : SerializableObject
	{
		public string uid;
		public Dictionary<string, string> device_ids;
		public string social_id;
		public string bundle_id;
		public string client_version;
		public string platform;
		public string session_number;
	}
}
