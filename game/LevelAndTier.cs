/// <summary>
/// Value pair of a tier and a level, set together by the constructor.
/// </summary>
public struct LevelAndTier 
{ 
	public int tier;
	public int level; 
	
	public LevelAndTier(int tier, int level)
	{
		this.tier = tier;
		this.level = level;
	}
}
