/*
 * Shows a label that drifts and fades, usually spawned with vSpawn. vSpawn takes a "FloatingText"
 * object from Recycler and sets the label's text and color. Each OnEnable resets the timer and
 * alpha and, unless m_Infinite is set, starts a coroutine. Each frame the coroutine moves the
 * object by m_Velocity, keeps the label opaque for m_OpaqueTime, then fades it linearly over
 * m_FadeOutTime and deactivates the object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ManagedReferenceAtlas
{
	[SerializeField] public UIAtlas ReferenceAtlas						= null;
	[SerializeField] public string TargetAtlasName						= string.Empty;
}

[System.Serializable]
public class ManagedReferenceFont
{
	[SerializeField] public UIFont	ReferenceFont						= null;
	[SerializeField] public string	TargetAtlasName						= string.Empty;
}

public class FloatingText : CBaseComponent
{
	public bool				m_Infinite;
	public float			m_OpaqueTime;
	public float			m_FadeOutTime;
	public Vector3			m_Velocity;
	
	// Cache independent components up front
	Transform		m_Transform;
	UILabel			m_UILabel;
	
	float			m_Timer;

	void Awake()
	{
		m_Transform = _transform;
		m_UILabel = _gameobject.GetComponent<UILabel>();
		
		// The component needs a UILabel on the same object, and without one it removes itself.
		if (!m_UILabel) { Destroy(this); }
	}
	
	void OnEnable()
	{
		m_Timer = 0f;
		m_UILabel.alpha = 1f;
		
		if (!m_Infinite)
		{
			StartCoroutine(vUpdate());			
		}
	}
	
	// Updates timer/components with regards to delta time and frame-rate
	IEnumerator vUpdate()
	{
		float fTotalTime = m_OpaqueTime + m_FadeOutTime;
		
		while (m_Timer < fTotalTime)
		{
			m_Timer += Time.deltaTime;
		
			m_Transform.position += (m_Velocity * Time.deltaTime);
			
			if (m_Timer > m_OpaqueTime)
			{
				// Example: opaque time 1 and fade time 2 give alpha 1 - (2 - 1) / 2 = 0.5 at timer
				// 2.
				m_UILabel.alpha = 1f - ((m_Timer - m_OpaqueTime) / (fTotalTime - m_OpaqueTime));
			}

			yield return true;
		}
		
		// Because OnEnable resets the timer, enabling the object again restarts the whole drift
		// and fade.
		gameObject.SetActive(false);
	}
	
	public static void vSpawn(string szText, Vector3 vecPosition, Quaternion oRotation, 
		Transform poParentToTransform, Color cMultiplierColor)
	{
		// Null or empty text spawns nothing.
		if (szText == null || szText.Length <= 0) { return; }

		Transform oTransform = Recycler.poGetObject("FloatingText", vecPosition, oRotation, poParentToTransform);
		if (!oTransform) { return; }
		
		UILabel oLabel = oTransform.GetComponent<UILabel>();
		if (!oLabel) { return; }
		
		oLabel.text = szText;
		oLabel.color = cMultiplierColor;
	}
}
