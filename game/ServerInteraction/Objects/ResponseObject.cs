namespace ServerInteraction.Objects
{
	/// <summary>
	/// What every server answer carries: whether the request was accepted and, if not, why.
	/// </summary>
	public class ResponseObject
	{
		public bool success;
		public string reason;
	}
}
