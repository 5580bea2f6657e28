/*
 * Measures frame rate. Update accumulates per-frame rates and, every UpdateInterval seconds,
 * publishes their mean as CurrentFPS and appends it to a history capped at AverageOver samples. A
 * coroutine caches the history average once per second, and LowFPS compares that cached value with
 * 50. All counters are static, so every instance shares them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CHUDFPS : MonoBehaviour
{
	// PUBLIC AND STATIC

	public UILabel FPSLabel;
	public float UpdateInterval = 0.5F;
	public int AverageOver = 250;

	private static CHUDFPS _Instance = null;

	private static float m_rAccumFPS = 0.0f;
	private static int m_nFrameCount = 0;
	private static float m_rTimeLeft = 0.0f; // Left time for current interval
	private static List<float> m_arStoredFPS = new List<float>( 100 );
	private static float m_rStoredAverage = 30.0f;

	public static CHUDFPS Instance
	{
		get
		{
			if ( _Instance != null )
			{
				return _Instance;
			}
			// Falls back to a scene search only when Awake has not already set the instance.
			return _Instance = (CHUDFPS)FindObjectOfType( typeof( CHUDFPS ) );
		}
	}

	public static float CurrentFPS
	{
		get;
		private set;
	}

	public static float AverageFPS
	{
		get
		{
			if ( m_arStoredFPS.Count == 0 )
			{
				// An empty history reports 30 fps.
				return 30.0f;
			}
			float rTotal = 0.0f;
			foreach ( float r in m_arStoredFPS )
			{
				rTotal += r;
			}
			return rTotal / ( m_arStoredFPS.Count );
		}
	}

	public static bool LowFPS
	{
		get
		{
			return m_rStoredAverage < 50.0f;
		}
	}

	private void Awake()
	{
		_Instance = this;
	}

	// Use this for initialization
	void Start()
	{
		if ( FPSLabel )
		{
			FPSLabel.text = string.Empty;
		}

		m_rTimeLeft = UpdateInterval;
		StartCoroutine( coUpdate( 1.0f ) );
	}

	private IEnumerator coUpdate( float p_rInterval )
	{
		while ( true )
		{
			m_rStoredAverage = AverageFPS;
			yield return new WaitForSeconds( p_rInterval );
		}

	}

	// Update is called once per frame
	void Update()
	{
		// Skips frames with zero deltaTime, which would otherwise divide by zero below.
		if ( Mathf.Approximately( Time.deltaTime, 0.0f ) )
		{
			return;
		}

		m_rTimeLeft -= Time.deltaTime;
		// Example: timeScale 1 and a deltaTime of 0.02 s add 50.
		m_rAccumFPS += Time.timeScale / Time.deltaTime;
		++m_nFrameCount;

		if ( m_rTimeLeft <= 0.0 )
		{
			CurrentFPS = m_rAccumFPS / m_nFrameCount;
			// When the mean is 0.1 or less, nothing is stored and the counters are not reset, so
			// accumulation continues over the following frames.
			if ( CurrentFPS > 0.1f )
			{
				m_arStoredFPS.Add( CurrentFPS );

				if ( m_arStoredFPS.Count > AverageOver )
				{
					// Drops the oldest samples. For example, with AverageOver 250 and 251 stored,
					// one sample is removed at index 0.
					m_arStoredFPS.RemoveRange( 0, ( m_arStoredFPS.Count - AverageOver ) );
				}

				m_rTimeLeft = UpdateInterval;
				m_rAccumFPS = 0.0f;
				m_nFrameCount = 0;
			}
		}
	}

}
