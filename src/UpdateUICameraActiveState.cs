/*
 * Keeps the first child UICamera's GameObject active while this component is enabled, turning it
 * on in OnEnable and off in OnDisable.
 */
using UnityEngine;

public class UpdateUICameraActiveState : CBaseComponent {
	UICamera m_uiCamera;
	
    void Awake()
    {
       m_uiCamera = base.GetComponentInChildren<UICamera>();
    }
	
	void OnEnable()
	{
		if (m_uiCamera && !m_uiCamera.gameObject.activeSelf)
		{
			m_uiCamera.gameObject.SetActive(true);
		}
	}
	
	void OnDisable()
	{
		if (m_uiCamera && m_uiCamera.gameObject.activeSelf)
		{
			m_uiCamera.gameObject.SetActive(false);
		}
	}
}
