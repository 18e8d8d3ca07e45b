using System.Collections.Generic;

namespace ServerInteraction.Objects
{
	/// <summary>
	/// Best score by Facebook id; ids without a score on the level are left out.
	/// </summary>
	public class FriendResultsResponseObject : ResponseObject
	{
		public Dictionary<string, int> results;
	}
}
