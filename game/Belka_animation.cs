/*
 * Loops without end: it plays sideLook to its end, then idle for a random whole 7 to 16 seconds,
 * then starts the coroutine again.
 */
using UnityEngine;
using System.Collections;

public class Belka_animation : MonoBehaviour
{
	void Start () 
	{
		StartCoroutine("PlaySideLook");
	}
	 
	IEnumerator PlaySideLook() 
	{
		animation.Play("sideLook");
		yield return new WaitForSeconds(animation["sideLook"].length);
		animation.Play("idle");
		yield return new WaitForSeconds(Random.Range(7,17));
		StartCoroutine("PlaySideLook");
	}
}
