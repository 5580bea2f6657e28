using UnityEngine;

/// <summary>
/// Receives the animation events of the clips played on this object and hands them to the
/// listener's ICallbackListener.vCallback, under the event's function name and with its
/// parameter where it has one. Each event function the clips may name is one method below; it
/// takes Unity's AnimationEvent, whose state tells which clip fired it. While a primary clip is
/// set, only that clip's events pass, so clips blended under it do not repeat them; null lets
/// every clip's events pass. Without a listener the events are dropped.
/// </summary>
public class AnimationEventList : CBaseComponent
{
	private ICallbackListener	m_Listener				= null;
	private AnimationClip		m_PrimaryAnimationClip	= null;

	public void vSetListener( ICallbackListener poListener )
	{
		m_Listener = poListener;
	}

	public void vSetPrimaryAnimationClip( AnimationClip poAnimationClip )
	{
		m_PrimaryAnimationClip = poAnimationClip;
	}

	public AnimationClip vGetPrimaryAnimationClip()
	{
		return ( m_PrimaryAnimationClip );
	}

	//
	// Animation events, named as the listeners handle them
	//
	public void vAnimEvent_Damage( AnimationEvent poEvent )				{ vForward( poEvent ); }
	public void vPlayRandomAttackWhooshSFX( AnimationEvent poEvent )	{ vForward( poEvent ); }
	public void vPlayWingFlapSFX( AnimationEvent poEvent )				{ vForward( poEvent ); }
	public void vSetHeadFromHealth( AnimationEvent poEvent )			{ vForward( poEvent ); }
	public void vPlayHypnosisVFX( AnimationEvent poEvent )				{ vForward( poEvent ); }
	public void vPlayStarsVFX( AnimationEvent poEvent )					{ vForward( poEvent ); }
	public void vVariantSad( AnimationEvent poEvent )					{ vForward( poEvent ); }
	public void vPlaySplashSFX( AnimationEvent poEvent )				{ vForward( poEvent ); }

	// The head variant to show, e.g. "HeadJoy", is the event's string.
	public void vSetHead( AnimationEvent poEvent )
	{
		if ( bPasses( poEvent ) )
		{
			m_Listener.vCallback( poEvent.functionName, poEvent.stringParameter );
		}
	}

	private void vForward( AnimationEvent poEvent )
	{
		if ( bPasses( poEvent ) )
		{
			m_Listener.vCallback( poEvent.functionName );
		}
	}

	private bool bPasses( AnimationEvent poEvent )
	{
		if ( null == m_Listener
		|| null == poEvent )
		{
			return ( false );
		}

		if ( !m_PrimaryAnimationClip )
		{
			return ( true );
		}

		return ( null != poEvent.animationState
		&& poEvent.animationState.clip == m_PrimaryAnimationClip );
	}
}
