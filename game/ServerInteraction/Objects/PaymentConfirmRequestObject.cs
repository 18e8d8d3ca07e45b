namespace ServerInteraction.Objects
{
	/// <summary>
	/// A store purchase for the server to check: the store's receipt and its signature.
	/// </summary>
	public class PaymentConfirmRequestObject : SerializableObject
	{
		public string product_id;
		public string receipt;
		public string signature;
		public int amount;
	}
}
