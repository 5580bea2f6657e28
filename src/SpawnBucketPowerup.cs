using UnityEngine;

public class SpawnBucketPowerup : SpawnBucket
{
	public EPowerUp m_PowerUp;
	public float m_RandomYOffset;

	public override void vSpawn( Transform poParentToTransform )
	{
		vDump();

		// Nothing spawns while power-ups are maxed out.
		if ( PowerUpManager.bPowerUpsMaxedOut() )
		{
			return;
		}

		EPowerUp ePU = m_PowerUp;
		string szType = m_Type;

		// If the player doesn't have the requested powerup, try to replace it with the Bat
		Upgrade oUpgrade = PowerUpManager.poGetUpgradeForPowerUp( m_PowerUp );
		// Falls back to the Bat only when the requested power-up is unowned; if the Bat is also
		// unowned, nothing spawns.
		if ( oUpgrade == null || oUpgrade.nGetLevel() < 0 )
		{
			if ( ePU != EPowerUp.Bat )
			{
				ePU = EPowerUp.Bat;
				szType = "PowerupBat";
				oUpgrade = PowerUpManager.poGetUpgradeForPowerUp( ePU );
				if ( oUpgrade == null || oUpgrade.nGetLevel() < 0 )
				{
					return;
				}
			}
			else
			{
				return;
			}
		}

		// Jitterbean is handled by the HUD rather than placed in the world.
		if ( ePU == EPowerUp.Jitterbean )
		{
			HUD.SpawnJitterbeanPowerup();
			return;
		}

		// Spawn in the needed powerup
		Transform oPowerupTransform = Recycler.poGetObject( szType, m_Transform.position, m_Transform.rotation, poParentToTransform );
		if ( !oPowerupTransform )
		{
			return;
		}

		// Make up yOffset effect
		Vector3 oYOffset = new Vector3( 0.0f, 0.0f, 0.0f );
		oYOffset.y = Random.Range( -m_RandomYOffset, m_RandomYOffset );

		oPowerupTransform.position += oYOffset;
	}
}
