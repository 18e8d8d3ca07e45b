/*
 * On start, fills the attached text mesh with the localized format string for text, passing the
 * played-level count as {0} and the total level count as {1}.
 */
using UnityEngine;

[RequireComponent(typeof(TextMeshFormatter))]
public class SetAmountCompletedLevels : MonoBehaviour {

    public EText text = EText.LevelCompleted_0_1;

    void Start() {
        TextMeshFormatter formatter = GetComponent<TextMeshFormatter>();

        int current = Persistence.CountOfPlayedLevels;
        int all = DataScript.AllLevels.Count; 
        
        formatter.SetText(string.Format(Text.Get(text), current, all));
    }
}
