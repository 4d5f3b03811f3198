using UnityEngine;

/// <summary>
/// One step of a TweenSequence: a GoKit tween, a jump to a position, or a wait.
/// </summary>
public class TweenItem
{
	public enum TWEENITEM_TYPE
	{
		NORMAL,
		POSITION,
		LOCALPOSITION,
		WAIT,
	}
	
	public float duration;
	public GoTweenConfig tweenConfig;
	public Vector3 positionTarget;
	public TWEENITEM_TYPE tweenItemType = TWEENITEM_TYPE.NORMAL;
	
	public TweenItem(float duration, GoTweenConfig config)
	{
		this.duration = duration;
		tweenConfig = config;
	}
}
