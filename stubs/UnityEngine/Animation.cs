// Stand-in for Unity's Animation component: it holds named clips and their AnimationStates and
// records what plays (Play, CrossFade and Blend start states, Stop stops them); there is no art to
// move, so Sample does nothing. A state's time follows the game clock (see AnimationState).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		/// A clip under the name its state has.
		[Serializable]
		private class NamedClip
		{
			public AnimationClip m_Clip;
			public string m_Name;
		}

		[SerializeField] private AnimationClip m_Clip;
		[SerializeField] private List<NamedClip> m_Clips = new List<NamedClip>();
		[SerializeField] private WrapMode m_WrapMode = WrapMode.Default;
		private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		/// The default clip, played by Play(); setting it also adds it under its name if missing.
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && poFindClip(value.name) == null)
					AddClip(value, value.name);
			}
		}

		/// The wrap mode of new states; setting it sets every state's, as in Unity.
		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set
			{
				m_WrapMode = value;
				foreach (AnimationState state in this)
					state.wrapMode = value;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null || string.IsNullOrEmpty(newName))
				return;
			m_Clips.RemoveAll(c => c.m_Name == newName);
			m_States.Remove(newName);
			NamedClip entry = new NamedClip();
			entry.m_Clip = clip;
			entry.m_Name = newName;
			m_Clips.Add(entry);
		}

		private NamedClip poFindClip(string name)
		{
			return m_Clips.Find(c => c.m_Name == name && c.m_Clip != null);
		}

		public AnimationClip GetClip(string name)
		{
			NamedClip entry = poFindClip(name);
			return entry != null ? entry.m_Clip : null;
		}

		/// The state of the clip of this name, or null when there is none.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (name != null && m_States.TryGetValue(name, out state))
					return state;
				NamedClip entry = name != null ? poFindClip(name) : null;
				if (entry == null)
					return null;
				state = new AnimationState(this, entry.m_Clip, name, m_WrapMode);
				m_States[name] = state;
				return state;
			}
		}

		public IEnumerator GetEnumerator()
		{
			List<AnimationState> states = new List<AnimationState>();
			foreach (NamedClip entry in m_Clips.ToArray())
			{
				AnimationState state = this[entry.m_Name];
				if (state != null && !states.Contains(state))
					states.Add(state);
			}
			return states.GetEnumerator();
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in this)
				{
					if (state.bPlaying)
						return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.bPlaying;
		}

		/// Plays the default clip; false when there is none.
		public bool Play()
		{
			if (m_Clip == null)
				return false;
			if (poFindClip(m_Clip.name) == null)
				AddClip(m_Clip, m_Clip.name);
			return Play(m_Clip.name);
		}

		/// Plays the named clip and stops the others; false, with a warning, when there is no such clip.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState other in this)
			{
				if (other != state)
					other.vStop();
			}
			state.vPlay(1f);
			return true;
		}

		/// Here the fade is immediate: the same as Play.
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// Sets the state's weight at once; a weight above 0 starts it. Other states play on.
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be blended because it couldn't be found!");
				return;
			}
			if (targetWeight > 0f && !state.bPlaying)
				state.vPlay(targetWeight);
			else
				state.weight = targetWeight;
		}

		public void Stop()
		{
			foreach (AnimationState state in this)
				state.vStop();
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
				state.vStop();
		}

		/// There is nothing to pose here.
		public void Sample() { }
	}
}
