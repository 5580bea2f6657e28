/*
 * Tracks hit points between 0 and a maximum. Awake makes the maximum at least 1 and clamps the
 * starting value into 1 to max. Each OnEnable calls vReset, which restores the starting health and
 * recomputes the maximum. bGetHurt records the damage info and subtracts the damage through the
 * virtual vAdjustHealth, so subclasses can change how damage, death and reset behave.
 */
using UnityEngine;

public class SDamageInfo
{
	public EDamage					m_eType;

	public float					m_fDamage;
	
	public GameObject				m_poAttackerObject;
	public Component				m_poAttackerComponent;
	
	public SDamageInfo()
	{
	}
}

public class Health : CBaseComponent
{
	public float					m_HealthMaxInitial;		// Total health
	public float					m_HealthInitial;		// Starting health (Don't let it go over max!)
	
	protected float					m_HealthMax;
	protected float					m_Health;				// Current health
	
	SDamageInfo						m_LastDamageInfo;
	
	void Awake()
	{
		m_HealthMax = Mathf.Max(1f, m_HealthMaxInitial);
		// Example: a max of 0 and a start of 5 become a max of 1 and a start of 1.
		m_HealthInitial = Mathf.Clamp(m_HealthInitial, 1f, m_HealthMax);
	}
	
	void OnEnable()
	{
		vReset();
	}
	
	protected virtual void vReset()
	{
		m_Health = m_HealthInitial;
		m_HealthMax = Mathf.Max(1f, m_HealthMaxInitial);
	}
	
	public float fGetHealth()
	{
		return m_Health;
	}
	
	public float fGetHealthInitial()
	{
		return m_HealthInitial;
	}
	
	public float fGetHealthMax()
	{
		return m_HealthMax;
	}
	
	public float fGetHealthPercent()
	{
		// The zero check covers vSetHealthMax, which allows a maximum of 0.
		return (m_HealthMax > 0f ? m_Health / m_HealthMax : 0f);
	}
	
	public virtual bool bAlive()
	{
		return (m_Health > 0f);
	}
	
	public bool bDead()
	{
		return (!bAlive());
	}
	
	public SDamageInfo poGetLastDamageInfo()
	{
		return m_LastDamageInfo;
	}
	
	public virtual void vAdjustHealth(float fValue)
	{
		// Example: health 30, max 100 and an adjustment of -50 give 0, not -20.
		m_Health = Mathf.Clamp(m_Health + fValue, 0f, m_HealthMax);
	}
	
	public virtual bool bGetHurt(SDamageInfo oDamageInfo)
	{
		m_LastDamageInfo = oDamageInfo;
		
		vAdjustHealth(-oDamageInfo.m_fDamage);
		
		return true;
	}
	
	public void vSetHealth(float fValue)
	{
		m_Health = Mathf.Clamp(fValue, 0f, m_HealthMax);
	}
	
	public void vSetHealthMax(float fValue)
	{
		m_HealthMax = Mathf.Max(0f, fValue);
		// Lowering the maximum also lowers current health to fit under it.
		m_Health = Mathf.Min(m_Health, m_HealthMax);
	}
}
