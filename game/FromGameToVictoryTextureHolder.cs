/*
 * Specialises TextureHolder so that the handed-over texture also carries a target book section and
 * an offset within it. Both are set on the holder right after it is created and its wait coroutine
 * has started, and the coroutine override only runs the base behavior.
 */
using UnityEngine;
using System.Collections;

class FromGameToVictoryTextureHolder : TextureHolder {

	public EBookSection section;
	public int sectionOffset;
	
	public static FromGameToVictoryTextureHolder TransferTexture(Texture grabbed, IEnumerator waitOp, EBookSection target, int offset){
		FromGameToVictoryTextureHolder responder = TransferTexture<FromGameToVictoryTextureHolder>(grabbed, waitOp);
		responder.section = target;
		responder.sectionOffset = offset;
		return responder;
	}
	
	protected override IEnumerator TransferTextureCoroutine (Texture texture, IEnumerator op)
	{
		yield return StartCoroutine(base.TransferTextureCoroutine(texture, op));
	}
}
