/*
 * Picks one of eight outcomes at Start and tints the material's _Color, three with custom RGB
 * values and four with built-in colors.
 */
using UnityEngine;

public class butterfly_color : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		int rndCol = Random.Range(0,8);
		// Random.Range with ints excludes 8 and gives 0 to 7; 0 matches no case and leaves the
		// color unchanged.
		switch (rndCol) 
		{
		case 1: renderer.material.SetColor("_Color", new Color(1.0f, 0.30588236f, 0.40784314f, 1.0f)); break;
		case 2: renderer.material.SetColor("_Color", new Color(0.13725491f, 0.9607843f, 0.37254903f, 1.0f)); break;
		case 3: renderer.material.SetColor("_Color", new Color(0.13725491f, 0.72156864f, 0.9607843f, 1.0f)); break;
		case 4: renderer.material.SetColor("_Color", Color.white); break;
		case 5: renderer.material.SetColor("_Color", Color.yellow); break;
		case 6: renderer.material.SetColor("_Color", Color.cyan); break;
		case 7: renderer.material.SetColor("_Color", Color.magenta); break;
		}
	}
	
	void Update () 
	{
	}
}
