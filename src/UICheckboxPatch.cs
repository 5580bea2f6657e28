/*
 * On each enable, resets the checkbox to its starting state.
 */
using UnityEngine;

public class UICheckboxPatch : MonoBehaviour 
{
	public UICheckbox m_CheckboxToPatch; 
			
	void OnEnable ()
	{
		m_CheckboxToPatch.isChecked = m_CheckboxToPatch.startsChecked;
	}	
}
