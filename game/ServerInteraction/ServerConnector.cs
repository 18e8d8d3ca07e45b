using UnityEngine;

namespace ServerInteraction
{
	/// <summary>
	/// Runs the server requests as coroutines. Server makes it on first use and keeps it across
	/// scenes; isDebug makes the request results show in the log.
	/// </summary>
	public class ServerConnector : MonoBehaviour
	{
		public bool isDebug;

		/// <summary>
		/// True while a login request is on its way; other requests wait for its answer.
		/// </summary>
		internal bool loggingIn;
	}
}
