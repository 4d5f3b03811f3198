// Stand-in for GoKit: GoTweenChain, tweens and delays played one after another.
using System.Collections.Generic;

public class GoTweenChain : AbstractGoTween
{
	// An item is a tween or, when tween is null, a pause of delay seconds.
	private class Item
	{
		public AbstractGoTween tween;
		public float delay;
	}

	private readonly List<Item> items = new List<Item>();
	private int index;
	private float delayElapsed;

	public GoTweenChain()
	{
		state = GoTweenState.Running;
	}

	public GoTweenChain append(AbstractGoTween tween)
	{
		items.Add(new Item { tween = tween });
		return this;
	}

	public GoTweenChain appendDelay(float seconds)
	{
		items.Add(new Item { delay = seconds });
		return this;
	}

	protected override void jumpToEnd()
	{
		for (; index < items.Count; index++)
		{
			AbstractGoTween tween = items[index].tween;
			if (tween != null)
			{
				tween.complete();
			}
		}
	}

	internal override float advance(float dt)
	{
		if (state != GoTweenState.Running)
		{
			return 0f;
		}
		while (index < items.Count)
		{
			Item item = items[index];
			if (item.tween == null)
			{
				delayElapsed += dt;
				if (delayElapsed < item.delay)
				{
					return -1f;
				}
				dt = delayElapsed - item.delay;
				delayElapsed = 0f;
			}
			else
			{
				float leftover = item.tween.advance(dt);
				if (leftover < 0f)
				{
					return -1f;
				}
				dt = leftover;
			}
			index++;
		}
		finish();
		return dt;
	}
}
