using UnityEngine;

[RequireComponent (typeof (TextMeshFormatter))]
public class SetAmountAchievements : MonoBehaviour {

    public EText text;

    void Start() {
        TextMeshFormatter formatter = GetComponent<TextMeshFormatter>();

        int current = Persistence.AchievedAchievementsCount();
        // None and Idle (which has no tiers) are left out, and each remaining achievement counts
        // three times. For example, 16 values give 42.
        int all = (System.Enum.GetValues(typeof (EAchievement)).Length - 2) * 3;

        formatter.SetText(string.Format(Text.Get(text), current, all));
    }
}
