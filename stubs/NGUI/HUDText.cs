// Stand-in for the HUDText add-on of NGUI: floating texts (scores, damage) that show for a while
// and fade. Nothing is drawn; Add keeps each text with its colour and the real time it goes away,
// and the texts expire on the frame loop. Numbers are shown with their sign ("+10", "-5").
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	/// One floating text.
	public class Entry
	{
		public string text;
		public Color color;
		public float stay;
		public float time;
	}

	/// Seconds a text takes to fade after its stay.
	public float fadeDuration = 1f;

	private readonly List<Entry> m_Entries = new List<Entry>();

	/// The texts still showing, oldest first.
	public List<Entry> entries { get { return m_Entries; } }

	public bool isVisible { get { return m_Entries.Count > 0; } }

	public void Add(object obj, Color c, float stayDuration)
	{
		if (obj == null || !enabled)
			return;
		string text;
		if (obj is float || obj is double || obj is int || obj is long)
		{
			double value = System.Convert.ToDouble(obj);
			if (value == 0)
				return;
			text = (value > 0 ? "+" : "-") + System.Math.Round(System.Math.Abs(value)).ToString();
		}
		else
		{
			text = obj.ToString();
		}
		Entry e = new Entry();
		e.text = text;
		e.color = c;
		e.stay = stayDuration;
		e.time = Time.realtimeSinceStartup;
		m_Entries.Add(e);
	}

	private void Update()
	{
		float fNow = Time.realtimeSinceStartup;
		m_Entries.RemoveAll(e => fNow - e.time > e.stay + fadeDuration);
	}
}
