// Stand-in for the FlurryAgent wrapper (Flurry analytics): a plain stand-in that keeps and logs
// the events and errors the game reports. Nothing is sent anywhere. Tests read what was logged in
// loggedEvents and loggedErrors; FlurryAgent.vTestReset() starts a fresh agent.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlurryAgent
{
	/// One event as the game logged it.
	public sealed class LoggedEvent
	{
		public string name { get; internal set; }
		/// Empty when the event had none (read-only).
		public IDictionary<string, string> parameters { get; internal set; }
		public bool timed { get; internal set; }
		/// For a timed event: whether endTimedEvent ended it.
		public bool ended { get; internal set; }

		public override string ToString()
		{
			List<string> lstParams = new List<string>();
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				lstParams.Add(pair.Key + "=" + pair.Value);
			}
			return name + (lstParams.Count > 0 ? " {" + string.Join(", ", lstParams) + "}" : string.Empty) + (timed ? (ended ? " (timed, ended)" : " (timed)") : string.Empty);
		}
	}

	/// One error as the game reported it.
	public sealed class LoggedError
	{
		public string errorID { get; internal set; }
		public string message { get; internal set; }
		public string errorClass { get; internal set; }

		public override string ToString()
		{
			return errorID + ": " + message + " (" + errorClass + ")";
		}
	}

	private static FlurryAgent s_Instance;

	private readonly List<LoggedEvent> m_lstEvents = new List<LoggedEvent>();
	private readonly List<LoggedError> m_lstErrors = new List<LoggedError>();

	public static FlurryAgent Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new FlurryAgent();
			}
			return s_Instance;
		}
	}

	/// The events logged, in order (read-only).
	public IList<LoggedEvent> loggedEvents { get { return m_lstEvents.AsReadOnly(); } }

	/// The errors reported, in order (read-only).
	public IList<LoggedError> loggedErrors { get { return m_lstErrors.AsReadOnly(); } }

	public void logEvent(string eventName)
	{
		vKeep(eventName, null, false);
	}

	public void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		vKeep(eventName, parameters, false);
	}

	/// A timed event runs until endTimedEvent(eventName).
	public void logEvent(string eventName, bool timed)
	{
		vKeep(eventName, null, timed);
	}

	public void endTimedEvent(string eventName)
	{
		LoggedEvent running = m_lstEvents.FindLast(e => e.timed && !e.ended && e.name == eventName);
		if (running == null)
		{
			Debug.Log("Flurry (stand-in): endTimedEvent " + eventName + ": no such timed event is running.");
			return;
		}
		running.ended = true;
		Debug.Log("Flurry (stand-in): endTimedEvent " + eventName);
	}

	public void onError(string errorID, string message, string errorClass)
	{
		LoggedError error = new LoggedError { errorID = errorID, message = message, errorClass = errorClass };
		m_lstErrors.Add(error);
		Debug.Log("Flurry (stand-in): onError " + error);
	}

	/// For tests only: the next Instance is a fresh agent with nothing logged.
	public static void vTestReset()
	{
		s_Instance = null;
	}

	private void vKeep(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		LoggedEvent logged = new LoggedEvent
		{
			name = eventName,
			parameters = new System.Collections.ObjectModel.ReadOnlyDictionary<string, string>(parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>()),
			timed = timed,
		};
		m_lstEvents.Add(logged);
		Debug.Log("Flurry (stand-in): logEvent " + logged);
	}
}
