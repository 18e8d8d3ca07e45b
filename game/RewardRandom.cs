/*
 * Inspector data for one chest rank, holding inclusive coin and ability ranges and a
 * collection-item chance, which GenerateReward reads.
 */
using System;

[Serializable]
class RewardRandom
{
    public ERank chestRank;

    public int coinsMin;
    public int coinsMax;

    public int abilitiesMin;
    public int abilitiesMax;

    public float collectionItemChance;
}
