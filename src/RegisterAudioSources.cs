/*
 * Registers each assigned AudioSource with AudioManager in Start; a null array registers nothing.
 */
using UnityEngine;

public class RegisterAudioSources : CBaseComponent
{
	public AudioSource[] m_AudioSourcesToRegister;
	
	private void Start()
	{
		if ( m_AudioSourcesToRegister != null )
		{
			for ( int nIndex = 0; nIndex < m_AudioSourcesToRegister.Length; nIndex++ )
			{
				AudioManager.vRegisterAudioSource( m_AudioSourcesToRegister[nIndex] );
			}
		}
	}
}
