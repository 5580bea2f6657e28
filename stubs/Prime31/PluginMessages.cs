// Stand-in for the way a native plug-in answers the game: not inside the call that asked, but on a
// later frame, through a message to a game object (UnitySendMessage). The plug-in stand-ins
// (Prime31's billing and Play Games, Facebook, GCM) post their answers here; a hidden object runs
// them at its next Update. So a callback never runs inside the call that asked for it, and a retry
// made from a callback waits for the next frame, as with the real plug-ins. FrameLoop.Reset
// destroys the object and with it the answers not yet delivered.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class PluginMessages : MonoBehaviour
{
	private static PluginMessages s_Instance;
	private readonly List<Action> m_Pending = new List<Action>();

	/// Runs the message at the next Update of the hidden object (the next frame at the latest).
	internal static void vPost(Action message)
	{
		if (!s_Instance)
		{
			GameObject go = new GameObject("PluginMessages");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<PluginMessages>();
		}
		s_Instance.m_Pending.Add(message);
	}

	private void Update()
	{
		if (m_Pending.Count == 0)
		{
			return;
		}
		// Answers posted while these run wait for the next frame.
		Action[] due = m_Pending.ToArray();
		m_Pending.Clear();
		foreach (Action message in due)
		{
			try
			{
				message();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
