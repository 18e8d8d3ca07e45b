namespace ServerInteraction.Objects
{
	/// <summary>
	/// Asks for the best scores of the given Facebook ids on one level.
	/// </summary>
	public class FriendResultsRequestObject : SerializableObject
	{
		public int tier;
		public int level;
		public string[] ids;
	}
}
