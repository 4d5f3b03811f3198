// Stand-in for GoKit: AbstractGoTween, the base of tweens and chains (state, play, complete, destroy, onComplete).
using System;

public abstract class AbstractGoTween
{
	public GoTweenState state { get; protected set; }

	protected Action<AbstractGoTween> onCompleteHandler;

	// Starts (or keeps) the tween running with the frame loop.
	public void play()
	{
		if (state == GoTweenState.Destroyed)
		{
			return;
		}
		Go.addTween(this);
	}

	// Jumps to the end values and calls onComplete.
	public void complete()
	{
		if (state != GoTweenState.Running)
		{
			return;
		}
		jumpToEnd();
		finish();
	}

	// Stops the tween where it is; onComplete is not called.
	public void destroy()
	{
		state = GoTweenState.Destroyed;
		Go.removeTween(this);
	}

	protected void finish()
	{
		state = GoTweenState.Complete;
		Go.removeTween(this);
		if (onCompleteHandler != null)
		{
			onCompleteHandler(this);
		}
	}

	protected abstract void jumpToEnd();

	// Advances by dt seconds. Returns the time left over once the tween has ended, or a negative
	// value while it still runs.
	internal abstract float advance(float dt);
}
