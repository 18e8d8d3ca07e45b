using LitJson;

namespace ServerInteraction.Objects
{
	/// <summary>
	/// Base of everything sent to the game server: written as JSON over its public fields, each
	/// [JsonAlias] field under its alias.
	/// </summary>
	public class SerializableObject
	{
		public string Serialize()
		{
			return JsonMapper.ToJson(this);
		}
	}
}
