using UnityEngine;

public class SpawnManager : CBaseComponent
{
	// Tuning parameters
	public float m_SpawnTimeEasy;
	public float m_SpawnTimeHard;
	public float m_SpawnTimeRetry;
	public float m_SpawnTimeMin = 0.5f;
	public float m_SpawnTimeVariance = 1.0f;
	public float m_SpawnTimeRandom = 1.0f;

	public GameObject m_ParentToObject;
	private Transform m_ParentToTransform;

	private SpawnBucket[] m_Buckets;
	private SpawnBucket[] m_TempBuckets; // Handing in a cache to Bucket.poPickBucket() to save on time

	private float m_SpawnTimeRemaining;

	private void OnDestroy()
	{
		// Clean up references to game objects
		m_ParentToTransform = null;
	}

	private void OnEnable()
	{
		vReset();

		// Enable any bucket components immediately, since buckets remember their old state.
		if ( m_Buckets != null )
		{
			foreach ( SpawnBucket oBucket in m_Buckets )
			{
				if ( oBucket != null )
				{
					oBucket.enabled = true;
				}
			}
		}
	}

	void vReset()
	{
		m_SpawnTimeRemaining = 0.0f;
	}

	private void Start()
	{
		// Grab the parent game object to parent spawned objects to.
		if ( m_ParentToObject )
		{
			m_ParentToTransform = m_ParentToObject.transform;
		}

		// Grab all buckets owned by this manager
		m_Buckets = GetComponentsInChildren<SpawnBucket>( true );

		// No sense in this existing if there's nothing to spawn in...
		if ( m_Buckets == null || m_Buckets.Length == 0 )
		{
			ELREBEXDebug.vLogWarning( "SpawnManager::Start: requires SpawnBucket(s)" );
			// Removes only this component, not the game object.
			Destroy( this );
			return;
		}

		// Scratch array handed to poPickBucket so picks allocate nothing.
		m_TempBuckets = new SpawnBucket[ m_Buckets.Length ];
	}

	private void Update()
	{
		if ( !EnvironmentManager.bReady() || !SessionData.bGameReady() )
		{
			return;
		}

		// Get time until next spawn
		m_SpawnTimeRemaining -= Time.deltaTime;
		if ( m_SpawnTimeRemaining > 0.0f )
		{
			return;
		}
		// Re-armed before picking, so a failed pick still waits a full interval.
		vResetSpawnTimer();

		// Pick a bucket, determine if an event is to be spawned, and then spawn if able
		Bucket oBucket = Bucket.poPickBucket( m_Buckets, m_TempBuckets, false );
		if ( !oBucket )
		{
			return;
		}

		SpawnBucket oSpawnBucket = (SpawnBucket)oBucket;
		oSpawnBucket.vSpawn( m_ParentToTransform );
	}

	void vResetSpawnTimer()
	{
		// Determine value based on current difficulty
		float fDifficulty = SessionData.fGetDifficulty();
		float fDifficultyTime = Mathf.Lerp( m_SpawnTimeEasy, m_SpawnTimeHard, fDifficulty );

		// Calculate in time
		float fCurve0 = Mathf.Sin( Time.time ) * m_SpawnTimeVariance;
		float fCurve1 = Random.Range( -m_SpawnTimeRandom, m_SpawnTimeRandom );

		// Time, adjust, slide, throw, box, and kick!
		float fTime = fDifficultyTime + fCurve0 + fCurve1;

		// Clamp low
		m_SpawnTimeRemaining = Mathf.Max( m_SpawnTimeMin, m_SpawnTimeRemaining + fTime );
	}

	public SpawnBucket poGetBucket( string szType )
	{
		if ( m_Buckets == null )
		{
			return null;
		}

		foreach ( SpawnBucket oBucket in m_Buckets )
		{
			if ( oBucket != null && oBucket.m_Type == szType )
			{
				return oBucket;
			}
		}

		return null;
	}

	/// <summary>
	/// Sets the delay outright to m_SpawnTimeRetry, discarding any time still pending.
	/// </summary>
	public void vRetry()
	{
		m_SpawnTimeRemaining = m_SpawnTimeRetry;
	}
}
