/*
 * Shows the scroll bar at full opacity and then fades its background and knob out. Each call
 * destroys the running fade chains first, so repeated calls restart the wait.
 */
using UnityEngine;

public class ScrollHelperBehavior : NorvitiaMonoBehaviour
{
	public tk2dUIScrollableArea scrollArea;
	public tk2dSlicedSprite spriteScrollBarBackground;
	public tk2dSprite spriteScrollKnob;
	
	private GoTweenChain tweenChainScrollBarVisibilityBackground;
	private GoTweenChain tweenChainScrollBarVisibilityKnob;
	
	/// <summary>
	/// Acts only when the scroll bar object is active. Alpha is reset to 1 with the colour kept,
	/// then after showLength seconds (1.5 by default) both sprites fade to 0 over 0.8 seconds in
	/// separate chains.
	/// </summary>
	public void FadeInScrollbar(float showLength = 1.5f)
	{
		if (scrollArea.scrollBar.gameObject.activeSelf == true)
		{
			if (tweenChainScrollBarVisibilityBackground != null)
			{
				tweenChainScrollBarVisibilityBackground.destroy();
			}
			
			if (tweenChainScrollBarVisibilityKnob != null)
			{
				tweenChainScrollBarVisibilityKnob.destroy();
			}
			
			
			spriteScrollBarBackground.color = new Color(spriteScrollBarBackground.color.r, spriteScrollBarBackground.color.g, spriteScrollBarBackground.color.b, 1);
			spriteScrollKnob.color = new Color(spriteScrollKnob.color.r, spriteScrollKnob.color.g, spriteScrollKnob.color.b, 1);
				
			tweenChainScrollBarVisibilityBackground = new GoTweenChain();
			tweenChainScrollBarVisibilityBackground.appendDelay(showLength);
			tweenChainScrollBarVisibilityBackground.append(new GoTween(spriteScrollBarBackground, 0.8f, new GoTweenConfig().colorProp("color", new Color(spriteScrollBarBackground.color.r, spriteScrollBarBackground.color.g, spriteScrollBarBackground.color.b, 0), false)));
			tweenChainScrollBarVisibilityBackground.play();
			
			tweenChainScrollBarVisibilityKnob = new GoTweenChain();
			tweenChainScrollBarVisibilityKnob.appendDelay(showLength);
			tweenChainScrollBarVisibilityKnob.append(new GoTween(spriteScrollKnob, 0.8f, new GoTweenConfig().colorProp("color", new Color(spriteScrollKnob.color.r, spriteScrollKnob.color.g, spriteScrollKnob.color.b, 0), false)));
			tweenChainScrollBarVisibilityKnob.play();
		}
	}
}
