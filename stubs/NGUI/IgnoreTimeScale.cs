// Stand-in for NGUI's IgnoreTimeScale: a base behaviour that measures real (unscaled) time between
// its own calls, so popups, tweens and animations keep moving while the game is paused
// (Time.timeScale 0). Time comes from Time.realtimeSinceStartup.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	private float m_fLastTime;
	private float m_fDelta;
	private bool m_bTimeStarted;

	/// Real seconds measured by the last UpdateRealTimeDelta call.
	public float realTimeDelta { get { return m_fDelta; } }

	/// Starts the real-time measure again, so time spent disabled is not counted.
	protected virtual void OnEnable()
	{
		m_bTimeStarted = true;
		m_fDelta = 0f;
		m_fLastTime = Time.realtimeSinceStartup;
	}

	/// Measures the real time since the previous call (or since OnEnable) and returns it.
	protected float UpdateRealTimeDelta()
	{
		float fNow = Time.realtimeSinceStartup;
		if (!m_bTimeStarted)
		{
			m_bTimeStarted = true;
			m_fDelta = 0f;
		}
		else
		{
			m_fDelta = Mathf.Max(0f, fNow - m_fLastTime);
		}
		m_fLastTime = fNow;
		return m_fDelta;
	}
}
