/*
 * Keeps a checkbox in step with the stored tutorials setting and shows a localized On or Off
 * label; on disable, the setting is applied and saved.
 */
using UnityEngine;


[RequireComponent (typeof(UICheckbox))]
public class ToggleTutorialsCheckbox : CBaseComponent 
{
	private bool m_initialized = false;
	
	private UICheckbox m_checkBox;	    public UILocalize m_stateLabelLocalize;

	void Awake()
	{
		m_checkBox = GetComponent<UICheckbox>();
	}
	
	void Start()
	{
		if (m_checkBox == null)
			m_checkBox = GetComponent<UICheckbox>();

		UpdateCheckedState();
	}
	
	void Update()
	{
		
	}
	
	void OnEnable()
	{
		m_initialized = false;
	}
	
	public void UpdateCheckedState()
	{
		m_checkBox.isChecked = PersistentData.bTutorialsAreEnabled;
	}

	public void SetTutorialsEnabled(bool enabled)
	{
		// The first call after each enable only sets m_initialized and does not change the stored
		// setting; later calls store the value passed in.
		if(!m_initialized)
		{
			m_initialized = true;
		}
		else
		{
			PersistentData.bTutorialsAreEnabled = enabled;
		}

		if (m_stateLabelLocalize) {
			// The label reflects the stored setting, which is unchanged on that first call.
			m_stateLabelLocalize.key = PersistentData.bTutorialsAreEnabled ? "On" : "Off";
			m_stateLabelLocalize.Localize ();
		}

	}

	void OnDisable()
	{
		// Applies the setting to TutorialManager and saves it.
		TutorialManager.vSetActiveState(PersistentData.bTutorialsAreEnabled);
		PersistentData.vSave();
	}

}
