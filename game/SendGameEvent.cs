/*
 * Sends a named message when Send is invoked. An empty name does nothing. A set overrideReceiver
 * always wins, the StaticDirector type only logs an error, and any other type goes to
 * GameScript.Instance.
 */
using System;
using UnityEngine;

/// <summary>
/// Sends a message to a receiver when tapped.
/// </summary>
[AddComponentMenu("Utils/Send Game Event")]
public class SendGameEvent : MonoBehaviour
{
	public ReceiverType receiverType;
	public GameObject overrideReceiver;
	public string messageWhenTapped;
	
	void Send() {
		if (string.IsNullOrEmpty(messageWhenTapped))
			return;
		
		if (overrideReceiver != null)
			overrideReceiver.SendMessage(messageWhenTapped);
		else if (receiverType == ReceiverType.StaticDirector)
			Debug.LogError(String.Format("Send events from {0} to static director, message name: {1}", gameObject.Hierarchy(), messageWhenTapped));
		else
			GameScript.Instance.SendMessage(messageWhenTapped);
	}
}
