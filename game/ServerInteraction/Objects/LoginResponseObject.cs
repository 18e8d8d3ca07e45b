using System.Collections.Generic;

namespace ServerInteraction.Objects
{
	/// <summary>
	/// The session id, the player's test group and the server's dollar prices of the in-app products.
	/// </summary>
	public class LoginResponseObject : ResponseObject
	{
		public string sid;
		public int group;
		public Products products;

		public class Products
		{
			/// <summary>
			/// Keyed by the full in-app id.
			/// </summary>
			public Dictionary<string, Product> products;
		}

		public class Product
		{
			public float price;
		}
	}
}
