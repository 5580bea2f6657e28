// Stand-in for NGUI's UICamera: marks a camera as one that draws UI and sends NGUI's input events
// (OnClick, OnPress, OnHover...). There is no input here: whoever plays the host's part sends those
// events, for instance with Notify. It keeps the list of UI cameras so mainCamera can name the
// first.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	private static readonly List<UICamera> s_List = new List<UICamera>();

	private Camera mCam;

	/// The camera on this object.
	public Camera cachedCamera
	{
		get
		{
			if (mCam == null)
				mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	/// The camera of the first UI camera that is active and enabled (else of the first that
	/// exists), or null.
	public static Camera mainCamera
	{
		get
		{
			UICamera first = null;
			foreach (UICamera uc in s_List)
			{
				if (uc == null)
					continue;
				if (uc.isActiveAndEnabled)
					return uc.cachedCamera;
				if (first == null)
					first = uc;
			}
			return first != null ? first.cachedCamera : null;
		}
	}

	/// Sends an NGUI event (OnClick, OnPress with a bool...) to an active object, as the camera
	/// does when the player touches it.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	private void Awake()
	{
		s_List.RemoveAll(uc => uc == null);
		s_List.Add(this);
	}

	private void OnDestroy()
	{
		s_List.Remove(this);
	}
}
