/*
 * Runs the rejuvenation prompt in its own scene. fOpen stores a result callback and loads the
 * scene; Start registers the instance and plays the intro tweens. vSetValues compares owned
 * potions and coins with the cost to decide what the confirm button does. The confirm paths spend
 * potions or coins, or start a coin purchase whose result reruns vSetValues or cancels. Cancel,
 * Escape and timeout report false. Each ending goes through vClose, which plays the outro and
 * unloads the scene after two real seconds.
 */
using System.Collections;

using UnityEngine;

public class RejuvDialog : IgnoreTimeScale {
	// Basic Stuffs
	private	const		string	mc_sceneName = "RejuvDialog";
	private static RejuvDialog	_Instance = null;
	public static RejuvDialog	Instance { get { return _Instance; } }
	/// <summary>
	/// Called with true after spending, and with false on cancel, timeout or a failed purchase.
	/// </summary>
	public static Callback<bool> SuccessCallback;

	// Main Window Widgets
	public GameObject		loadingOverlay;
	public UIButtonMessage	ConfirmButton;
	public UISprite			ConfirmButtonCoinSprite;
	public UILabel			ConfirmLabel;
	public UIButtonMessage	CancelButton;
	public UILabel			PromptLabel;
	public UILabel			PotionCountLabel;
	public UILabel			PotionNeedLabel;
	public UILabel			CoinCountLabel;
	public UITweener[]		MainTweeners		= new UITweener[3];
	public UISlider			TimerSlider;

	// Main Window Sound Stuff
	public AudioClip	OpenAudioClip;
	public AudioClip	CloseAudioClip;
	public AudioSource	TimerAudio;
	public float		TimeoutTime = 10f;
	private float		m_rTimeout;
	private bool		m_fTimed = false;

	// Do-able Math
	private int			m_nPotionsNeeded;
	private int			m_nCoinsNeeded;

	private void Start() {
		if(_Instance && _Instance != this){
			vClose();
			return; } else { _Instance = this; };

		vSetValues();
		foreach(UITweener t_uiTween in MainTweeners){ t_uiTween.Play( true ); }
		NGUITools.PlaySound( OpenAudioClip, true );
		return;
	}

	private void vSetValues() {
		// Set values and repeat if called again
		HUD.poGetInstance().gameObject.SetActive(false);
		HUD.poGetInstance().m_pauseMenu.gameObject.SetActive(false);

		// This also runs after a successful coin purchase, restarting the full countdown.
		m_fTimed = true;
		m_rTimeout = TimeoutTime;

		int t_nPotionCount = CharmCurseManager.nGetCount(ECharmCurse.Rejuvenation);
		m_nPotionsNeeded = SessionData.RejuvenationPotionCost;
		int t_nCoinCount = PersistentData.nCoins;

		// Potion shortfall: with a cost of 3 and 1 owned, it is 2. If more potions are owned than
		// needed, it goes negative, which makes both coin values negative and leads to the use
		// path.
		int t_nNeededPotions = m_nPotionsNeeded - t_nPotionCount;
		// Coins for the shortfall, at the price stored at index 1. With that price at 50 and a
		// shortfall of 2, this is 100; with 80 coins owned, 20 are missing, so the purchase path
		// is chosen.
		m_nCoinsNeeded = GeneralStore.m_CharmCursePrices[1] * t_nNeededPotions;
		int t_nNeededCoins = m_nCoinsNeeded - t_nCoinCount;

		PotionCountLabel.text = t_nPotionCount.ToString();
		PotionNeedLabel.text = m_nPotionsNeeded.ToString();
		CoinCountLabel.text = t_nCoinCount.ToString();

		CancelButton.target = this.gameObject;
		CancelButton.functionName = "vCancel";
		ConfirmButton.target = this.gameObject;
		PromptLabel.text = Localization.instance.Get( "RejuvMenuText" );

		// Branch order: missing coins first, then potions missing but affordable with coins,
		// otherwise use the owned potions.
		if(t_nNeededCoins > 0){
			ConfirmButton.functionName = "vConfirmIAP";
			ConfirmLabel.text = Localization.instance.Get( "RejuvMenuGet" );
			ConfirmButtonCoinSprite.gameObject.SetActive( false );
			return; }

		if(t_nNeededPotions > 0){
			ConfirmButton.functionName = "vConfirmBuy";
			ConfirmLabel.text = Localization.instance.Get( "RejuvMenuBuy" ) + ' ' + m_nCoinsNeeded.ToString();
			float t_rLabelSize = ConfirmLabel.font.CalculatePrintedSize(ConfirmLabel.text, false, UIFont.SymbolStyle.None).x;
			// Offsets the coin icon by the label's printed width times 10, plus 2, so it sits
			// after the text.
			ConfirmButtonCoinSprite.transform.localPosition = new Vector3(t_rLabelSize*10f + 2f, 0f, -25f);
			ConfirmButtonCoinSprite.gameObject.SetActive( true );
			return; }

		ConfirmButton.functionName = "vConfirmUse";
		ConfirmLabel.text = Localization.instance.Get( "RejuvMenuUse" ) + ' ' + m_nPotionsNeeded.ToString();
		ConfirmButtonCoinSprite.gameObject.SetActive( false );
	}

	private void vConfirmUse() {
		Debug.Log("----- vConfirmUse() -----");
		CharmCurseManager.vDecrementItem(ECharmCurse.Rejuvenation, m_nPotionsNeeded);
		SuccessCallback(true);
		vClose();
		return;
	}

	private void vConfirmBuy() {
		// Charges the coins for the shortfall and decrements the full potion cost.
		CharmCurseManager.vDecrementItem(ECharmCurse.Rejuvenation, m_nPotionsNeeded);
		PersistentData.vAdjustCoins(-m_nCoinsNeeded);
		SuccessCallback(true);
		vClose();
		return;
	}

	private void vConfirmIAP() {
		Debug.Log("----- vConfirmIAP() -----");

		Callback<bool> t_cSuccessCallback = (bool p_fSuccess) => {
			displayLoadingOverlay( false );
			if(p_fSuccess){
				Debug.Log("<<<<< Successfully Purchased Coins in Rejuv Menu! >>>>>");
				// Recomputes with the new coin total, which can now lead to the buy path, and
				// restarts the timer.
				vSetValues();
				return; }

			Debug.LogWarning("<<<<< Failed to Purchase Coins in Rejuv Menu! >>>>>");
			vCancel();
			return;
		};

		// Stops the countdown so the purchase cannot time out the dialog; the overlay blocks both
		// buttons until the result arrives.
		m_fTimed = false;
		displayLoadingOverlay( true );
		if(BatsStoreKitEventListener.BillingSupported) {
			BatsStoreKitEventListener.vPurchaseItem( "com.welnono.levamp.iap01", t_cSuccessCallback );
		} else {
			Debug.LogError( "<<<< Can't make payments...sorry." );
			vCancel();
		}
	}

	void vCancel() {
		displayLoadingOverlay( false );
		SuccessCallback(false);
		vClose();
	}

	// Show or hide the loading overlay and block the buttons while a transaction is going through.
	void displayLoadingOverlay(bool p_active) { 
		if(loadingOverlay) {
			loadingOverlay.SetActive( p_active );
			DebugLogs.Log("Loading Overlay: "+ p_active);
		}
		
		// Only BoxColliders are toggled.
		Collider bc_ConfirmButton = ConfirmButton.gameObject.GetComponent<BoxCollider>();		
		Collider bc_CancelButton = CancelButton.gameObject.GetComponent<BoxCollider>();
		if(bc_ConfirmButton) {
			bc_ConfirmButton.enabled = !p_active; DebugLogs.Log("Confirm Button: "+ bc_ConfirmButton.enabled);
		}
		if(bc_CancelButton) {
			bc_CancelButton.enabled = !p_active; DebugLogs.Log("Quit Button: "+ bc_CancelButton.enabled);
		}
	}

	//Update is called once per frame
	private void Update() {
		// Escape cancels at any time, even while a purchase is pending.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			vCancel();
			return; }

		UpdateRealTimeDelta();
		if(m_fTimed) {
			m_rTimeout -= realTimeDelta;
			// The warning sound starts once 3 seconds or less remain. ignoreListenerPause lets it
			// play even while the audio listener is paused.
			if((m_rTimeout <= 3f) && !TimerAudio.isPlaying) {
				TimerAudio.ignoreListenerPause = true;
				TimerAudio.Play();
			}
			if(m_rTimeout <= 0f) {
				TimerAudio.Stop();
				vCancel();
				// Disabling the component stops Update, so the timeout cannot fire again.
				enabled = false;
			}
			// For example, a 10 s total with 4 s left shows 0.4.
			TimerSlider.sliderValue = Mathf.Clamp01(m_rTimeout/TimeoutTime);
			return;
		}
		TimerAudio.Stop();
	}

	public static bool fOpen(Callback<bool> p_Callback = null)
	{
		// A null callback refuses to open the dialog, so SuccessCallback is set whenever the
		// dialog runs.
		if(p_Callback == null) {
			return false; }

		if(SceneManager.isSceneLoaded(mc_sceneName)) {
			SceneManager.UnloadScene(mc_sceneName); }

		SuccessCallback = p_Callback;

		AdsManager.destroyBanner();
		SceneManager.LoadScene( mc_sceneName );
		return true;
	}

	public void vClose() {
		TimerAudio.Stop();
		foreach(UITweener t_uiTween in MainTweeners) {
			// The tween named Ghost runs its outro at 60% of its duration, so it leaves faster
			// than the others.
			if(t_uiTween.name == "Ghost") {
				t_uiTween.duration = t_uiTween.duration * 0.6f; }
			t_uiTween.Play( false ); }
		// Disabling every child collider blocks further clicks during the outro.
		Collider[] t_Colliders = GetComponentsInChildren<Collider>();
		foreach(Collider t_uiCollider in t_Colliders) {
			t_uiCollider.enabled = false; }
		// The coroutine keeps running after enabled is set to false below, because disabling a
		// component does not stop its coroutines.
		StartCoroutine(ieUnload(2));
		NGUITools.PlaySound( CloseAudioClip, true );
		enabled = false;
	}

	private IEnumerator ieUnload(float t_rDuration) {
		float t_rStart = Time.realtimeSinceStartup;
		// The wait is measured with realtimeSinceStartup, so it ends even when time scale is 0.
		do { yield return null; } while( (Time.realtimeSinceStartup - t_rStart) < t_rDuration );
		SceneManager.UnloadScene( mc_sceneName );
	}
}
