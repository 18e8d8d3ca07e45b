/*
 * Serializable pair of achievement pools, one for the left page and one for the right.
 */
using System;

[Serializable]
public class TurnAchievementPagePool 
{
    public AchievementPool LeftPage;
    public AchievementPool RightPage;
}
