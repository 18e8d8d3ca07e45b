/*
 * Drives a price label made of a currency icon (coins or gems material), a border and a text. One
 * SetPrice overload shows a number. The other shows the max-level text or clears everything.
 * SetColor tints the text.
 */
using UnityEngine;

public class PowerupPriceController : MonoBehaviour
{

    [SerializeField]
    private MeshRenderer currency;

    [SerializeField]
    private TextMesh text;

    [SerializeField]
    private MeshRenderer border;

    [SerializeField]
    private Material coinsMaterial;

    [SerializeField]
    private Material gemsMaterial;

    [SerializeField]
    private Color maxValueColor;

    [SerializeField]
    private Color notMoneyColor;

    [SerializeField]
    private Color defaultColor = Color.black;

    public void SetPrice(float price, bool gems = false)
    {
        // Turned back on here because SetPrice(false) hides them.
        currency.enabled = true;
        border.enabled = true;

        if (gems)
            currency.material = gemsMaterial;
        else
            currency.material = coinsMaterial;

        text.text = price.ToString();
    }

    public void SetPrice(bool maxValue)
    {
        // The max case changes only the text and its color; the currency icon and border keep
        // whatever state they already had.
        if (maxValue)
        {
            Text.GetText(EText.ShopMaxLevel).SetText(text);
            text.renderer.material.color = maxValueColor;
        }
        else
        {
            currency.enabled = false;
            border.enabled = false;
            text.text = string.Empty;
        }
    }

    public void SetColor(bool redText = false)
    {
        if (redText)
        {
            text.renderer.material.color = notMoneyColor;
        }
        else
        {
            text.renderer.material.color = defaultColor;
        }
    }

}
