/*
 * Shows the saved shop level of the item named by key on the attached TextMesh, refreshed every
 * frame and formatted with invariant-culture digits.
 */
using System.Globalization;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
class AbilityLevelLabel : MonoBehaviour
{
    public string key = EPowerup.powerShot.ToString();
    private TextMesh text;
    void Awake()
    {
        text = GetComponent<TextMesh>();    
    }

    void Update()
    {
        text.text = Persistence.GetShopItemLevel(key, AppConfig.NUM_ITEM_LEVELS).ToString(CultureInfo.InvariantCulture);
    }
}
