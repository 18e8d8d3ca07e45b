/*
 * Serializable record tying one achievement to its name image strings, with the list's initial
 * capacity taken from ACHIEVEMENT_LEVEL.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AchievementPool
{
    public static int ACHIEVEMENT_LEVEL = 3;

    public EAchievement achievement;

    public List<string> nameImages = new List<string>(ACHIEVEMENT_LEVEL);
}
