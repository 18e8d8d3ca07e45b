using System.Collections;
using UnityEngine;

/// <summary>
/// The book's page that covers a level entered from the book (this object, kept through the load): it
/// stays over the level while the scene loads and for a moment after, then goes. Until then the level
/// waits (no intro flyby, no input). A level started without it is ready at once.
/// </summary>
public class BookLevelLoader : MonoBehaviour
{
	private static bool isFinished = true;

	public static bool IsFinished { get { return isFinished; } }

	[SerializeField] private float showTime = 0.5f;

	void Awake()
	{
		isFinished = false;
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start()
	{
		while (SceneManager.Instance.IsLoadingScene)
		{
			yield return null;
		}
		yield return new WaitForSeconds(showTime);
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		isFinished = true;
	}
}
