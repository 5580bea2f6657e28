/*
 * On Start, writes a fixed build string plus the device's atlas and font type names into this
 * object's UILabel, if it has one.
 */
using UnityEngine;

public class ShowBuildNumber : CBaseComponent {
	
	UILabel textObject;
	string buildRevision = "Build 0.1.27.0";

	void Start()
	{
		if (buildRevision == null)
			gameObject.SetActive(false);
		
		textObject = _gameobject.GetComponent<UILabel>();
		if (textObject)
			textObject.text = buildRevision + " " + DeviceManager.m_AtlasTypeName +"/" + DeviceManager.m_FontTypeName;
	}
}
