using UnityEngine;

/** Enables looping for all PlayOnce animations.
 *
 *	NOTE: ALL animations in the animation clip list are reset to WrapMode.Loop!!!
 */
public class LoopAnimations : CBaseComponent
{
	/** @see CBaseComponent */
	void Start()
	{
		// The component-level wrap mode is set, so clips without their own mode loop.
		Animation oAnimation = this.animation;
		
		if( oAnimation )
		{
			oAnimation.wrapMode = WrapMode.Loop;
		}
	}
	
	/** @see CBaseComponent */
	void Update()
	{
	}
}
