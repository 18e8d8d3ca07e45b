/// <summary>
/// What a tutorial step asks an ability button of the panel to do.
/// </summary>
public enum EAbilityButtonAction
{
    StartJitter,
}
