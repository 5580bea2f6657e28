/*
 * Achievements screen. On enable it sets the localized title and lays out the item table. The exit
 * handler restores front-end music, loads Frontend, unloads this scene if it is loaded, and
 * switches back to the menu camera.
 */
using UnityEngine;

public class AchievementMenu : MonoBehaviour
{
	//header
	public UILabel m_titleLabel;

	//list of achievements
	public UITable m_itemTable;

	//monobehaviour events
	private void OnEnable()
	{
		m_titleLabel.text = Localization.instance.Get( "Achievements" );
		m_titleLabel.MarkAsChanged();

		m_itemTable.Reposition();
	}

	private void ExitButtonPressed()
	{
		AudioManager.vFadeInLoopingMusicCue( AudioManager.LoopingMusicCue.FrontEnd, 1.0f );
		MainMenuScreen.AutoOpenLeCryptMenu();
		SceneManager.LoadScene( "Frontend" );
		if ( SceneManager.isSceneLoaded( "AchievementsMenu" ) )
		{
			SceneManager.UnloadScene( "AchievementsMenu" );
		}
		CameraManager.Instance().SetActiveCamera( "Menu Camera" );
	}
}
