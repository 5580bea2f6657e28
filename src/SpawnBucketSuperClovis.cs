using UnityEngine;

public class SpawnBucketSuperClovis : SpawnBucket
{
	public float m_XSpacing;

	public override void vSpawn( Transform poParentToTransform )
	{
		// Grab origin
		Vector3 oPos = m_Transform.position;

		// Super Clovis are fake, they spawn in either two Clovis, two Spudzy, or one of each
		string szType0 = ( Random.Range( 0, 2 ) == 0 ) ? "Clovis" : "Spudzy";
		string szType1 = ( Random.Range( 0, 2 ) == 0 ) ? "Clovis" : "Spudzy";

		// Spawn them in spaced out, so the player can see them both
		Transform oTransform0 = Recycler.poGetObject( szType0, oPos, m_Transform.rotation, poParentToTransform );
		oPos.x += m_XSpacing;
		Transform oTransform1 = Recycler.poGetObject( szType1, oPos, m_Transform.rotation, poParentToTransform );

		// If either pull fails, the one that did spawn is left unlinked.
		if ( !oTransform0 || !oTransform1 )
		{
			// Don't think we should be this strict on this (otherwise how do you die),
			// but this will at least catch disabled game objects.
			return;
		}

		// Grab the Spudzy and Clovis components so they can be set to use each other
		Spudzy oSpudzyComponent0 = ( szType0 == "Spudzy" ) ? oTransform0.GetComponent<Spudzy>() : null;
		Spudzy oSpudzyComponent1 = ( szType1 == "Spudzy" ) ? oTransform1.GetComponent<Spudzy>() : null;
		Clovis oClovisComponent0 = ( szType0 == "Clovis" ) ? oTransform0.GetComponent<Clovis>() : null;
		Clovis oClovisComponent1 = ( szType1 == "Clovis" ) ? oTransform1.GetComponent<Clovis>() : null;

		// Initialize the Spudzy and Clovis instances
		if ( oSpudzyComponent0 )
		{
			oSpudzyComponent0.vSetUpSuperClovis( ( oClovisComponent0 ) ? oClovisComponent0 : oClovisComponent1, oSpudzyComponent1 );
		}
		if ( oSpudzyComponent1 )
		{
			oSpudzyComponent1.vSetUpSuperClovis( ( oClovisComponent0 ) ? oClovisComponent0 : oClovisComponent1, oSpudzyComponent0 );
		}
		if ( oClovisComponent0 )
		{
			oClovisComponent0.vSetUpSuperClovis( oClovisComponent1, ( oSpudzyComponent0 ) ? oSpudzyComponent0 : oSpudzyComponent1 );
		}
		if ( oClovisComponent1 )
		{
			oClovisComponent1.vSetUpSuperClovis( oClovisComponent0, ( oSpudzyComponent0 ) ? oSpudzyComponent0 : oSpudzyComponent1 );
		}
	}
}
