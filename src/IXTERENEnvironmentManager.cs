/*
 * Keeps a row of environment segments ahead of the main camera along x. Segments are laid end to
 * end, each placed at the previous one's position plus its width, and m_TotalWidth tracks their
 * summed width. Each frame after the intro, once enough width exists, segments whose far edge
 * falls behind the camera's x plus m_RecycleX are removed. Removed segments are pooled per prefab
 * name up to m_ChunksToStore or destroyed. Random prefabs are then appended until the width past
 * that cut reaches m_DesiredWidth. State is static and owned by the first instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class IXTERENEnvironmentManager : MonoBehaviour
{
	// STATIC PUBLIC FUNCTIONS

	public static IXTERENEnvironmentManager poGetInstance()
	{
		return s_poSingleton;
	}

	public void vReset()
	{
		// Walks backwards because vDestroyEnvironment removes entries from this list. Startup
		// prefabs are then appended in array order.
		for ( int cnt = m_EnvironmentOrder.Count-1; cnt >= 0; --cnt )
		{
			vUnregisterEnvironment( m_EnvironmentOrder[cnt] );
		}
		m_EnvironmentOrder.Clear();
		m_TotalWidth = 0;

		foreach ( GameObject goStartup in m_StartupScenes )
		{
			poAppendEnvironment( goStartup );
		}
	}

	public static void vRegisterEnvironment( ELREBEXEnvironment poEnvironment )
	{
		if ( s_poSingleton == null || poEnvironment == null )
		{
			return;
		}

		// Ignores an environment that is already in the order.
		if ( m_EnvironmentOrder.Contains( poEnvironment ) )
		{
			return;
		}

		poEnvironment.poGetTransform().parent = m_Transform;
		m_EnvironmentOrder.Add( poEnvironment );
	}

	public static void vUnregisterEnvironment( ELREBEXEnvironment poEnvironment )
	{
		if ( s_poSingleton == null || poEnvironment == null )
		{
			return;
		}

		if ( m_EnvironmentOrder.Contains( poEnvironment ) )
		{
			// The width is subtracted inside vDestroyEnvironment.
			s_poSingleton.vDestroyEnvironment( poEnvironment );
		}
	}

	public static bool bReady()
	{
		if ( s_poSingleton == null )
		{
			return false;
		}

		// With the default m_DesiredWidth of 75, this stays false until appended widths sum to at
		// least 75.
		return m_TotalWidth >= s_poSingleton.m_DesiredWidth;
	}

	public static bool bLoaded()
	{
		return bReady();
	}


	// STATIC MEMBERS

	private static IXTERENEnvironmentManager s_poSingleton = null;
	private static Transform m_Transform = null;
	/// <summary>
	/// Sum of m_Width over m_EnvironmentOrder. Appending adds to it and vDestroyEnvironment
	/// subtracts from it.
	/// </summary>
	private static float m_TotalWidth = 0;//operate as max section
	/// <summary>
	/// Oldest segment first. Index 0 anchors the width-beyond-cut calculation.
	/// </summary>
	private static List<ELREBEXEnvironment> m_EnvironmentOrder = new List<ELREBEXEnvironment>();

	private static Transform m_CameraTransform = null;

	/// <summary>
	/// Inactive segments kept for reuse, keyed by prefab name. Only names added in Awake can be
	/// spawned.
	/// </summary>
	private static Dictionary<string, List<GameObject>> m_dictStoredSegments = new Dictionary<string, List<GameObject>>();

	// PUBLIC MEMBERS

	public float m_RecycleX = -37.0f;
	public float m_DesiredWidth = 75.0f;

	public GameObject[] m_StartupScenes = new GameObject[1];
	public GameObject[] m_Scenes = new GameObject[9];

	public int m_ChunksToStore = 5;

	// MONOBEHAVIOUR FUNCTIONS

	void Awake()
	{
		foreach ( GameObject goStartup in m_StartupScenes )
		{
			// Dictionary.Add throws on a key that is already present, so every startup and scene
			// prefab needs a distinct name.
			m_dictStoredSegments.Add( goStartup.name, new List<GameObject>( m_ChunksToStore ) );
		}

		for (int i = 0; i < m_Scenes.Length; ++i)
		{
			m_dictStoredSegments.Add( m_Scenes[i].name, new List<GameObject>( m_ChunksToStore ) );
		}

		// A later instance removes only this component, leaving the first as owner.
		if (s_poSingleton)
		{
			Destroy(this);
			return;
		}
		s_poSingleton = this;
		m_Transform = transform;

		// own my environment order
		m_EnvironmentOrder.Clear();
		// Zeroed so that the width counts only what vReset appends.
		m_TotalWidth = 0;// set to 0 so can add environments only through order

		vReset();
	}

	static int nGetSceneIndex( string szScene )
	{
		// Searches from the end and returns -1 when no scene prefab has that name.
		for ( int cnt = s_poSingleton.m_Scenes.Length - 1; cnt >= 0; --cnt )
		{
			if ( s_poSingleton.m_Scenes[cnt].name == szScene )
			{
				return cnt;
			}
		}
		return -1;
	}

	// Update is called once per frame
	void Update()
	{
		// Don't do anything if cinematic is still running
		if ( !BatsInit.m_bIntroCinemaDone )// should only spawn if cinema done
		{
			return;
		}

		if ( !bReady() )
		{
			return;
		}

		m_CameraTransform = Camera.main.transform;

		// Example: a camera at x 100 with m_RecycleX -37 gives a cut at 63. A segment at x 40 with
		// width 20 ends at 60 and is recycled.
		float rCutX = m_CameraTransform.position.x + m_RecycleX;

		// Backwards, because vDestroyEnvironment removes entries from the list.
		for ( int cnt = m_EnvironmentOrder.Count - 1; cnt >= 0; --cnt )
		{
			ELREBEXEnvironment ro = m_EnvironmentOrder[cnt];

			if ( ro == null )
			{
				continue;
			}

			bool bVisible = ro.poGetTransform().position.x + ro.m_Width > rCutX;

			if ( !bVisible )
			{
				vDestroyEnvironment( ro );
			}
		}

		// Refills with random pieces until enough width lies past the cut; stops if a prefab has
		// no ELREBEXEnvironment so the loop cannot spin forever.
		while ( fGetWidthBeyondRecyclePoint() < m_DesiredWidth )
		{
			if (poAppendEnvironment() == null)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Returns distance between camera plus recycle point distance and tail position
	/// of environment stack
	/// </summary>
	private float fGetWidthBeyondRecyclePoint()
	{
		if ( m_EnvironmentOrder.Count <= 0 )
		{
			return 0;
		}

		m_CameraTransform = Camera.mainCamera.transform;

		float rCutX = m_CameraTransform.position.x + m_RecycleX;

		// Example: total width 80, first segment at x 50 and cut at 63 give 80 - 13 = 67. That is
		// below 75, so Update appends more. This relies on segments being contiguous from the
		// first one.
		float rWidthBeyondPoint = m_TotalWidth - ( rCutX - m_EnvironmentOrder[0].poGetTransform().position.x );

		return rWidthBeyondPoint;
	}

	// PRIVATE FUNCTIONS

	private void vDestroyEnvironment( ELREBEXEnvironment poEnvironment )
	{
		if ( poEnvironment == null )
		{
			return;
		}

		// if we've instantiated with the (Clone) name then remove it before storing in the dictionary
		if ( poEnvironment.name.Contains( "(Clone)" ) )
		{
			// Drops the last seven characters so the name matches its pool key.
			poEnvironment.name = poEnvironment.name.Remove( poEnvironment.name.Length - "(Clone)".Length );
		}

		poEnvironment.vOnPreRecycle();

		m_TotalWidth -= poEnvironment.m_Width;
		m_EnvironmentOrder.Remove( poEnvironment );

		if ( m_dictStoredSegments.ContainsKey( poEnvironment.name ) )
		{
			// When that prefab's pool is full the object is destroyed. Otherwise it is deactivated
			// and kept for reuse.
			if ( m_dictStoredSegments[poEnvironment.name].Count >= m_ChunksToStore )
			{
				Destroy( poEnvironment.gameObject );
			}
			else
			{
				m_dictStoredSegments[poEnvironment.name].Add( poEnvironment.gameObject );
				poEnvironment.gameObject.SetActive( false );
			}
		}
		else
		{
			Destroy( poEnvironment.gameObject );
		}
	}

	private ELREBEXEnvironment poAppendEnvironment()
	{
		// The integer Range excludes its upper bound, so any index from 0 to Length - 1 can be
		// chosen.
		int index = UnityEngine.Random.Range( 0, m_Scenes.Length );

		return poAppendEnvironment( m_Scenes[index] );
	}

	private ELREBEXEnvironment poAppendEnvironment( GameObject p_goEnvironment )
	{
		ELREBEXEnvironment roEnvironment = null;
		GameObject go = null;
		// The indexer throws if the prefab name was not added in Awake.
		if (m_dictStoredSegments[p_goEnvironment.name].Count > 0)
		{
			// Takes the oldest pooled instance first.
			go = m_dictStoredSegments[p_goEnvironment.name][0];
			m_dictStoredSegments[p_goEnvironment.name].RemoveAt(0);
		}

		if (go == null)
		{
			go = (GameObject)Instantiate(p_goEnvironment);
			// Clearing the "(Clone)" suffix lets this instance return to the same pool later.
			go.name = p_goEnvironment.name;
		}
		
		roEnvironment = go.GetComponent<ELREBEXEnvironment>();
		
		go.transform.parent = m_Transform;
		if (roEnvironment == null)
		{
			// Returns null with no width added, which makes Update's refill loop stop.
			return null;
		}

		m_EnvironmentOrder.Add( roEnvironment );

		roEnvironment.vOnPostSpawn();

		m_TotalWidth += roEnvironment.m_Width;

		Vector3 pos = Vector3.zero;

		int nEnvCount = m_EnvironmentOrder.Count;

		if ( nEnvCount >= 2 )
		{
			ELREBEXEnvironment roPrevious = m_EnvironmentOrder[nEnvCount - 2];

			pos = roPrevious.poGetTransform().position;
			// Example: a previous segment at x 10 with width 25 places this one at x 35, keeping
			// the previous y and z.
			pos.x += roPrevious.m_Width;
		}
		else
		{
			m_CameraTransform = Camera.main.transform;
			// The first segment starts at x -30.2, with y and z at zero.
			pos.x = -30.2f;
		}

		Transform roTransform = roEnvironment.poGetTransform();
		roTransform.position = pos;

		// Needed because pooled segments were deactivated when they were stored.
		roEnvironment.gameObject.SetActive( true );

		return roEnvironment;
	}
}
