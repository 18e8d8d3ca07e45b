/*
 * On OnHit, if no animation is playing, cross-fades to the open state, queues the close state and
 * passes the hit on to the base; hits during a running cycle are ignored.
 */
using UnityEngine;

internal class PusherAnimated : Pusher
{
	private AnimationState open;

	private AnimationState close;

	public string openNamePart = "open";

	public string closeNamePart = "close";

	protected void Awake()
	{
		// A name containing both parts counts as open; later matches overwrite earlier ones.
		foreach (AnimationState item in base.animation)
		{
			if (item.name.Contains(openNamePart))
			{
				open = item;
				continue;
			}
			if (item.name.Contains(closeNamePart))
			{
				close = item;
				continue;
			}
		}
	}

	protected override void OnHit(Collider other)
	{
		if (!base.animation.isPlaying)
		{
			base.animation.CrossFade(open.name, 0.1f);
			base.animation.PlayQueued(close.name);
			base.OnHit(other);
		}
	}
}
