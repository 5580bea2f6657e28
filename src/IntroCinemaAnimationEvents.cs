using UnityEngine;

public class IntroCinemaAnimationEvents : CBaseComponent
{
	void Awake()
	{
		AudioManager.vPlayIntroCinema();
		FullscreenFade.FadeFromBlack();
	}

	public void CinemaDone()
	{
		// The fade calls ExitCinema by name on this object once the screen is black, so renaming
		// that method breaks the exit.
		FullscreenFade.FadeToBlack("ExitCinema", gameObject, 0f);
	}
	
	private void ExitCinema()
	{
		FullscreenFade.FadeFromBlack();
		// A first-run intro marks the cinema as seen and saves it; a replay from the menu instead
		// asks the main menu to reopen the crypt menu.
		if(BatsInit.m_bInitialVideoStarted)
		{
			BatsInit.m_bIntroCinemaDone = true;
			BatsInit.m_bInitialVideoStarted = false;
			PersistentData.vSave();
		}
		else
		{
			MainMenuScreen.AutoOpenLeCryptMenu();
		}

		// Load scenes before unloading so active cameras and listeners are always available
		SceneManager.LoadScene("Frontend");
		// Unloading only after Frontend is loaded keeps a camera and audio listener alive
		// throughout.
		SceneManager.UnloadScene("IntroCinema");

		// Switch active camera to the menu camera
		CameraManager.Instance().SetActiveCamera("Menu Camera");

		// Get audio ready for the front end
		AudioManager.vKillUISounds();
		AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.FrontEnd,1);
	}
}
