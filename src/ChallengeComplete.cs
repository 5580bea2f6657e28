using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Handles UI Manipulation During The Challenge Complete Screen.
public class ChallengeComplete : CBaseComponent
{
	// Reference to the panel prefab.
	public GameObject  				  	m_panelPrefab;
	// Reference to the scroll view panel.
	public GameObject 				  	m_panelParent;
	// Reference to the current panel index in the list.
	private int						  	m_currPanelIndex;
	// List object to hold the reference to the individual panels.
	private List<GameObject>		  	m_panelList = new List<GameObject>();

	// determine whether it is time for a component to do it's work.
	private void OnEnable()
	{
		// General initialization.
		Init();
	}

	// General initialization.
	private void Init()
	{
		// Hide the original prefab.
		m_panelPrefab.SetActive(false);

		// Init new list.
		m_panelList = new List<GameObject>();

		// Check every challenge slot: a freed slot can sit before one still running.
		int nSlots = ChallengeManager.poGetInstance().m_MaxActiveChallenges;
		// The loop index is passed on as the slot, so each panel later deactivates the matching
		// active challenge.
		for (int i = 0; i < nSlots; i++)
		{
			// Get active challenge.
			Challenge poChallenge = ChallengeManager.poGetActiveChallenges(i);

			// Create panel for challenge that has been completed.
			if (poChallenge != null && poChallenge.bComplete())
			{
				// Only completed challenges get a panel; if none are complete, no panel is shown
				// and the screen never advances on its own.
				CreateItem(poChallenge, i);
			}
		}

		// Show first panel in the list.
		if (m_panelList.Count > 0)
		{
			m_currPanelIndex = 0;
			// The first panel moves to the centre while the others stay parked off-screen at x
			// -2340.
			m_panelList[m_currPanelIndex].transform.localPosition = Vector3.zero;
		}
	}

	// Create particular panel on the screen.
	private void CreateItem(Challenge p_challenge, int nSlot)
	{
		// Create item.
		GameObject itemInstance = NGUITools.AddChild(m_panelParent, m_panelPrefab);

		// Initialize item.
		if (itemInstance != null)
		{
			// Get component.
			ChallengeCompletePanel panel = itemInstance.GetComponent<ChallengeCompletePanel>();

			// Init component.
			if (panel != null)
			{
				// Init challenge.
				panel.Init(p_challenge, nSlot);

				// Add panel to the list.
				m_panelList.Add(itemInstance);
			}

			// Hide panel.
			itemInstance.transform.localPosition = new Vector3(-2340, 0, 0);

			// Show completed challenge panel.
			itemInstance.SetActive(true);
		}
	}

	// Show a particular panel by playing the animation clip attached to its animation component.
	private void ShowPanel(GameObject p_panel)
	{
		p_panel.GetComponent<Animation>().Play("ChallengeCompletePanelShow");
	}

	// Hide a particular panel by playing the animation clip attached to its animation component.
	private void HidePanel(GameObject p_panel)
	{
		p_panel.GetComponent<Animation>().Play("ChallengeCompletePanelHide");
	}

	// Show and hide a particular panel according to a specific interval.
	private IEnumerator ShowAndHidePanels()
	{
		// The current panel stays visible for two seconds after its reward is taken before the
		// hide animation starts.
		yield return new WaitForSeconds(2f);

		// Hide the current visible panel.
		HidePanel(m_panelList[m_currPanelIndex]);

		// Hold it until the completion of the animation clip -> ChallengeCompletePanelHide
		yield return new WaitForSeconds(m_panelList[m_currPanelIndex].GetComponent<Animation>()["ChallengeCompletePanelHide"].length);

		// Check if it has a next element.
		if(m_currPanelIndex + 1 < m_panelList.Count)
		{
			// Redefine the current panel index.
			m_currPanelIndex++;

			// Show the current panel
			ShowPanel(m_panelList[m_currPanelIndex]);
		}
		// Otherwise, exit the screen.
		else
		{
			// The screen closes after the last panel has hidden.
			ExitScreen();
		}
	}

	// Accept reward
	public void AcceptReward(int p_reward)
	{
		// Add coins.
		PersistentData.vAdjustCoins(p_reward);

		// Show and hide panels.
		StartCoroutine(ShowAndHidePanels());
	}

	// Go back to the main menu.
	private void ExitScreen()
	{
		AudioManager.vFadeInLoopingMusicCue(AudioManager.LoopingMusicCue.AAR, 1.0f);

		// Load main scene.
		if(!SceneManager.isSceneLoaded("AAR"))
		{
			// The AAR scene is loaded only if it is not already present, then enabled before this
			// scene unloads itself.
			SceneManager.LoadScene("AAR");
		}

		// Enable the main scene.
		SceneManager.EnableScene("AAR");
		SceneManager.UnloadScene("ChallengeComplete");
	}
}
