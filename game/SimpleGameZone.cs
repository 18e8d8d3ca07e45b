/*
 * When fired, shows its text through GameScript and marks it important for any importance other
 * than Default.
 */
using UnityEngine;

public class SimpleGameZone : GameZone
{
    public EText text;

	public ImportanceEnum important;

    public override void FireEvent()
    {
        base.FireEvent();

        GameScript.Instance.ShowText(text, important != ImportanceEnum.Default);
    }
}
