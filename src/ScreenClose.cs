/*
 * Each time the object is enabled, a coroutine holds it at a fixed distance from the main camera
 * along the line toward the target plus the offset. The coroutine scales it from the start scale
 * to the end scale over the duration, then sends the named message to the target. Awake removes
 * the component if no target is set.
 */
using System.Collections;
using UnityEngine;

public class ScreenClose : CBaseComponent
{
	public GameObject m_Target;
	public Vector3 m_TargetOffset;
	public float m_Distance;
	public float m_Duration;
	public float m_StartScale;
	public float m_EndScale;
	public string m_TargetCallback;
	
	private Transform m_Transform;
	private Transform m_TargetTransform;
	private Vector3 m_OriginalScale = Vector3.zero;
	
	void Awake()
	{
		if(m_Target == null)
		{
			Destroy(this);
			return;
		}
		
		m_Transform = _transform;
		m_TargetTransform = m_Target.transform;
		
		m_OriginalScale = m_Transform.localScale;
	}
	
	void OnEnable()
	{
		StartCoroutine(vUpdate());
	}
	
	private IEnumerator vUpdate()
	{
		Transform poCameraTransform = Camera.main.transform;
		float fPercent = 0.0f;
		
		while(fPercent < 1.0f)
		{
			Vector3 vecToTarget = m_TargetTransform.position + m_TargetOffset - poCameraTransform.position;
			m_Transform.position = poCameraTransform.position + vecToTarget.normalized * m_Distance;
			
			// With a duration of 0.5 at 60 fps, each frame adds about 0.033, so the animation
			// takes about 30 frames; a zero duration finishes in one frame.
			if(m_Duration > 0.0f)
				fPercent += Mathf.Clamp(Time.deltaTime * 1.0f / m_Duration, 0.0f, 1.0f);
			else
				fPercent = 1.0f;
			
			float fScale = Mathf.Lerp(m_StartScale, m_EndScale, fPercent);
			m_Transform.localScale = m_OriginalScale * fScale;
				
			yield return true;
		}
		
		m_Target.SendMessage(m_TargetCallback, this);
	}
}
