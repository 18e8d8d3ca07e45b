/*
 * Marker piece of the aiming trail: it tints its dot and tip meshes with color through _Emission
 * and shows either the dot or the tip, as set through IsTip.
 */
using UnityEngine;

public class BallControlAntDot : MonoBehaviour {
    public GameObject dot;
    public GameObject tip;
    private bool isTip = false;

    public Color color = new Color(1,0,0);

	// Use this for initialization
	void Start () {
        SetColor();
		tip.gameObject.SetActive( isTip );
    }

    public void SetColor() {
        dot.renderer.material.SetColor("_Emission", color);
        tip.renderer.material.SetColor("_Emission", color);
    }

    public bool IsTip {
        set { 
            isTip = value; 
            dot.gameObject.SetActive( !value );
            tip.gameObject.SetActive( value );            
        }
    }
}
