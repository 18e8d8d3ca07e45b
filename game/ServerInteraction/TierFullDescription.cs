/*
 * Per-level data holders for tiers, serialized with LitJson. TierLevelPrice pairs an int array
 * with a string array, and TierFullDescription keeps a star-threshold triple and a reward triple
 * for each level. Each class's Create builds a 12-level sample grid.
 */
using System.Globalization;

namespace ServerInteraction
{
	[System.Serializable]
	public class TierLevelPrice
	{
		/// <summary>
		/// The short JSON aliases "n" and "s" map these arrays to compact keys.
		/// </summary>
		[LitJson.JsonAlias("n")]	public int[] intForEachLevel;
		[LitJson.JsonAlias("s")]	public string[] stringForEachLevel;

		public static TierLevelPrice Create()
		{
			TierLevelPrice gridHolder = new TierLevelPrice () {
				intForEachLevel = new int[12],
				stringForEachLevel = new string[12]
			};
			// Values are 1-based; for example, index 0 holds 1 and "string1", and index 11 holds
			// 12 and "string12", using invariant digits.
			for(int levelOrd=0; levelOrd<gridHolder.intForEachLevel.Length; levelOrd++)
			{
				gridHolder.intForEachLevel[levelOrd] = levelOrd+1;
				gridHolder.stringForEachLevel[levelOrd] = "string" + (levelOrd+1).ToString(CultureInfo.InvariantCulture);
			}
			return gridHolder;
		}

		public TierLevelPrice()
		{

		}
	}

	[System.Serializable]
	public class TierFullDescription
	{
		public System.Collections.Generic.List<TierFullDescription.ThreeValue> starForLevel = new System.Collections.Generic.List<ThreeValue>();
		public System.Collections.Generic.List<TierFullDescription.ThreeValue> rewardForStarForLevel = new System.Collections.Generic.List<ThreeValue>();
		
		public static TierFullDescription Create()
		{
			TierFullDescription gridHolder = new TierFullDescription () {
				starForLevel = new System.Collections.Generic.List<ThreeValue>(),
				rewardForStarForLevel = new System.Collections.Generic.List<ThreeValue>()
			};
			// Adds 12 levels, each with thresholds 1000/2000/3000 and rewards 100/200/300.
			for(int levelOrd=0; levelOrd<12; levelOrd++)
			{
				gridHolder.starForLevel.Add(new ThreeValue(1000, 2000, 3000));
				gridHolder.rewardForStarForLevel.Add(new ThreeValue(100, 200, 300));
			}
			return gridHolder;
		}

		public TierFullDescription()
		{
			
		}

		public class ThreeValue
		{
			[LitJson.JsonAlias("v1")]	public int first;
			[LitJson.JsonAlias("v2")]	public int second;
			[LitJson.JsonAlias("v3")]	public int third;
			
			public ThreeValue()
			{
				
			}
			
			public ThreeValue(int f, int s, int t)
			{
				first = f;
				second = s;
				third = t;
			}
			
			/// <summary>
			/// Returns the values in first, second, third order.
			/// </summary>
			public int[] ToArray()
			{
				return new int[]{ first, second, third };
			}
		}
	}
}
