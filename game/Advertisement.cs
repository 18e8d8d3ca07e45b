using Bee7;
using UnityEngine;

/// <summary>
/// Keeps whether the Bee7 offer wall is on screen, as its bridge reports it.
/// </summary>
public class Advertisement : MonoBehaviour
{
	bool bee7ViewVisible;

	void OnEnable()
	{
		Bee7Manager.gameWallVisibleChangedEvent += OnBee7VisibleChanged;
	}

	void OnDisable()
	{
		Bee7Manager.gameWallVisibleChangedEvent -= OnBee7VisibleChanged;
	}

	void OnBee7VisibleChanged(bool visible)
	{
		bee7ViewVisible = visible;
	}

	public bool isBee7ViewVisible()
	{
		return bee7ViewVisible;
	}
}
