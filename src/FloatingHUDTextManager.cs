/*
 * Keeps a static pool of floating HUD text objects, created from prefab as children of this
 * object, and lets any code show text that follows a given Transform through vAddText. The
 * dictionary and instance are static, so pooled objects persist across enables, and vAddText does
 * nothing until Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloatingHUDTextManager : CBaseComponent
{
	#region Public Vars
	public GameObject prefab;
	#endregion

	#region Methods
	private static System.Collections.Generic.Dictionary<int, GameObject> m_HUDText = new Dictionary<int, GameObject> ();

	private static FloatingHUDTextManager instance;

	public int m_MaxHUDText = 1;

	private void Awake ()
	{
		FloatingHUDTextManager.instance = this;
	}

	void OnEnable ()
	{
		for (int i = 0; i < this.m_MaxHUDText; ++i)
		{
			// Refills slots that are missing or whose object was destroyed, which Unity reports as
			// null.
			if (!FloatingHUDTextManager.m_HUDText.ContainsKey (i) || FloatingHUDTextManager.m_HUDText [i] == null)
			{
				m_HUDText [i] = NGUITools.AddChild (gameObject, prefab);
			}
		}
	}

	public static void vAddText (Transform oWhere, object oWhat, Color oColor, float fDuration)
	{
		if (FloatingHUDTextManager.instance)
		{
			GameObject hudTextObject;
			UIFollowTarget[] foundFollowTargets;
			HUDText hudTextScript = null;
		
			bool bDone = false;
			// The update clause sets bDone instead of advancing i, so the body runs at most once
			// and uses slot 0.
			for (int i = 0; (i < FloatingHUDTextManager.instance.m_MaxHUDText) && (!bDone); bDone = true)
			{
				hudTextObject = m_HUDText [i];
				hudTextScript = hudTextObject.GetComponentInChildren<HUDText> ();
			
				// Old follow components are destroyed so only the new one moves the text to
				// oWhere.
				foundFollowTargets = hudTextObject.GetComponents<UIFollowTarget>();
                foreach (UIFollowTarget scriptFound in foundFollowTargets)
                {
                    Object.Destroy(scriptFound);
                }
            
                UIFollowTarget UIFT = hudTextObject.AddComponent<UIFollowTarget>();
				UIFT.target = oWhere;
			
				hudTextScript.Add (oWhat, oColor, fDuration);
			}
		}
	}
	#endregion
}
