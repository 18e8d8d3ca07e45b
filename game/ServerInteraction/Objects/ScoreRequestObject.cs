namespace ServerInteraction.Objects
{
	/// <summary>
	/// A finished level or minigame: tier -1 marks a minigame, whose number goes in level.
	/// </summary>
	public class ScoreRequestObject : SerializableObject
	{
		public int tier;
		public int level;
		public int score;
		public int time;
		public int shots;
		public string social_id;
	}
}
