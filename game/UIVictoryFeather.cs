/*
 * Displays a feather count out of a total, plus a bonus that GameScript.CalcFeatherBonus derives
 * from both, and drives its own scale from a VectorSpring each frame. Either setter refreshes its
 * text and recomputes the bonus. The bonus is shown only while this object is active in the
 * hierarchy and the bonus is positive.
 */
using UnityEngine;

public class UIVictoryFeather : MonoBehaviour
{
    public VectorSpring spring;
    public TextMesh countText;
    public GameObject feather;
    public GameObject bonusRoot;
    public TextMesh bonusText;
    public TextMesh totalText;

    private int count;
    public int Count
    {
        get
        {
            return count;
        }
        set
        {
            count = value;
            countText.text = count.ToString();

            int temp = GameScript.CalcFeatherBonus(count,totalFeathers);
            bonusRoot.gameObject.SetActive(gameObject.activeInHierarchy && temp > 0);
            bonusText.text = temp.ToString();
        }
    }

    private int totalFeathers;
    public int Total
    {
        get
        {
            return totalFeathers;
        }
        set
        {
            totalFeathers = value;
            totalText.text = "/ " + value.ToString();
            int temp = GameScript.CalcFeatherBonus(count, totalFeathers);
            bonusRoot.gameObject.SetActive(gameObject.activeInHierarchy && temp > 0);
            bonusText.text = temp.ToString();
        }
    }
    // Use this for initialization
    void Start()
    {
        feather.SetActive(true);
        // The spring is seeded with the authored scale, and Update then copies its value into
        // localScale every frame.
        spring.Reset(transform.localScale, transform.localScale);
        countText.text = "0";
        bonusRoot.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        spring.Update(Time.deltaTime);
        transform.localScale = spring.Value;
    }
}
