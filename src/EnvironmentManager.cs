/*
 * Keeps a row of level segments laid end to end along x, recycling those behind a line set
 * relative to the main camera and appending random ones until enough width lies past that line.
 * Its state is static and shared with Environment, which registers and unregisters itself through
 * the static methods. Awake starts a coroutine that prewarms one pooled copy per scene, then
 * vReset lays out the startup scenes. Update recycles and refills once bReady holds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnvironmentManager : CBaseComponent 
{
	/// <summary>
	/// Offset added to the camera's x to give the line; a segment whose right edge is at or before
	/// it gets recycled.
	/// </summary>
	public float m_RecycleX				= -37.0f;
	public float m_DesiredWidth			= 75.0f;
	
	public string[]	m_StartupScenes = new string[1];
	public string[] m_Scenes = new string[9];
    /// <summary>
    /// Most inactive copies kept per scene name; further recycled copies are destroyed.
    /// </summary>
    public int m_ChunksToStore = 1;

	/// <summary>
	/// Sum of m_Width over the segments in m_EnvironmentOrder, kept up to date by
	/// poAppendEnvironment and vDestroyEnvironment.
	/// </summary>
	static float m_TotalWidth = 0.0f;

    static EnvironmentManager       s_poSingleton = null;


    static Transform m_Transform = null;
    static List<Environment> m_EnvironmentOrder = new List<Environment>();
    static Transform m_CameraTransform = null;

    //Home-made implementation of reusing un-destroyed environment scenes:
    static Dictionary<string, List<GameObject>> m_dictStoredSegments = new Dictionary<string, List<GameObject>>();


    public static EnvironmentManager poGetInstance()
	{
		return s_poSingleton;
    }

    public void vReset()
	{
		// Walks from the end because each unregister removes its entry from the list.
		for(int nChild = m_EnvironmentOrder.Count - 1; nChild >= 0; nChild--)
		{
			vUnregisterEnvironment(m_EnvironmentOrder[nChild]);
		}
		m_EnvironmentOrder.Clear();
		m_TotalWidth = 0.0f;
		foreach(string strEnvironment in m_StartupScenes)
		{
			poAppendEnvironment(strEnvironment);
		}
	}

    public static void vRegisterEnvironment(Environment poEnvironment)
	{
		if (s_poSingleton == null || poEnvironment == null || m_EnvironmentOrder.Contains(poEnvironment))
			return;
		
		poEnvironment.poGetTransform().parent = m_Transform;
		m_EnvironmentOrder.Add(poEnvironment);
	}
	
	public static void vUnregisterEnvironment(Environment poEnvironment)
	{
		if (s_poSingleton == null || poEnvironment == null)
			return;

        // Width is taken off inside vDestroyEnvironment.
        if (m_EnvironmentOrder.Contains(poEnvironment))
        {
            s_poSingleton.vDestroyEnvironment(poEnvironment);
        }
    }

    public static bool bReady()
	{
		if (s_poSingleton == null) return false;
		return m_TotalWidth >= s_poSingleton.m_DesiredWidth;
	}

	public static bool bLoaded()
	{
		return bReady();
	}

	void Awake()
	{
		if (s_poSingleton != null)
		{
			Destroy(this);
		}
		else
		{
            // StartCoroutine runs coInitialLoad up to its first yield before the next line, so the
            // first startup scene already has its pool entry, and any copy stored there, when
            // vReset appends it.
            StartCoroutine(coInitialLoad());
            s_poSingleton = this;
			m_Transform = _transform;
			m_EnvironmentOrder.Clear();
			m_TotalWidth = 0.0f;			
			vReset();
		}
	}


    IEnumerator coInitialLoad()
    {
        foreach (string t_str in m_StartupScenes)
        {
            // Each scene gets one copy created and then recycled straight into its new pool;
            // creating the key is also what lets the random picker choose that scene.
            m_dictStoredSegments.Add(t_str, new List<GameObject>(m_ChunksToStore));
            vDestroyEnvironment(poAppendEnvironment(t_str));
            yield return new WaitForSeconds(0.1f);
        }
        foreach (string t_str in m_Scenes)
        {
            if (m_dictStoredSegments.ContainsKey(t_str))
                continue;

            m_dictStoredSegments.Add(t_str, new List<GameObject>(m_ChunksToStore));
            vDestroyEnvironment(poAppendEnvironment(t_str));
            yield return new WaitForSeconds(0.25f);

        }
    }
	
	static int nGetSceneIndex(string szScene)
	{
		for (int i = s_poSingleton.m_Scenes.Length - 1; i >= 0; i--)
		{
			if (s_poSingleton.m_Scenes[i] == szScene)
				return i;
		}
		return -1;
	}
	
	void Update()
	{
		if (BatsInit.m_bIntroCinemaDone == false)
			return;
		// Nothing below runs until m_TotalWidth reaches m_DesiredWidth, so the segments vReset
		// appends must supply that width themselves.
		if (!bReady())
			return;

        m_CameraTransform = Camera.main.transform;
		// With the camera at x 100 and m_RecycleX at -37, the line is at 63; a 75-wide segment at
		// x -20 ends at 55 and is recycled.
		float fLimit = m_CameraTransform.position.x + m_RecycleX;
		
		for(int nEnvironment = m_EnvironmentOrder.Count - 1; nEnvironment >= 0; nEnvironment--)
		{
			Environment poEnvironment = m_EnvironmentOrder[nEnvironment];
			if (poEnvironment != null)
			{
				bool bVisibleRightSide = poEnvironment.poGetTransform().position.x + poEnvironment.m_Width > fLimit;
				if (!bVisibleRightSide)
				{
                        vDestroyEnvironment(poEnvironment);
				}
			}
		}
		
		while(fGetWidthBeyondRecyclePoint() < m_DesiredWidth)
		{
			// A null append ends filling for this frame, so a pick that cannot be appended does
			// not keep the loop spinning.
			if (poAppendEnvironment() == null)
			{
				break;
			}
		}
	}

    private float fGetWidthBeyondRecyclePoint()
    {
        if (m_EnvironmentOrder.Count <= 0)
            return 0;
        m_CameraTransform = Camera.main.transform;
        float fLimit = m_CameraTransform.position.x + m_RecycleX;
        // Segments lie end to end from the first one's x, so total width minus the span from that
        // x to the line is what remains past it: a total of 150, with the first at 40 and the line
        // at 63, gives 127.
        float fReturnValue = m_TotalWidth - (fLimit - m_EnvironmentOrder[0].poGetTransform().position.x);
        return fReturnValue;
    }
	
	//vDestroyEnvironment handles instances with the (Clone) identifier so either one works.
	void vDestroyEnvironment(Environment poEnvironment)
	{
        if (poEnvironment == null) return;

        // Pool keys are plain scene names, so a trailing (Clone) is cut off before the lookup.
        if (poEnvironment.name.Contains("(Clone)"))
        {
            poEnvironment.name = poEnvironment.name.Remove(poEnvironment.name.Length - "(Clone)".Length);
        }

        poEnvironment.vOnPreRecycle();
		m_TotalWidth -= poEnvironment.m_Width;
		m_EnvironmentOrder.Remove(poEnvironment);

        // A copy is kept only when its name has a pool that holds fewer than m_ChunksToStore
        // copies; with a limit of 1, a second recycled copy of the same scene is destroyed.
        if (!m_dictStoredSegments.ContainsKey(poEnvironment.name))
            Destroy(poEnvironment.gameObject);
        else if (m_dictStoredSegments[poEnvironment.name].Count >= m_ChunksToStore)
            Destroy(poEnvironment.gameObject);
        else
        {
            m_dictStoredSegments[poEnvironment.name].Add(poEnvironment.gameObject);
            poEnvironment.gameObject.SetActive(false);
            poEnvironment.transform.parent = EnvironmentManager.m_Transform;
        }
        
	}

    Environment poAppendEnvironment()
	{
		bool hasScenes = false;

		int nIterate   = 0;
		int nScene     = -1;
		do 
		{ 
			nIterate ++;
			// The index is picked from m_Scenes. It tries up to 10 times to find a
			// scene with a pooled copy, then uses the last pick anyway.
			nScene   = Random.Range(0, m_Scenes.Length);
			hasScenes = m_dictStoredSegments.ContainsKey(m_Scenes[nScene]) && m_dictStoredSegments[m_Scenes[nScene]].Count != 0;
		} while(!hasScenes && nIterate < 10);

		// Null when the last pick's scene has no pool entry, which coInitialLoad may not have
		// created yet.
		if (!m_dictStoredSegments.ContainsKey(m_Scenes[nScene]))
			return null;

		return poAppendEnvironment(m_Scenes[nScene]);
	}
	
	Environment poAppendEnvironment(string p_strEnvironment)
	{
        Environment poEnvironment = null;

        UnityEngine.Object             poResource    = null;
		GameObject                     poGameObject = null;



        // p_strEnvironment must already be a pool key, since the indexer throws otherwise. The
        // oldest stored copy is reused first.
        if (m_dictStoredSegments[p_strEnvironment].Count > 0)
        {
            poGameObject = m_dictStoredSegments[p_strEnvironment][0];
            m_dictStoredSegments[p_strEnvironment].RemoveAt(0);
        }

        if (poGameObject == null)
        {
            poResource   = Resources.Load(p_strEnvironment);
            poGameObject = (GameObject)Object.Instantiate(poResource);
            poGameObject.name = p_strEnvironment;
            DestroyObject(poResource);
            poResource = null;
        }

         
		poEnvironment = poGameObject.GetComponent<Environment>();
        poGameObject.transform.parent = m_Transform;

        if(poEnvironment == null) 
			return null;


		m_EnvironmentOrder.Add(poEnvironment);
		poEnvironment.vOnPostSpawn();
		m_TotalWidth += poEnvironment.m_Width;


		// set position
		Vector3 newPos = Vector3.zero;
		int nChildren = m_EnvironmentOrder.Count;
		if (nChildren >= 2)
		{
			Environment poPreviousEnv = m_EnvironmentOrder[nChildren - 2];
			newPos = poPreviousEnv.poGetTransform().position;
			// Placed at the previous segment's right edge: a previous segment at x 45 with width
			// 75 puts this one at 120.
			newPos.x += poPreviousEnv.m_Width;
		}
		else
		{
            m_CameraTransform = Camera.main.transform;
            // 1/2 of the 60.4f,-0.7 position from the original 120.4 length Exterior environment level segment
            newPos.x = -30.2f;
		}
		Transform hNewTransform = poEnvironment.poGetTransform();
		hNewTransform.position = newPos;

		// Pooled copies were deactivated when stored, so each append reactivates the segment.
		poEnvironment.gameObject.SetActive(true);

        return poEnvironment;
	}
	
}
