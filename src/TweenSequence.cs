/*
 * Plays a list of tween steps one after another on a single target. Play starts the step at index,
 * and each completion advances index and calls Play again. Past the last step, Complete destroys
 * any running tween, resets index to 0 and invokes onComplete. Position steps set the position at
 * once and advance synchronously.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class TweenSequence
{
	public object target;
	public Action onComplete;
	
	public List<TweenItem> listTweenItems = new List<TweenItem>();
	public bool isComplete;
	
	public TweenItem currentTweenItem;
	public GoTween currentTween;
	public int index;
	
	public TweenSequence(object theTarget, Action onCompleteHandler)
	{
		target = theTarget;
		onComplete = onCompleteHandler;
	}
	
	public void Add(float duration, GoTweenConfig tweenConfig)
	{
		listTweenItems.Add( new TweenItem(duration, tweenConfig ) );
	}
	
	public void AddCustom(TweenItem ti)
	{
		listTweenItems.Add(ti);
	}
	
	/// <summary>
	/// Stops the running tween without calling onComplete.
	/// </summary>
	public void Destroy()
	{
		if ( currentTween != null )
		{
			currentTween.destroy();
			currentTween = null;
		}
		isComplete = true;
	}
	
	public void Complete()
	{
		Destroy();
		index = 0;
		if ( onComplete != null )
		{
			onComplete();
		}
	}

	public void Play()
	{
		Transform targetTransform = null;
		
		if ( index < listTweenItems.Count )
		{
			currentTweenItem = listTweenItems[index];
			switch ( currentTweenItem.tweenItemType )
			{
				case TweenItem.TWEENITEM_TYPE.NORMAL:
					// The completion handler is attached to the item's own config and chains to
					// the next step.
					currentTween = Go.to( target, currentTweenItem.duration, currentTweenItem.tweenConfig.onComplete(TweenComplete) );
					break;
				case TweenItem.TWEENITEM_TYPE.POSITION:
					targetTransform = target as Transform;
					if ( targetTransform != null )
					{
						targetTransform.position = currentTweenItem.positionTarget;
					}
					// Position is applied instantly; a target that is not a Transform skips the
					// assignment but still advances.
					TweenComplete(null);
					break;
				case TweenItem.TWEENITEM_TYPE.LOCALPOSITION:
					targetTransform = target as Transform;
					if ( targetTransform != null )
					{
						targetTransform.localPosition = currentTweenItem.positionTarget;
					}
					TweenComplete(null);
					break;
				case TweenItem.TWEENITEM_TYPE.WAIT:

					break;
			}
		}
		else
		{
			Complete();
		}
	}
	
	public void TweenComplete(AbstractGoTween tween)
	{
		GoTween goTween = tween as GoTween;
		if ( goTween != null )
		{
			// Destroys the finished tween unless it is already destroyed; null is passed for
			// instant steps.
			if ( goTween.state != GoTweenState.Destroyed )
			{
				goTween.destroy();
			}
		}

		index++;

		Play();
	}
}
