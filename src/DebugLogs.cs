/*
 * Collects log lines in one static string and draws it as a GUI label, on screen only in debug
 * mode.
 */
using UnityEngine;

public class DebugLogs : MonoBehaviour 
{	

	static string m_log = string.Empty;	
	public bool m_debugMode = false;

	void Awake()
	{
		Log("DebugLogs:");
	}

	public static void Log(string pLog)
	{
		m_log += pLog;
		m_log += "\n";
	}

	void OnGUI()
	{
		float x;
		
		if(m_debugMode)
			x = 0;
		else
			x = Screen.width;
		
		GUI.Label (new Rect(x, 0, Screen.width * 0.5f, Screen.height), m_log);
	}

}
