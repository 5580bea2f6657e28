/*
 * Moves one sign ahead of the run in steps of m_DistanceBetween along the treadmill's total
 * distance, writes that milestone on its label, and plays an effect and sound once LeVamp's x
 * reaches it. OnEnable resets the milestone and position, and a coroutine finds the child Renderer
 * and hides it. Update stays idle until that Renderer is found, then shows the sign at each new
 * milestone. vRetry nudges the sign along x.
 */
using UnityEngine;
using System.Collections;

// ********
// Distance sign

public class DistanceSign : CBaseComponent 
{
	public float m_DistanceBetween;
	/// <summary>
	/// How far before the run reaches a milestone the sign is moved to it, so it is in place before
	/// it is reached.
	/// </summary>
	public float m_SpawnAheadDistance;
	public float m_RetryOffset;
	public LayerMask m_RaycastLayerMask;
	
	public GameObject                   m_VFXPass;               //vfx to play when this is hit
    public AudioHelper.AudioClipContainer m_SoundGlint;

    Transform m_Transform;
	Vector3 m_OriginalPosition = Vector3.zero;
	UILabel m_UILabel;
	Renderer m_Renderer;
	
	/// <summary>
	/// Last milestone shown; 0 until the first step, then always a multiple of m_DistanceBetween.
	/// </summary>
	float m_LastDistance;
	bool m_Passed;
	
	void Awake()
	{
		m_Transform = _transform;
		m_OriginalPosition = m_Transform.position;
		m_UILabel = _gameobject.GetComponentInChildren<UILabel>();
	}
	
	void OnEnable()
	{
		m_LastDistance = 0;
		m_Transform.position = m_OriginalPosition;
		m_Passed = false;
		StartCoroutine(vGetReady());
	}

    IEnumerator vGetReady()
	{
		while(m_Renderer == null)
		{
			m_Renderer = _gameobject.GetComponentInChildren<Renderer>();
			
			if (m_Renderer != null)
				break;
			
			yield return true;		
		}
		
		// make initially invisible
		m_Renderer.enabled = false;
		
		yield return true;
	}
	
	void OnDisable()
	{
		if (m_Renderer != null)
			m_Renderer.enabled = false;
		
		if (m_UILabel != null)
			m_UILabel.text = string.Empty;
	}
	
	void Update()
	{
		if (m_Renderer == null || m_DistanceBetween <= 0 || Treadmill.poGetInstance() == null || SessionData.bGameReady() == false)
			return;

		float t_CurrentRun = Treadmill.poGetInstance().fGetTotalDistance();
        // This is negative until the run plus m_SpawnAheadDistance reaches the next milestone.
        // With a spacing of 100 and a lead of 30, starting from 0, it fires once the run reaches
        // 70. Only one step is taken per frame, so a large jump is caught up over several frames.
        float t_NextDistanceSign = t_CurrentRun - m_LastDistance - m_DistanceBetween + m_SpawnAheadDistance;
        if (t_NextDistanceSign >= 0)
        {
            m_Passed = false;
            m_Renderer.enabled = true;


            //increment the displayed distance each distance sign.
            m_LastDistance += m_DistanceBetween;

            //Position:
            Vector3 pos = m_Transform.position;
            pos.x = Mathf.Max(pos.x, m_LastDistance);
            m_Transform.position = pos;

            SnapToGround.bSnapToGround(m_Transform, m_RaycastLayerMask);

            //Update the distance written onto the sign:
            if (m_UILabel != null)
            {
                if (m_LastDistance < 1000)
                {
                    m_UILabel.text = ((int)m_LastDistance).ToString() + " #";
                }
                else
                {
                    // At 2550 this gives 2 and 5, shown as 2.5 k#.
                    int km_large_digit = (int)(m_LastDistance / 1000);
                    //small digit: SHOULD always be a multiple or 100, ie it should KNOW that the last two digits are zeroes
                    int km_small_digit = (int)((m_LastDistance - km_large_digit * 1000) / 100);
                    m_UILabel.text = km_large_digit + "." + km_small_digit + " k#";
                }
            }
        }



        //check if the vamp has hit this yet:
        if (!m_Passed)
		{
			if (m_Transform.position.x <= LeVamp.poGetTransform().position.x)
			{
				m_Passed = true;
				VFXManager.poPlayAttached(m_VFXPass, m_Transform, true);
                if (t_CurrentRun > 99)
                {
				    AudioManager.vPlaySFXAtPoint(m_SoundGlint,m_Transform, 0.15f);
			    }
            }
		}
	}
	
	public void vRetry()
	{
		m_Transform.position += new Vector3(m_RetryOffset, 0, 0);
		SnapToGround.bSnapToGround(m_Transform, m_RaycastLayerMask);
	}
}
