using UnityEngine;

public class LoadingOverlay : MonoBehaviour {
	public GameObject loadingIcon; // The Loading spiral.
	public GameObject skullA;
	public GameObject skullB;
	public GameObject skullC;
	private int m_loadingEllipsisCounter;

	private void Awake(){
		m_loadingEllipsisCounter = 0;
	}

	// Start calling the rotateIcon and ellipsisSwitch functions when entering the loading overlay screen.
	private void OnEnable(){
		// Rotating 25 degrees every 0.05 s gives 500 degrees per second after a one-second delay.
		InvokeRepeating ("rotateIcon", 1f, 0.05f);
		m_loadingEllipsisCounter = 0;

		// If we have the three references.
		if(skullA && skullB && skullC){
			// The ellipsis runs only when all three skulls are assigned, since ellipsisSwitch uses
			// them without null checks.
			InvokeRepeating ("ellipsisSwitch", 1f, 0.25f);
		}
	}

	// Stop the functions from calling repeatedly when exiting the loading overlay.
	private void OnDisable(){
		// Cancelling on disable stops the repeats from piling up when the overlay is enabled
		// again.
		CancelInvoke ("rotateIcon");
		CancelInvoke ("ellipsisSwitch");
	}

	// Rotation effect for the loading icon.
	private void rotateIcon(){
		if(loadingIcon){
			loadingIcon.transform.Rotate (Vector3.forward, 25);
		}
	}

	// Show and hide the different looping variations of our ellipsis which consist of 4 modes.
	private void ellipsisSwitch(){
		switch (m_loadingEllipsisCounter) {
		case 0:
			skullA.SetActive (false);
			skullB.SetActive (false);
			skullC.SetActive (false);
			m_loadingEllipsisCounter++;
			break;
		case 1:
			skullA.SetActive (true);
			skullB.SetActive (false);
			skullC.SetActive (false);
			m_loadingEllipsisCounter++;
			break;
		case 2:
			skullA.SetActive (true);
			skullB.SetActive (true);
			skullC.SetActive (false);
			m_loadingEllipsisCounter++;
			break;
		// Any counter of 3 or more shows all three skulls, and the counter then wraps to 0, giving
		// one cycle per second.
		default:
			skullA.SetActive (true);
			skullB.SetActive (true);
			skullC.SetActive (true);
			m_loadingEllipsisCounter++;
			break;
		}
		// When it is time to loop the ellipsis, reset everything.
		if (m_loadingEllipsisCounter >= 4) {
			m_loadingEllipsisCounter = 0;
		}
	}
}
