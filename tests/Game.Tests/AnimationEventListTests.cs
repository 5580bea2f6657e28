using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// Animation events reach the listener through AnimationEventList, filtered by the primary clip.
	public class AnimationEventListTests : World
	{
		class Listener : ICallbackListener
		{
			public readonly List<string> m_Calls = new List<string>();
			public void vCallback(string szCallback) { m_Calls.Add(szCallback); }
			public void vCallback(string szCallback, int nData) { m_Calls.Add(szCallback + " " + nData); }
			public void vCallback(string szCallback, float fData) { m_Calls.Add(szCallback + " " + fData); }
			public void vCallback(string szCallback, string szData) { m_Calls.Add(szCallback + " " + szData); }
			public void vCallback(string szCallback, UnityEngine.Object poObject) { m_Calls.Add(szCallback + " " + poObject); }
		}

		// Made in the constructor: field initialisers would run before World resets the world.
		readonly GameObject m_Character;
		readonly Animation m_Animation;
		readonly AnimationEventList m_EventList;
		readonly Listener m_Listener = new Listener();
		readonly AnimationClip m_Strong;
		readonly AnimationClip m_Weak;

		public AnimationEventListTests()
		{
			m_Character = new GameObject("LeVamp");
			m_Strong = new AnimationClip { name = "FlyStrong" };
			m_Weak = new AnimationClip { name = "FlyWeak" };
			m_Animation = m_Character.AddComponent<Animation>();
			m_Animation.AddClip(m_Strong, m_Strong.name);
			m_Animation.AddClip(m_Weak, m_Weak.name);
			m_EventList = m_Character.AddComponent<AnimationEventList>();
			m_EventList.vSetListener(m_Listener);
		}

		/// Fires an event of the clip as Unity does: a message named after its function, carrying it.
		void vFire(AnimationClip poClip, string szFunction, string szParameter = "")
		{
			AnimationEvent oEvent = new AnimationEvent { functionName = szFunction, stringParameter = szParameter, animationState = m_Animation[poClip.name] };
			m_Character.SendMessage(szFunction, oEvent);
		}

		[Fact]
		public void EventReachesTheListener()
		{
			vFire(m_Strong, "vAnimEvent_Damage");
			vFire(m_Strong, "vSetHead", "HeadJoy");
			Assert.Equal(new[] { "vAnimEvent_Damage", "vSetHead HeadJoy" }, m_Listener.m_Calls);
		}

		[Fact]
		public void OnlyThePrimaryClipsEventsPass()
		{
			// As LeVamp does while blending the fly clips: the strongest one leads.
			m_EventList.vSetPrimaryAnimationClip(m_Strong);
			vFire(m_Weak, "vPlayWingFlapSFX");
			vFire(m_Strong, "vPlayWingFlapSFX");
			Assert.Equal(new[] { "vPlayWingFlapSFX" }, m_Listener.m_Calls);
			Assert.Same(m_Strong, m_EventList.vGetPrimaryAnimationClip());
		}
	}
}
