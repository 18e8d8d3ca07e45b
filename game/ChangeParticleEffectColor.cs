/*
 * On awake, tints each listed particle system with one color picked by the game's per-shot feather
 * count, wrapped around the colors array.
 */
using UnityEngine;

public class ChangeParticleEffectColor : MonoBehaviour
{
	public Color[] colors;
	public ParticleSystem[] ps;
	
	public void Awake()
	{
		if(ps==null||ps.Length==0) Debug.LogWarning("No particle system for effect change: "+ gameObject.Hierarchy());
		if(GameScript.Instance && ps!=null && ps.Length>0)
		{
			int ct = GameScript.Instance.FeatherTakenThisShot;
			ct %= colors.Length;
			
			ct = Mathf.Clamp(ct,0,colors.Length-1);
			
			foreach (var p in ps) {
				p.startColor = colors[ct];
			}
		}
	}
}
