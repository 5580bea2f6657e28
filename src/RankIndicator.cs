/*
 * Shows a rank label and a row of point markers for the rank held in m_rankValue, reading rank
 * data from RankManager. UpdatePoints decides how many markers light and keeps that count in a
 * field that OnDisable resets. GetLastEnabledPointPosition reports where the last lit marker sits.
 */
using UnityEngine;

public class RankIndicator : CBaseComponent
{

	public int			m_rankValue;
	public UILabel		m_rankName;

	public UISprite[]	m_pointMarkers;
	private int			m_currentPoints = 0;


	void Start()
	{
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		m_currentPoints = 0;
	}

	void Initialize()
	{
		UpdateAllRankInfo();
	}
	
	public void UpdateAllRankInfo()
	{
		UpdateRankName();
		UpdatePoints();
	}

	void UpdateRankName()
	{
		string rank = RankManager.szGetRank(m_rankValue);
		
		if ( m_rankName )
		{
			int nRank = RankManager.nGetRank();
			// The number shown is RankManager's current rank plus one, so 4 becomes "5. " followed
			// by the name for m_rankValue.
			m_rankName.text = (nRank+1).ToString() + ". " + rank;
			m_rankName.effectDistance = new Vector2(2, 2);
		}
	}

	public Vector3 GetLastEnabledPointPosition()
	{
		Vector3 lastPointPosition = Vector3.zero;

		// Returns Vector3.zero when no points are lit. It also returns zero when the marker has an
		// anchor whose container widget is null.
		if(m_currentPoints > 0)
		{
			int lastPointIndex = m_currentPoints - 1;
			UIAnchor lastPointAnchor = m_pointMarkers[lastPointIndex].GetComponent<UIAnchor>();

			if(lastPointAnchor != null)
			{
				UIWidget lastPointWidget = lastPointAnchor.widgetContainer;

				if(lastPointWidget != null)
				{
					lastPointPosition = lastPointWidget.cachedTransform.position;
				}
			}
			else
			{
				lastPointPosition = m_pointMarkers[lastPointIndex].cachedTransform.position;
			}
		}

		return lastPointPosition;
	}

	public void UpdatePoints()
	{
		int moddedRank = RankManager.nGetModdedRank();
		// For any other rank each call adds one point, so repeated calls keep growing the count,
		// up to the marker count, until OnDisable resets it.
		if(moddedRank != m_rankValue)
		{
			m_currentPoints += 1;
		}
		else
		{
			// The value is clamped to the marker count next; for example, 7 points with 5 markers
			// lights all 5.
			m_currentPoints = RankManager.nGetPoints();
		}
		m_currentPoints = Mathf.Min(m_currentPoints, m_pointMarkers.Length);

		for(int i = 0; i < m_pointMarkers.Length; i++)
		{
			bool isActive = false;
			if(i < m_currentPoints)
			{
				isActive = true;
			}

			m_pointMarkers[i].gameObject.SetActive(isActive);
		}
	}

	public void AddPoint()
	{
		// Lights the first unlit marker and does nothing if all are lit. It leaves m_currentPoints
		// unchanged, so GetLastEnabledPointPosition does not account for this marker, and the next
		// UpdatePoints sets the markers from the count alone.
		for(int i = 0; i < m_pointMarkers.Length; i++)
		{
			if(!m_pointMarkers[i].gameObject.activeSelf)
			{
				m_pointMarkers[i].gameObject.SetActive(true);
				break;
			}
		}
	}

	private bool HasMissionBeenAccomplished(int missionSlot)
	{
		bool accomplishment = MissionManager.bComplete(missionSlot);

		return accomplishment;
	}
}
