/*
 * Shows a random subset of this object's children each time it is enabled and hides them all when
 * disabled. A coroutine waits a frame, collects the children once into m_Objects, then turns on a
 * random count of distinct ones; with no children it removes this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnvObjectManager : CBaseComponent
{
	public int m_MinEnvObjects;
	public int m_MaxEnvObjects;

	Transform m_Transform;
	bool m_Initialized = false;
	List<GameObject> m_Objects = new List<GameObject>();
	
	void Awake()
	{
		m_Transform = _transform;
	}
	
	void OnEnable()
	{
		StartCoroutine(vGetReady());
	}
	
	void OnDisable()
	{
		for(int nChild = m_Transform.childCount - 1; nChild >= 0; nChild--)
		{
			GameObject poObject = m_Transform.GetChild(nChild).gameObject;
			poObject.SetActive(false);
		}
	}
	
	IEnumerator vGetReady()
	{
		yield return true;
		
		if (m_Initialized == false)
		{
			for(int nChild = m_Transform.childCount - 1; nChild >= 0; nChild--)
			{
				GameObject poObject = m_Transform.GetChild(nChild).gameObject;
				m_Objects.Add(poObject);
				poObject.SetActive(false);
			}
			m_Initialized = true;
		}
		
		if (m_Objects.Count <= 0)
		{
			Destroy(this);
		}
		else
		{
			// get a list to work from
			List<GameObject> apoTempObject = new List<GameObject>(m_Objects.Count);
			foreach(GameObject poObject in m_Objects)
			{
				apoTempObject.Add(poObject);
			}
			
			// Random.Range on ints excludes its upper bound, so the count falls between the two
			// limits inclusive, each capped at the child count: 5 children with min 1 and max 3
			// gives 1 to 3.
			int nObjectsToEnable = Random.Range(Mathf.Min(m_MinEnvObjects, apoTempObject.Count), Mathf.Min(m_MaxEnvObjects + 1, apoTempObject.Count + 1));
			while(nObjectsToEnable > 0)
			{
				// up to X objects with 1/X chance of spawn for each
				int nObject = Random.Range(0, apoTempObject.Count);
				apoTempObject[nObject].SetActive(true);
				apoTempObject.RemoveAt(nObject);
				nObjectsToEnable--;
			}
		}
		
		yield return true;
	}
}
