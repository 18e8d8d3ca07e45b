/*
 * Thin TextureHolder variant that creates a holder for the grabbed texture and returns nothing;
 * its coroutine override just runs the base wait-then-destroy sequence.
 */
using UnityEngine;
using System.Collections;

class FromVictoryToMenuTextureHolder : TextureHolder {
	
	public static void TransferTexture(Texture grabbed, IEnumerator waitOp, EPageTypes pageType){
		TransferTexture<FromVictoryToMenuTextureHolder>(grabbed, waitOp);
	}
	
	protected override IEnumerator TransferTextureCoroutine (Texture texture, IEnumerator op)
	{
		yield return StartCoroutine(base.TransferTextureCoroutine(texture, op));
	}
}
