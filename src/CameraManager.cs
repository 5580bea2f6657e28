/*
 * Switches between camera objects that are children of this component's transform. It keeps one of
 * them active and records it as the current camera, but never toggles the child that is
 * Camera.main. Awake selects the default camera before publishing the instance, and callers can
 * then choose other cameras by child name.
 */
using UnityEngine;

public class CameraManager : CBaseComponent 
{
	private static CameraManager 	instance		= null;
	
	
	public GameObject 			defaultCamera;
	
	private	Transform			m_MyTransform;
	
	private	GameObject			currentCamera;

    void Awake()
    {
		m_MyTransform = this._transform;
        SetActiveCamera(defaultCamera);
		instance = this;
    }
	
	public static CameraManager Instance()
	{
		return instance;
	}
	
	public GameObject GetActiveCamera()
	{
		return currentCamera;
	}
	
	public void SetActiveCamera(string cameraName)
	{
		int transformCount = m_MyTransform.childCount;
		GameObject newObject = null;
		for (int i = 0; i < transformCount; i++)
		{
			GameObject testObject = m_MyTransform.GetChild(i).gameObject;
			if (testObject.name == cameraName)
			{
				newObject = testObject;
				break;
			}
		}
		
		if (newObject)
		{
			if (newObject != currentCamera)
			{
				SetActiveCamera(newObject);
			}
			else
			{
				// Choosing the camera that is already current disables and re-enables it, so its
				// OnDisable and OnEnable handlers run again.
				newObject.SetActive(false);
				newObject.SetActive(true);
			}
		}
	}
	
	private void SetActiveCamera(GameObject newCamera)
    {
		int transformCount = m_MyTransform.childCount;
		bool visible;
		GameObject mainCamera = Camera.main.gameObject;
        for (int i = 0; i < transformCount; i++)
        {
			GameObject testObject = m_MyTransform.GetChild(i).gameObject;
			if (testObject == mainCamera)
			{
				continue;
			}
            visible = (testObject == newCamera);
			testObject.SetActive(visible);
			if (visible)
			{
				currentCamera = testObject;
			}
        }
    }
}
