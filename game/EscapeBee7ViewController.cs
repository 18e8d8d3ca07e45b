/*
 * Enables the escape button only while the advertisement's Bee7 view is visible, and finds the
 * Advertisement on first use if none is assigned.
 */
using UnityEngine;

public class EscapeBee7ViewController : EscapeButtonController
{
	[SerializeField]
	private Advertisement m_Advertisement;

	protected override bool IsEnabled{
		get{
			if(!m_Advertisement){
				m_Advertisement = GameObject.FindObjectOfType<Advertisement>();
			}

			return m_Advertisement.isBee7ViewVisible();
		}
	}
}
