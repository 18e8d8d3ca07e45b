/*
 * Keeps the emitter off at start; State1 turns emission on, State0 turns it off, and other actions
 * are ignored.
 */
using UnityEngine;

[RequireComponent (typeof(ParticleEmitter))]
public class ParticleAction : MonoBehaviour 
{
	void Start() 
	{
		ParticleEmitter p = GetComponent<ParticleEmitter>();
		p.emit = false;
	}
	
	void OnAction(ActionType a)
	{
		ParticleEmitter p = GetComponent<ParticleEmitter>();
		
		switch(a)
		{
		case ActionType.State0:
			p.emit = false;
			break;
		case ActionType.State1:
			p.emit = true;
			break;
		}
	}
}
