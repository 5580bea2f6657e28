/*
 * Static helpers for Unity's legacy Animation component: they start or cross-fade clips by name,
 * carry playback progress from one clip to the next, detect a one-shot clip fading out, read
 * looped progress and locate a bone under a named child. The clip-based overloads look up the
 * AnimationState by clip name and pass it to the state-based overloads, so both share the same
 * null handling and arithmetic. bSwitch starts the new clip through bPlay, so both forward the
 * clip to an optional event list.
 */
using UnityEngine;

public class AnimationFunctions
{
	public static bool bIsBlendingOut( Animation poAnimation, AnimationClip poAnimationClip, float fCrossFadeTime )
	{
		if ( !poAnimation
		|| !poAnimationClip )
		{
			return false;
		}

		AnimationState	oAnimationState = poAnimation[ poAnimationClip.name ];
		
		return ( bIsBlendingOut( oAnimationState, fCrossFadeTime ) );
	}
	
	public static bool bIsBlendingOut( AnimationState poAnimationState, float fCrossFadeTime )
	{
		if ( !poAnimationState )
		{
			return false;
		}

		// True only for a non-looping (Once) state that is partly weighted and inside its final
		// fCrossFadeTime seconds; for a 2 s clip with a 0.3 s fade, time must exceed 1.7 while
		// weight lies strictly between 0 and 1.
		return ( poAnimationState.wrapMode == WrapMode.Once
		&& poAnimationState.weight > 0.0f && poAnimationState.weight < 1.0f
		&& poAnimationState.time > ( poAnimationState.length - fCrossFadeTime ) );
	}
	
	public static bool bPlay( Animation poAnimation, AnimationClip poAnimationClip, AnimationEventList poAnimationEventList, WrapMode eWrapMode, float fCrossFadeTime = 0.0f )
	{
		if ( !poAnimation
		|| !poAnimationClip )
		{
			return false;
		}

		// A zero or negative fade time plays the clip at once; a positive one cross-fades it in
		// over that many seconds.
		if ( fCrossFadeTime > 0.0f )
		{
			poAnimation.CrossFade( poAnimationClip.name, fCrossFadeTime );
		}
		else
		{
			poAnimation.Play( poAnimationClip.name );
		}
		// The wrap mode is set on the Animation component after playback starts, not on the clip's
		// own state.
		poAnimation.wrapMode = eWrapMode;

		// The event list is optional; when one is given, it is told which clip is now primary.
		if ( poAnimationEventList )
		{
			poAnimationEventList.vSetPrimaryAnimationClip( poAnimationClip );
		}

		return ( true );
	}

	public static bool bSwitch( Animation poAnimation, AnimationClip poAnimationClipNew, AnimationClip poAnimationClipOld, AnimationEventList poAnimationEventList, WrapMode eWrapMode, float fCrossFadeTime )
	{
		if ( !poAnimation
		|| !poAnimationClipNew )
		{
			return false;
		}

		// Progress of the outgoing clip is read before bPlay runs and stays 0 when there is no old
		// clip or state, so the new clip then starts from its beginning.
		float			fPreviousNormalizedTime = 0.0f;
		if ( poAnimationClipOld )
		{
			AnimationState	oAnimationState = poAnimation[ poAnimationClipOld.name ];
			if ( null != oAnimationState )
			{
				fPreviousNormalizedTime = oAnimationState.normalizedTime;
			}
		}
		
		if ( !bPlay( poAnimation, poAnimationClipNew, poAnimationEventList, eWrapMode, fCrossFadeTime ) )
		{
			return ( false );
		}

		AnimationState	oAnimationStateNew = poAnimation[ poAnimationClipNew.name ];
		if ( null != oAnimationStateNew )
		{
			// The new clip resumes at the same fraction: an old clip at 0.4 puts the new one 40%
			// through its own length, whatever the two lengths are.
			oAnimationStateNew.normalizedTime = fPreviousNormalizedTime;
		}
		
		return ( true );
	}
	
	public static void vStagger( Animation poAnimation, AnimationClip poAnimationClip )
	{
		if ( !poAnimation
		|| !poAnimationClip )
		{
			return;
		}

		AnimationState	oAnimationState	= poAnimation[ poAnimationClip.name ];
		if ( !oAnimationState )
		{
			return;
		}

		// Places playback at a random point within the clip's length, for example somewhere in 0
		// to 1.5 s for a 1.5 s clip.
		oAnimationState.time			= Random.Range( 0.0f, poAnimationClip.length );
	}
	
	public static float fGetNormalizedTime( Animation poAnimation, AnimationClip poAnimationClip )
	{
		if ( !poAnimation
		|| !poAnimationClip )
		{
			return ( 0.0f );
		}
		
		return ( fGetNormalizedTime( poAnimation[ poAnimationClip.name ] ) );
	}
	
	public static float fGetNormalizedTime( AnimationState poAnimationState )
	{
		if ( !poAnimationState )
		{
			return ( 0.0f );
		}
		
		// Keeps only the fractional part, so a looping state that has run 2.25 cycles reports
		// 0.25.
		float			fNormalizedTime = poAnimationState.normalizedTime - Mathf.Floor( poAnimationState.normalizedTime );
		
		return ( fNormalizedTime );
	}
	
	public static float fGetTime( Animation poAnimation, AnimationClip poAnimationClip )
	{
		if ( !poAnimationClip )
		{
			return ( 0.0f );
		}
		
		float			fNormalizedTime = fGetNormalizedTime( poAnimation, poAnimationClip );
		// Converts the in-cycle fraction back to seconds: 0.25 of a 4 s clip gives 1 s. A missing
		// Animation yields 0 through fGetNormalizedTime.
		float			fAbsTime = fNormalizedTime * poAnimationClip.length;
		
		return ( fAbsTime );
	}

	public static float fGetTime( AnimationState poAnimationState )
	{
		if ( !poAnimationState )
		{
			return ( 0.0f );
		}
		
		float			fNormalizedTime = fGetNormalizedTime( poAnimationState );
		float			fAbsTime = fNormalizedTime * poAnimationState.length;
		
		return ( fAbsTime );
	}
	
	public static Transform poGetBoneTransformForPart( Transform poParentTransform, string szPart )
	{
		// Falls back step by step: the parent when the part name is null or no such child exists,
		// the child itself when it has no SkinnedMeshRenderer or that renderer has no root bone,
		// and otherwise the root bone.
		if ( !poParentTransform
		|| null == szPart )
		{
			return ( poParentTransform );
		}

		Transform			poPartTransform = poParentTransform.FindChild( szPart );
		if ( !poPartTransform )
		{
			return ( poParentTransform );
		}
		
		SkinnedMeshRenderer	poSkinnedMeshRenderer = poPartTransform.GetComponent<SkinnedMeshRenderer>();
		if ( !poSkinnedMeshRenderer )
		{
			return ( poPartTransform );
		}
		
		Transform			poBoneTransform = poSkinnedMeshRenderer.rootBone;
		if ( !poBoneTransform )
		{
			return ( poPartTransform );
		}
		
		return ( poBoneTransform );
	}
}
