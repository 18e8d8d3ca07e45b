/*
 * Carries a texture across a scene load. TransferTexture creates a new GameObject holding T and
 * marks it DontDestroyOnLoad. It then runs a coroutine that waits for the given operation, then
 * for the level load to finish, and destroys the holder one second later.
 */
using UnityEngine;
using System.Collections;

class TextureHolder : MonoBehaviour {

	public Texture texture;
	
	public static T TransferTexture<T>(Texture grabbed, IEnumerator waitOp) where T : TextureHolder{
		T responder = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
		responder.TransferTextureCall(grabbed, waitOp);
		return responder;
	}
	
	void TransferTextureCall (Texture texture, IEnumerator op)
	{
		this.texture = texture;
		DontDestroyOnLoad(gameObject);
		StartCoroutine(TransferTextureCoroutine(texture, op));
	}

	protected virtual IEnumerator TransferTextureCoroutine(Texture texture, IEnumerator op){
		yield return op;
		while(Application.isLoadingLevel){
			yield return new WaitForEndOfFrame();
		}
		Destroy(gameObject, 1f);
	}

}
