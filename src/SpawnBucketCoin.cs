using System.Collections.Generic;
using UnityEngine;

public class SpawnBucketCoin : SpawnBucket
{
	// These positive-valued odds will be used to determine what type of coin a given spot will use
	[System.Serializable]
	public class SCoinData
	{
		public string m_Type;
		public float m_WeightEasy;
		public float m_WeightHard;
	};
	public SCoinData[] m_CoinData;

	// How many variants of offset to spawn coins at, randomly
	public float m_RandomYOffset;

	// Amount to space out coins
	public float m_XSpacing;
	public float m_YSpacing;

	// The chance (0 through 1.0f) that two coins will spawn instead of one
	public float m_DoubleRowOdds;

	// The minimum and maximum number of coins per bucket spawn
	// These will be Lerped by difficulty with these min and max values
	public int m_MinCoinsEasy;
	public int m_MinCoinsHard;
	public int m_MaxCoinsEasy;
	public int m_MaxCoinsHard;

	// If set true, this spawn bucket will correctly wrap to the ground, grabbing info from a SnapToGround component on our prefab
	public bool m_WrapToGround;
	bool m_GroundOffsetDetermined;
	Vector3 m_CoinGroundOffset;

	static Mission m_MissionFrancGroup = null;
	static Challenge m_ChallengeFrancGroup = null;
	static float[] m_TempWeight = null;
	static List<Coin> m_TempCoinGroup = new List<Coin>();

	public override void vInit()
	{
		// Shared static buffer sized by the largest bucket to init, so every coin bucket's
		// m_CoinData fits within it.
		m_TempWeight = ( m_TempWeight != null && m_TempWeight.Length >= m_CoinData.Length ) ? m_TempWeight : new float[ m_CoinData.Length ];
		base.vInit();
	}

	public override void vSpawn( Transform poParentToTransform )
	{
		vDump();
		m_TempCoinGroup.Clear();

		Vector3 oPos = m_Transform.position;
		Quaternion oRot = m_Transform.rotation;
		Vector3 oVarianceOffset = new Vector3( 0.0f, Random.Range( -m_RandomYOffset, m_RandomYOffset ), 0.0f );
		Vector3 oRowOffset = new Vector3( 0.0f, m_YSpacing, 0.0f );

		float fDifficulty = SessionData.fGetDifficulty();

		// Determine how many coins to spawn per row/cluster
		int nMinimum = Mathf.CeilToInt( Mathf.Lerp( m_MinCoinsEasy, m_MinCoinsHard, fDifficulty ) );
		int nMaximum = Mathf.CeilToInt( Mathf.Lerp( m_MaxCoinsEasy, m_MaxCoinsHard, fDifficulty ) );
		// Upper bound is exclusive for ints, hence +1; with min 3 and max 5 this yields 3, 4 or 5.
		int nNum = Random.Range( nMinimum, nMaximum + 1 );

		// See if we'll spawn a single row, or two
		int nRoll = Random.Range( 0, 10 );
		// Odds resolve in tenths: 0.35 truncates to 3, so rows double on rolls 0-2, a 30% chance.
		int nNumSpawnRows = ( nRoll < (int)(m_DoubleRowOdds*10.0f) ) ? 2 : 1;

		// Spawn whatever coins we're looking at spawning
		for ( int i = 0; i < nNum; ++i )
		{
			for ( int j = 0; j < nNumSpawnRows; ++j )
			{
				string szRandomType = szDetermineRandomType();

				// Spawn the coin in
				Transform oTransform = Recycler.poGetObject( "CoinGeneric", oPos, oRot, poParentToTransform );
				if ( !oTransform )
				{
					ELREBEXDebug.vLogWarning( "Ran out of coins!" );
					// Forces the outer loop to end too, so an exhausted pool stops the whole
					// spawn.
					i = nNum;
					break;
				}

				// Set the coin to be the appropriate kind
				GameObject oCoinGameObject = oTransform.gameObject;
				Coin oCoin = oCoinGameObject.GetComponent<Coin>();
				if ( oCoin )
				{
					oCoin.vSetVariant( szRandomType );
					m_TempCoinGroup.Add( oCoin );
				}

				// If this spawn bucket is set to hit the ground, simply ask the prioc of the coin for its offset data
				// SnapToGround does not exist at edit-time, so we can't just grab the data from the component
				float fUseYOffset = 0.0f;
				SnapToGround oSnapToGround = oCoinGameObject.GetComponent<SnapToGround>();
				Vector3 oDesiredPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				if ( oSnapToGround )
				{
					oSnapToGround.enabled = m_WrapToGround;
					// The offset is cached per bucket from the first coin that has SnapToGround
					// and is reused for all later spawns.
					if ( !m_GroundOffsetDetermined ) // Everything is set relative to the ground, we only need to determine coin offset once
					{
						if ( oCoin )
						{
							m_CoinGroundOffset.y = oCoin.m_GroundOffset;
						}
						m_GroundOffsetDetermined = true;
					}
					oDesiredPosition = oTransform.position + m_CoinGroundOffset;
				}

				// If we are not snapping to ground, provide straight X-Y spacing to any coin rows we spawn.
				if ( !m_WrapToGround )
				{
					oDesiredPosition = oTransform.position + oVarianceOffset + (oRowOffset*(float)j);
				}
				if ( oTransform )
				{
					oTransform.position = oDesiredPosition;
				}
			}

			// Coins in a column share X; each column steps by m_XSpacing.
			oPos.x += m_XSpacing;
		}

		// Check to see if this spawn group is of sufficient size to add to a Frenzy
		if ( m_MissionFrancGroup == null )
		{
			m_MissionFrancGroup = MissionManager.poGetMission( "MissionFrancGroup" );
			m_ChallengeFrancGroup = ChallengeManager.poGetChallenge( "MissionFrancGroup" );
		}
		// Linking needs at least m_Goal coins; each coin is added to every coin in the group,
		// itself included.
		if ( m_MissionFrancGroup != null && m_TempCoinGroup.Count >= m_MissionFrancGroup.m_Goal )
		{
			foreach ( Coin oAddingCoin in m_TempCoinGroup )
			{
				foreach ( Coin oExistingCoin in m_TempCoinGroup )
				{
					if ( oAddingCoin && oExistingCoin )
					{
						oAddingCoin.vAddToCoinGroup( oExistingCoin );
					}
				}
			}
		}
	}

	// Roll the dice to spawn the correct type of coin
	string szDetermineRandomType()
	{
		// First fetch the odds of each type of cOin, and see which wins.
		float fDifficulty = SessionData.fGetDifficulty();
		float fTotalWeight = 0.0f;
		for ( int i = m_CoinData.Length - 1; i >= 0; --i )
		{
			SCoinData oData = m_CoinData[ i ];
			m_TempWeight[ i ] = Mathf.Lerp( oData.m_WeightEasy, oData.m_WeightHard, fDifficulty );
			fTotalWeight += m_TempWeight[ i ];
		}

		if ( fTotalWeight <= 0.0f )
		{
			return null;
		}

		// Based on the odds, pick the coin
		float fRoll = Random.value * fTotalWeight;
		// Walks the same reverse order used to total the weights so the cumulative roll lines up:
		// weights 1,3 with roll 2.5 skip index 1 only if 3 < 2.5.
		for ( int i = m_CoinData.Length - 1; i >= 0; --i )
		{
			SCoinData oData = m_CoinData[ i ];

			float fThisWeight = m_TempWeight[ i ];
			if ( fThisWeight >= fRoll )
			{
				// Found the coin
				string szType = oData.m_Type;

				// Upgrade spawned coin if available
				if ( szType == "CoinCopper" )
				{
					Upgrade oUpgrade = UpgradeManager.poGetUpgrade( "UpgradeCopperToSilver" );
					if ( oUpgrade != null && oUpgrade.nGetLevel() >= 0 )
					{
						szType = "CoinSilver";
					}
				}
				if ( szType == "CoinSilver" )
				{
					Upgrade oUpgrade = UpgradeManager.poGetUpgrade( "UpgradeSilverToGold" );
					if ( oUpgrade != null && oUpgrade.nGetLevel() >= 0 )
					{
						szType = "CoinGold";
					}
				}

				return szType;
			}

			fRoll -= fThisWeight;
		}

		return null;
	}
}
