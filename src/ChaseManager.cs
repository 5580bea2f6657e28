using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Knows the mobs chasing LeVamp and whether they have caught him.
/// </summary>
public class ChaseManager : CBaseComponent
{
	private static ChaseManager s_poSingleton = null;
	private static List<Transform> m_Mobs = new List<Transform>();


	public static ChaseManager poGetInstance()
	{
		return s_poSingleton;
	}

	/// <summary>
	/// Each entry of m_WhippingBoyMobMember starts empty.
	/// </summary>
	public static void vInitPersistentData()
	{
		if (PersistentData.m_WhippingBoyMobMember == null)
		{
			PersistentData.m_WhippingBoyMobMember = new string[8];
		}
		for (int i = 0; i < PersistentData.m_WhippingBoyMobMember.Length; ++i)
		{
			PersistentData.m_WhippingBoyMobMember[i] = string.Empty;
		}
	}

	public static void vRegisterMob(Transform poMob)
	{
		// Mobs of an unloaded scene are dropped here, as they are never unregistered.
		for (int i = m_Mobs.Count - 1; i >= 0; --i)
		{
			if (!m_Mobs[i])
			{
				m_Mobs.RemoveAt(i);
			}
		}
		if (poMob && !m_Mobs.Contains(poMob))
		{
			m_Mobs.Add(poMob);
		}
	}

	/// <summary>
	/// The mob catches LeVamp when he dies: his Dead state is where a death counts as
	/// MissionGetCaughtNMobs.
	/// </summary>
	public bool bIsCaught()
	{
		if (!LeVamp.poGetInstance())
		{
			return false;
		}
		// Only a mob still in the scene can have caught him.
		for (int i = m_Mobs.Count - 1; i >= 0; --i)
		{
			if (m_Mobs[i])
			{
				return LeVamp.eGetCurrentState() == EStateMachineState.Dead;
			}
		}
		return false;
	}

	private void Awake()
	{
		// A second instance removes only this component, and the first one stays as the singleton.
		if (s_poSingleton)
		{
			Destroy(this);
			return;
		}

		s_poSingleton = this;
	}
}
