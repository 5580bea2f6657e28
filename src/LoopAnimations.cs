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
		// The component-level wrap mode and each clip's own mode are set to loop.
		Animation oAnimation = this.animation;
		
		if( oAnimation )
		{
			oAnimation.wrapMode = WrapMode.Loop;
			foreach( AnimationState oState in oAnimation )
			{
				oState.wrapMode = WrapMode.Loop;
			}
		}
	}
	
	/** @see CBaseComponent */
	void Update()
	{
	}
}
