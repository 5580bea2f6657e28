// Stand-in for the GCM push plug-in's GCM (Google Cloud Messaging): a plain stand-in that keeps the
// callbacks the game sets and logs what it is asked. Register answers, on a frame after the call
// (see PluginMessages), through the registered callback with a registration id it makes (from a
// Guid; the same one for every later Register until vTestReset); from then on GetRegistrationId
// returns it. No push message ever arrives here.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
	private static Action<string> s_ErrorCallback;
	private static Action<Dictionary<string, object>> s_MessageCallback;
	private static Action<string> s_RegisteredCallback;
	private static Action<string> s_UnregisteredCallback;
	private static Action<int> s_DeleteMessagesCallback;
	private static string s_strRegistrationID;
	private static string s_strMadeID;

	public static void Initialize()
	{
		Debug.Log("GCM.Initialize (stand-in)");
	}

	public static void Register(params string[] senderIds)
	{
		if (senderIds == null || senderIds.Length == 0)
		{
			Debug.Log("GCM.Register (stand-in): no sender id was given.");
			PluginMessages.vPost(() => s_ErrorCallback?.Invoke("INVALID_SENDER"));
			return;
		}
		if (s_strMadeID == null)
		{
			s_strMadeID = "stand-in-gcm-" + Guid.NewGuid().ToString("N");
		}
		string strID = s_strMadeID;
		Debug.Log("GCM.Register(" + string.Join(", ", senderIds) + ") (stand-in): registration id " + strID);
		PluginMessages.vPost(() =>
		{
			s_strRegistrationID = strID;
			s_RegisteredCallback?.Invoke(strID);
		});
	}

	/// The registration id once Register has answered, else null.
	public static string GetRegistrationId()
	{
		return s_strRegistrationID;
	}

	public static void SetErrorCallback(Action<string> callback) { s_ErrorCallback = callback; }
	public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { s_MessageCallback = callback; }
	public static void SetRegisteredCallback(Action<string> callback) { s_RegisteredCallback = callback; }
	public static void SetUnregisteredCallback(Action<string> callback) { s_UnregisteredCallback = callback; }
	public static void SetDeleteMessagesCallback(Action<int> callback) { s_DeleteMessagesCallback = callback; }

	/// For tests only: not registered, no callbacks kept, and the next Register makes a new id.
	public static void vTestReset()
	{
		s_ErrorCallback = null;
		s_MessageCallback = null;
		s_RegisteredCallback = null;
		s_UnregisteredCallback = null;
		s_DeleteMessagesCallback = null;
		s_strRegistrationID = null;
		s_strMadeID = null;
	}
}
