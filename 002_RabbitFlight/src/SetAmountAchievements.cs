using UnityEngine;

[RequireComponent (typeof (TextMeshFormatter))]
public class SetAmountAchievements : MonoBehaviour {

    public EText text;

    void Start() {
        TextMeshFormatter formatter = GetComponent<TextMeshFormatter>();

        int current = Persistence.AchievedAchievementsCount();
        // One enum value is left out, and each remaining achievement counts three times. For
        // example, 11 values give 30.
        int all = (System.Enum.GetValues(typeof (EAchievement)).Length - 1) * 3;

        formatter.SetText(string.Format(Text.Get(text), current, all));
    }
}
