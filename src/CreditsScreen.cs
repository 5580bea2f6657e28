using UnityEngine;

/// <summary>
/// The credits panel of the main menu. MainMenuScreen slides it in and out with this object's own
/// clips ("CreditsListShow", "CreditsListHide"); the credits roll is a separate animation on the
/// list inside it, which runs only while the panel is shown.
/// </summary>
public class CreditsScreen : CBaseComponent
{
	public Animation m_creditsAnimation;

	/// <summary>
	/// Starts the roll from the top: stopping rewinds it to its start.
	/// </summary>
	public void ResetCreditsAnimation()
	{
		if( m_creditsAnimation )
		{
			m_creditsAnimation.Stop();
			m_creditsAnimation.Play();
		}
	}

	/// <summary>
	/// Stops the roll where it is.
	/// </summary>
	public void StopCreditsAnimation()
	{
		if( m_creditsAnimation )
		{
			m_creditsAnimation.Stop();
		}
	}
}
